/*
 * Post-processing effect that passes each rendered frame through a dither shader. It sets the
 * colour count and dither pattern every frame, so inspector edits take effect at once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RetroDither : MonoBehaviour
{
	private Material material;

	public int colors = 32;

	public Texture2D ditherPattern;

	private void Awake()
	{
		this.material = new Material(Shader.Find("Hidden/PSXDither"));
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		this.material.SetFloat("_Colors", this.colors);
		this.material.SetTexture("_DitherPattern", this.ditherPattern);
		Graphics.Blit(source, destination, this.material);
	}
}
