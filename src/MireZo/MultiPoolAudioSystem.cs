using UnityEngine;
using MireZo;

namespace MireZo
{
/// <summary>
/// Holds a cached reference to the audio manager.
/// </summary>
public class MultiPoolAudioSystem
{
		public static bool isNULL = true;

		static MultiAudioManager m_audioManager;

		/// <summary>
		/// Get the Audio Manager instance
		/// </summary>
		/// <value>Current Audio Manager</value>
		public static MultiAudioManager audioManager
		{
				get {
						// The instance is fetched only on first read. The setter does not reset
						// the flag.
						if (isNULL) {
								m_audioManager = MultiAudioManager.Instance;
								isNULL = false;
						}
						return m_audioManager;
				} set {
						m_audioManager = value;
				}	

		}


		// INIT MLPAS on the beginning of the game.
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		static void Init()
		{

		}
}
}
