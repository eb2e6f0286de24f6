using UnityEngine;

/// <summary>
/// Picks one authored layout at random, then wires its doors, locks and item spawn points.
/// </summary>
public class AlphaRandomLayouts : MonoBehaviour {
	#region Variables
	[System.Serializable]
	public struct Connection {
		public string Name;
		public DoorEntity a;
		public DoorEntity b;
	}
	[System.Serializable]
	public struct Layout {
		public string Name;
		[Space]
		public Connection[] Connections;
		public RoomController[] Rooms;

		[Space]
		public Transform PianoRollSpawnPoint;
		public Transform SafeCodeSpawnPoint;
		public Transform GoldenBookSpawnPoint;
		public Transform NecklaceSpawnPoint;
		public Transform OldKeySpawnPoint;
		public Transform HourglassKeySpawnPoint;

		[Space]
		public PickableObject PianoRoll;
		public PickableObject SafeCode;
		public PickableObject GoldenBook;
		public PickableObject Necklace;
		public PickableObject OldKey;
		public PickableObject HourglassKey;

		[Space]
		public MissingOneManagement MissingOneRoom;

		[Space]
		public string TreeConnection;
		public string HourglassConnection;
	}

	[SerializeField] public Layout[] Layouts;

	[Space]
	public ItemObject TreeKey;
	public ItemObject HourglassKey;
	#endregion
	public void GenerateLayout() {
		// Random.Range with ints excludes the upper bound, so every layout index from 0 to
		// Length-1 can be picked; an empty array throws.
		Layout chosenLayout = Layouts[Random.Range(0, Layouts.Length)];

		Debug.Log(chosenLayout.Name);

		for (int i = 0; i < chosenLayout.Rooms.Length; i++) {
			chosenLayout.Rooms[i].Spawned = true;
		}

		for (int i = 0; i < chosenLayout.Connections.Length; i++) {
			// A connection with no b side walls off door a: it gets no partner, stays locked,
			// inactive, hidden on the map and shows planks.
			if (chosenLayout.Connections[i].b == null) { //Walled
				chosenLayout.Connections[i].a.Connection = null;
				chosenLayout.Connections[i].a.Locked = true;
				chosenLayout.Connections[i].a.Active = false;
				chosenLayout.Connections[i].a.VisibleInMap = false;
				chosenLayout.Connections[i].a.SetVisuals();
				chosenLayout.Connections[i].a.ShowPlanks();
			} else { //Pair
				chosenLayout.Connections[i].a.Connection = chosenLayout.Connections[i].b;
				// Door a copies b's visual type and materials so both sides of one opening look
				// alike.
				chosenLayout.Connections[i].a.VisualType = chosenLayout.Connections[i].b.VisualType;
				chosenLayout.Connections[i].a.DoorMaterial = chosenLayout.Connections[i].b.DoorMaterial;
				chosenLayout.Connections[i].a.FrameMaterial = chosenLayout.Connections[i].b.FrameMaterial;
				chosenLayout.Connections[i].a.Locked = false;
				chosenLayout.Connections[i].b.Connection = chosenLayout.Connections[i].a;
				chosenLayout.Connections[i].b.Locked = false;

				//Locked: Tree
				if (chosenLayout.Connections[i].Name.ToLower() == chosenLayout.TreeConnection.ToLower()) {
					// Only side a takes the lock and key item, while both sides share the same
					// master-key ID (0 tree, 1 hourglass).
					chosenLayout.Connections[i].a.Locked = true;
					chosenLayout.Connections[i].a.RequiredItem = TreeKey;
					chosenLayout.Connections[i].a.MasterKeyLockedID = 0;
					chosenLayout.Connections[i].b.MasterKeyLockedID = 0;
				}
				//Locked: Hourglass
				if (chosenLayout.Connections[i].Name.ToLower() == chosenLayout.HourglassConnection.ToLower()) {
					chosenLayout.Connections[i].a.Locked = true;
					chosenLayout.Connections[i].a.RequiredItem = HourglassKey;
					chosenLayout.Connections[i].a.MasterKeyLockedID = 1;
					chosenLayout.Connections[i].b.MasterKeyLockedID = 1;
				}
			}
		}

		//---Pickable Setups
		//PianoRoll
		chosenLayout.PianoRoll.transform.parent = chosenLayout.PianoRollSpawnPoint;
		chosenLayout.PianoRoll.transform.position = chosenLayout.PianoRollSpawnPoint.position;
		chosenLayout.PianoRoll.transform.rotation = chosenLayout.PianoRollSpawnPoint.rotation;
		chosenLayout.PianoRoll.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.PianoRollSpawnPoint);

		//SafeCode
		chosenLayout.SafeCode.transform.parent = chosenLayout.SafeCodeSpawnPoint;
		chosenLayout.SafeCode.transform.position = chosenLayout.SafeCodeSpawnPoint.position;
		chosenLayout.SafeCode.transform.rotation = chosenLayout.SafeCodeSpawnPoint.rotation;
		chosenLayout.SafeCode.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.SafeCodeSpawnPoint);

		//GoldenBook
		chosenLayout.GoldenBook.transform.parent = chosenLayout.GoldenBookSpawnPoint;
		chosenLayout.GoldenBook.transform.position = chosenLayout.GoldenBookSpawnPoint.position;
		chosenLayout.GoldenBook.transform.rotation = chosenLayout.GoldenBookSpawnPoint.rotation;
		chosenLayout.GoldenBook.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.GoldenBookSpawnPoint);

		//Necklace
		chosenLayout.Necklace.transform.parent = chosenLayout.NecklaceSpawnPoint;
		chosenLayout.Necklace.transform.position = chosenLayout.NecklaceSpawnPoint.position;
		chosenLayout.Necklace.transform.rotation = chosenLayout.NecklaceSpawnPoint.rotation;
		chosenLayout.Necklace.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.NecklaceSpawnPoint);

		//OldKey
		chosenLayout.OldKey.transform.parent = chosenLayout.OldKeySpawnPoint;
		chosenLayout.OldKey.transform.position = chosenLayout.OldKeySpawnPoint.position;
		chosenLayout.OldKey.transform.rotation = chosenLayout.OldKeySpawnPoint.rotation;
		chosenLayout.OldKey.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.OldKeySpawnPoint);

		//HourglassKey
		chosenLayout.HourglassKey.transform.parent = chosenLayout.HourglassKeySpawnPoint;
		chosenLayout.HourglassKey.transform.position = chosenLayout.HourglassKeySpawnPoint.position;
		chosenLayout.HourglassKey.transform.rotation = chosenLayout.HourglassKeySpawnPoint.rotation;
		chosenLayout.HourglassKey.UpdateSpawnPoint();
		OccupySpawnPoint(chosenLayout.HourglassKeySpawnPoint);

		//MissingOne: Default Setup
		chosenLayout.MissingOneRoom.DEBUGSpawnMissingOne = true;
	}

	void OccupySpawnPoint(Transform _spawnPoint) {
		// The ItemSpawnPoint is searched from the spawn point's parent, so a sibling marker
		// counts; a spawn point with no parent throws here.
		ItemSpawnPoint getSpawnPoint = _spawnPoint.parent.GetComponentInChildren<ItemSpawnPoint>();
		if (getSpawnPoint != null) {
			// Marking the point occupied and as a puzzle point keeps other placement from reusing
			// it.
			getSpawnPoint.Occupied = true;
			getSpawnPoint.Puzzle = true;
			if (getSpawnPoint.Interaction != null) {
				getSpawnPoint.Interaction.ContainsPuzzleSpawnPoints = true;
			}
		}
	}
}
