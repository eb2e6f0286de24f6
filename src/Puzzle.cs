/// <summary>
/// Base for room-bound puzzles that must be able to pick a random answer.
/// </summary>
public abstract class Puzzle : RoomCallbacks { public abstract void SetRandomAnswer(); }
