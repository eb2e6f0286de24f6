	/// <summary>
	/// Contract with two callbacks: one on solving, one on a miss.
	/// </summary>
	public interface IPuzzle {

	void OnSolve ();

	void OnMiss ();

}
