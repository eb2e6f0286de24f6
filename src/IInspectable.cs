/*
 * Read-only inspection settings, such as camera anchor, forward, field of view, distance, dialog
 * keys and file data, plus a stop-inspection callback.
 */
using UnityEngine;
using System;

public interface IInspectable 
{

		Transform CameraAnchor { get; }
		Transform InspectableForward { get; }
		float CameraFOV { get;  }
		float AnimationDistance { get;  }
		bool ShowDialog { get; }
		String[] DialogKey { get; }
		bool AddToFiles { get; }
		FileObject FileData { get; }
		bool StayAfterLastDialog { get; }
		void OnStopInspection ();

		

}
