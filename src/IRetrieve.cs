/*
 * Read-only required items, retrieve events and inventory camera parameters.
 */
using UnityEngine;
using UnityEngine.Events;

public interface IRetrieve
{

		ItemObject[] RequiredObjects { get; }
		MasterManager.RetrieveEvent[] OnRetrieveEvents { get; }
		CameraController.CameraParameters InventoryCamera { get; }

}
