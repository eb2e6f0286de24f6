/*
 * Serializable holder for a scene path string that converts implicitly to that string. Its
 * serialization callbacks do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneReference : ISerializationCallbackReceiver
{
	[SerializeField]
	private string scenePath = string.Empty;

	public string ScenePath
	{
		get
		{
			return this.scenePath;
		}
		set
		{
			this.scenePath = value;
		}
	}

	public static implicit operator string(SceneReference sceneReference)
	{
		return sceneReference.ScenePath;
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
	}
}
