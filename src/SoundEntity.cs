/*
 * Adds its audio source to the room's ambient sources on spawn and, when muteOnLightsOff is set,
 * silences it on every frame the scene's lights are off.
 */
using MireZo;
using UnityEngine;

public class SoundEntity : RoomCallbacks
{
	public MultiAudioSource AS;

	[SerializeField]
	private bool muteOnLightsOff;

	private void Update()
	{
		if (muteOnLightsOff)
		{
			AS.MasterVolume = MasterManager.Scene.LightsOff ? 0 : 1;
		}
	}

	public override void OnRoomDisabled()
	{

	}

	public override void OnRoomEnabled()
	{

	}

	public override void OnRoomSpawn()
	{
		Room.ExtraAmbientSources.Add(AS);
	}

	public override void OnRoomLoad()
	{

	}
}
