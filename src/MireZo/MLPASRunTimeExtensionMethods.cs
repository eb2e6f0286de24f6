/*
 * Extension methods on AudioObject that forward to MultiAudioManager's static play calls, picking
 * a fixed position or a followed Transform, with or without a channel. Overloads taking an update
 * mode, a pitch multiplier or the pause option set that value on the MultiAudioSource the manager
 * returns, right after the play call. The out overloads hand that same source back instead.
 * Delayed variants go through PlayDelayedAudioObject, with the delay passed ahead of channel and
 * target.
 */
using UnityEngine;
using MireZo;

namespace MireZo
{
public static class MLPASRunTimeExtensionMethods 
{

		/// <summary>
		/// Overloads without a channel argument call the manager's channel-less PlayAudioObject
		/// with the same target.
		/// </summary>
		public static void Play(this AudioObject ao, Vector3 position)
		{
				MultiAudioManager.PlayAudioObject(ao, position);
		}

		public static void Play(this AudioObject ao, Transform targetToFollow)
		{
				MultiAudioManager.PlayAudioObject(ao, targetToFollow);

		}

		public static void Play(this AudioObject ao, int channel, Vector3 position)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, position);
		}

		public static void Play(this AudioObject ao, Vector3 position, MultiAudioManager.UpdateModes updateMode)
		{
				// The mode is assigned on the returned source after play is requested, so these
				// overloads need PlayAudioObject to return a non-null source.
				MultiAudioManager.PlayAudioObject(ao, position).PlayUpdateMode = updateMode;
		}

		public static void Play(this AudioObject ao, Transform targetToFollow, MultiAudioManager.UpdateModes updateMode)
		{
				MultiAudioManager.PlayAudioObject(ao, targetToFollow).PlayUpdateMode = updateMode;

		}

		public static void Play(this AudioObject ao, int channel, Vector3 position, MultiAudioManager.UpdateModes updateMode)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, position).PlayUpdateMode = updateMode;

		}

		public static void PlayWithDifferentPitch(this AudioObject ao, int channel, Vector3 position, float pitchMultiplier)
		{
				// The override is an absolute pitch derived from the asset's own pitch. For
				// example, ao.pitch 1.2 with pitchMultiplier 0.5 gives 0.6, and a multiplier of 1
				// keeps the base pitch.
				MultiAudioManager.PlayAudioObject(ao, channel, position).PitchOverride = ao.pitch * pitchMultiplier;

		}

		public static void PlayWithDifferentPitch(this AudioObject ao, int channel, Transform targetToFollow, float pitchMultiplier)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, targetToFollow).PitchOverride = ao.pitch * pitchMultiplier;

		}

		public static void PlayWithDifferentPitch(this AudioObject ao, int channel, Vector3 position, float pitchMultiplier, float delay)
		{
				// Argument order differs from this method's: PlayDelayedAudioObject takes delay
				// first, then channel and position.
				MultiAudioManager.PlayDelayedAudioObject(ao, delay, channel, position).PitchOverride = ao.pitch * pitchMultiplier;

		}

		public static void PlayWithDifferentPitch(this AudioObject ao, int channel, Transform targetToFollow, float pitchMultiplier, float delay)
		{
				MultiAudioManager.PlayDelayedAudioObject(ao, delay, channel, targetToFollow).PitchOverride = ao.pitch * pitchMultiplier;

		}

		/// <summary>
		/// Each PlayIgnoringPause variant differs from the matching Play call only by setting
		/// IgnoreListenerPause to true on the returned source.
		/// </summary>
		public static void PlayIgnoringPause(this AudioObject ao, int channel, Vector3 position)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, position).IgnoreListenerPause = true;
		}

		public static void PlayIgnoringPause(this AudioObject ao, Vector3 position)
		{
				MultiAudioManager.PlayAudioObject(ao, position).IgnoreListenerPause = true;

		}

		public static void PlayIgnoringPause(this AudioObject ao, int channel, Transform trf)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, trf).IgnoreListenerPause = true;

		}

		public static void PlayIgnoringPause(this AudioObject ao, Transform trf)
		{
				MultiAudioManager.PlayAudioObject(ao, trf).IgnoreListenerPause = true;

		}

		public static void Play(this AudioObject ao, int channel, Transform targetToFollow)
		{
				MultiAudioManager.PlayAudioObject(ao, channel, targetToFollow);
		}

		/// <summary>
		/// The MultiAudioSource comes back through the out parameter, letting the caller keep it
		/// and change its properties later.
		/// </summary>
		public static void Play(this AudioObject ao, Vector3 position, out MultiAudioSource audioSource)
		{
				audioSource = MultiAudioManager.PlayAudioObject(ao, position);
		}

		public static void Play(this AudioObject ao, Transform targetToFollow, out MultiAudioSource audioSource)
		{
				audioSource = MultiAudioManager.PlayAudioObject(ao, targetToFollow);

		}

		public static void Play(this AudioObject ao, int channel, Vector3 position, out MultiAudioSource audioSource)
		{
				audioSource = MultiAudioManager.PlayAudioObject(ao, channel, position);
		}

		public static void Play(this AudioObject ao, int channel, Transform targetToFollow, out MultiAudioSource audioSource)
		{
				audioSource = MultiAudioManager.PlayAudioObject(ao, channel, targetToFollow);

		}





}
}
