/*
 * Retags the object "fsGore" while the scene is organic or the warp intensity exceeds 20,
 * restoring its Awake tag afterwards, and the gore flag writes the tag only on change.
 */
using UnityEngine;

public class SurfaceSoundController : MonoBehaviour
{
	private readonly string goreTag = "fsGore";
	private string prevTag;
	private bool gore;

	private void Awake()
	{
		prevTag = gameObject.tag;
	}

	void Update()
	{
		if (MasterManager.Scene.OrganicRoom || MasterManager.Scene.WarpEffectIntensity > 20f)
		{
			if (gore == false)
			{
				gore = true;
				gameObject.tag = goreTag;
			}
		}
		else
		{
			if (gore)
			{
				gore = false;
				gameObject.tag = prevTag;
			}
		}
	}
}
