/*
 * Picks and loads one of the Scenes at random, avoiding any index among the up to three stored in
 * the save's LastLayout list. It then records the pick in that list and saves before loading. When
 * MasterManager.PhotoArgument is set, holding a key from 1 to 5 at start loads that scene directly
 * instead.
 */
using System.Collections;
using UnityEngine;

public class RandomScene : MonoBehaviour
{
	public SceneReference[] Scenes;

	public IEnumerator Start()
	{
		if (MasterManager.PhotoArgument)
		{
			if (Input.GetKey(KeyCode.Alpha1))
			{
				MasterManager.LoadingScreen.LoadScene(Scenes[0]);
				yield break;
			}

			if (Input.GetKey(KeyCode.Alpha2))
			{
				MasterManager.LoadingScreen.LoadScene(Scenes[1]);
				yield break;
			}

			if (Input.GetKey(KeyCode.Alpha3))
			{
				MasterManager.LoadingScreen.LoadScene(Scenes[2]);
				yield break;
			}

			if (Input.GetKey(KeyCode.Alpha4))
			{
				MasterManager.LoadingScreen.LoadScene(Scenes[3]);
				yield break;
			}

			if (Input.GetKey(KeyCode.Alpha5))
			{
				MasterManager.LoadingScreen.LoadScene(Scenes[4]);
				yield break;
			}
		}

		int _scene = -1;
		int _lastScenesCount = MasterManager.SaveGameManager.CurrentData.GameData.LastLayout.Count;

		// Rolls again until the index differs from each stored recent layout, waiting one frame
		// per attempt.
		while (_scene == -1 ||
			   (_lastScenesCount > 0 && _scene == MasterManager.SaveGameManager.CurrentData.GameData.LastLayout[0]) ||
			   (_lastScenesCount > 1 && _scene == MasterManager.SaveGameManager.CurrentData.GameData.LastLayout[1]) ||
			   (_lastScenesCount > 2 && _scene == MasterManager.SaveGameManager.CurrentData.GameData.LastLayout[2]))
		{
			_scene = Random.Range(0, Scenes.Length);
			yield return null;
		}

		// keep up to 3 scenes in the stack
		if (MasterManager.SaveGameManager.CurrentData.GameData.LastLayout.Count < 3) MasterManager.SaveGameManager.CurrentData.GameData.LastLayout.Add(_scene);
		else
		{
			MasterManager.SaveGameManager.CurrentData.GameData.LastLayout.Insert(0, _scene);
			MasterManager.SaveGameManager.CurrentData.GameData.LastLayout.RemoveAt(3);
		}

		// The updated history is saved through SaveUserConfig before the scene load begins.
		MasterManager.SaveGameManager.SaveUserConfig();

		MasterManager.LoadingScreen.LoadScene(Scenes[_scene]);
	}
}
