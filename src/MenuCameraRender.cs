/*
 * Records the screen width and height on Awake and records them again whenever Update sees either
 * value change; SetLowResGame only does this storing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCameraRender : MonoBehaviour
{
	[Space]
	public RawImage RenderImg;

	public Camera GameCamera;
	RenderTexture lowResGameRT;

	int prevScreenWidth, prevScreenHeight;

	void SetLowResGame()
	{
		prevScreenWidth = Screen.width;
		prevScreenHeight = Screen.height;
	}

	private void Awake ()
	{
		SetLowResGame();
	}

	void Update ()
	{
		if(prevScreenWidth != Screen.width || prevScreenHeight != Screen.height)
        {
			SetLowResGame();
        }
	}
}
