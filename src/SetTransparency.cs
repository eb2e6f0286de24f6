/*
 * Writes a 0–1 value into the "_Transparency" property of every listed renderer through one shared
 * MaterialPropertyBlock, once at Awake and again whenever the value changes.
 */
using UnityEngine;

public class SetTransparency : MonoBehaviour
{
	public MaterialPropertyBlock mat;
	private int transID = Shader.PropertyToID("_Transparency");
	[SerializeField] [Range(0, 1)] private float transparency;
	private float prevTransparency;
	public Renderer[] renderers;

	private void Awake()
	{
		mat = new MaterialPropertyBlock();
		transparency = Mathf.Clamp01(transparency);
		prevTransparency = transparency;
		SetTransparencyValue();
	}

	void SetTransparencyValue()
	{
		mat.SetFloat(transID, transparency);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].SetPropertyBlock(mat);
		}
	}

	void Update()
	{
		// Renderers are updated only on change, and the value is clamped before it is stored, so
		// out-of-range edits settle at 0 or 1.
		if (prevTransparency != transparency)
		{
			transparency = Mathf.Clamp01(transparency);
			prevTransparency = transparency;
			SetTransparencyValue();
		}
	}
}
