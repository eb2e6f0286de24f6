/*
 * Runs one room of the level. It gathers the room's child components, builds wall-culling helpers
 * and attaches cullable props to the nearest one. On each entry and exit it updates enemies,
 * ambient audio, exploration counters, weapon drops and timed random enemy spawns, mostly through
 * the shared MasterManager.Scene state. LoadRoom fills the component lists through
 * ValidateReferences, and PostValidate then uses those lists to fire OnRoomSpawn, wire
 * enable/disable listeners, set door visuals and shuffle spawn points. A cleaned flag plus a pass
 * counter decide when an emptied room can be repopulated on later visits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
// using Space = UnityEngine.SpaceAttribute;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.Serialization;
using System;
using UnityEngine.AI;
using DG.Tweening.Core;
// using static AIGraph;
using MireZo;
// using AC;
using UnityEngine.Serialization;

public class RoomController : MonoBehaviour {

	[NonSerialized]
	public string NameKey = "Room_UnknownRoom";
	[NonSerialized]
	public List<ModuleEntity> Entities = new List<ModuleEntity>();
	[NonSerialized]
	public List<ITargetable> TargetableObjects = new List<ITargetable>();
	[NonSerialized]
	public List<EnemyBehaviour> SpawnedEnemies = new List<EnemyBehaviour>();
	[NonSerialized]
	public List<MissingOneBehaviour> SpawnedMissingOnes = new List<MissingOneBehaviour>();
	[NonSerialized]
	public List<HeartItem> SpawnedHearts = new List<HeartItem>();
	/// <summary>
	/// Set to true by LoadRoom.
	/// </summary>
	[NonSerialized]
	public bool Spawned;
	[NonSerialized]
	public List<MultiAudioSource> ExtraAmbientSources = new List<MultiAudioSource>();
	[Space]
	public RoomData Data = null;
	[Space]
	public int Area;
	public int Floor;
	[NonSerialized, HideInInspector]
	public int Puzzles;
	public Transform FakeOrientation;
	[NonSerialized, HideInInspector]
	public MapRoom MapCell;
	[Space]
	public bool SpawnItems = true;
	[Space]
	public GameObject Root;
	public NavMeshSurface NavMesh;
	public Light MainLight;
	public Light SecondaryLight;
	public EnemyManagement EnemyManagement;
	public MissingOneManagement MissingOneManagement;
	public OnEnemyEvent OnEnemyDeath;
	public int FearInteractions;
	[Space]
	public List<DoorEntity> DoorEntities = new List<DoorEntity>();
	[Space]
	[SerializeField]
	private List<RoomCallbacks> RoomCallbacksEntities = new List<RoomCallbacks>();
	[Space]
	[SerializeField]
	private List<ReflectionBased> Reflections = new List<ReflectionBased>();
	/// <summary>
	/// Appended to in ValidateReferences; DisableRoom resets every entry on exit.
	/// </summary>
	private List<TrapEntity> traps = new List<TrapEntity>();
	public List<TrapEntity> Traps {
		get { return traps; }
	}
	private List<ModuleWall> moduleWalls = new List<ModuleWall>();
	List<ModuleFloor> floorTiles = new List<ModuleFloor>();
	private List<CullableEntity> cullableEntities = new List<CullableEntity>();
	public List<Puzzle> puzzles = new List<Puzzle>();

	[Space]
	public GroundSurface DefaultGroundSurface;

	[Space]
	public AudioObject AmbientAO;
	[Space]
	public AudioReverbPreset ReverbPreset;

	[HideInInspector]
	public List<GameObject> EntitiesToClean = new List<GameObject>();
	[HideInInspector]
	public List<RandomMaterial> PropRandomMaterials = new List<RandomMaterial>();

	[Space]
	public bool OrganicRoom;
	public bool SafeRoom;
	public bool DarkRoom;
	public bool SpecialRoom;
	public bool TrapRoom;

	[NonSerialized]
	public List<int> RuntimeTags = new List<int>();

	[HideInInspector]
	public bool RoomCleaned;
	[HideInInspector]
	public bool RoomFear;
	/// <summary>
	/// Counts entries into a cleaned, empty room; on the third such EnableRoom the room stops being
	/// cleaned and can spawn again.
	/// </summary>
	int cleanedPass;
	[HideInInspector]
	public int enemiesSpawned;
	[HideInInspector]
	bool dodgeFear;

	[Space]
	public int ImportantInteractions;

	[System.NonSerialized, HideInInspector]
	public bool FearEnhancedEnemy;

	[Space]
	public UnityEvent OnRoomEnabled;
	public UnityEvent OnRoomDisabled;
	public UnityAction OnReflectionProbeUpdate;

	/// <summary>
	/// Maps an ID to an action; SpawnRoom registers each ExtraEvents entry under its list index.
	/// </summary>
	private Dictionary<int, UnityAction> roomEvents = new Dictionary<int, UnityAction>();
	[Tooltip("These events will fire automatically when the player presses the registered ID on a RoomEventButton component")]

	public List<CullableWall> cullableWalls;
	/// <summary>
	/// Doors that LockDoorsFearEvent deactivated, kept so UnlockDoorsVines reactivates only those.
	/// </summary>
	private List<DoorEntity> vinesLockedDoors = new List<DoorEntity>();

	[Space]
	public List<LightEntity> LightEntities = new List<LightEntity>();

	//Items
	public Dictionary<ItemObject.Categories, int> SpawnedItems = new Dictionary<ItemObject.Categories, int>();
	public List<ItemSpawnPoint> ItemSpawnPoints = new List<ItemSpawnPoint>();
	public List<ItemSpawnPoint> WeaponsSpawnPoints = new List<ItemSpawnPoint>();
	public List<PickableObject> ObjectsLeft = new List<PickableObject>();

	//Puzzles
	[Space, HideInInspector]
	public List<PuzzleSpawnPoint> PuzzleSpawnPoints = new List<PuzzleSpawnPoint>();
	public int PuzzleComponentsLeft;
	public UnityEvent OnPuzzleSolve;

	//Enemies
	[NonSerialized, HideInInspector]
	public int CurrentAttackingEnemyID = -1;

	[Space]
	[Header("Misc")]
	public List<UnityEngine.Object> ExtraObjects = new List<UnityEngine.Object>();
	[Space]
	public List<UnityEvent> ExtraEvents = new List<UnityEvent>();

	[HideInInspector]
	public bool Explored;
	/// <summary>
	/// Blocks the vines fear event in CheckLockDoorsFearEvent; DisableEnemySpawn sets it together
	/// with CantBeCleaned.
	/// </summary>
	public bool DisableEnemySpawns;

	[HideInInspector]
	public bool CantBeCleaned;
	/// <summary>
	/// True while SpawnExtraEnemy is subscribed to OnEnemyDeath, so DisableRoom knows to
	/// unsubscribe it.
	/// </summary>
	bool spawnExtraEnemy;

	private Transform floorRoot;
	private Transform wallRoot;

	[Space]
	public bool Debug;

	public enum GroundSurface {
		Concrete,
		Carpet,
		Wood,
		Water,
		Metal,
		Gravel,
		Grass,
		Tile,
		Gore,
	}

	public delegate void OnEnemyEvent(EnemyBehaviour _enemy);

	public struct RandomMaterial {
		public int RandomMaterialIndex;
		public ModuleEntity Ent;
	}

	/// <summary>
	/// Set by the first successful SpawnEnemy after scheduling; DisableRoom reads it to count rooms
	/// without enemies, then clears it.
	/// </summary>
	private bool enemySpawned;
	/// <summary>
	/// Set when spawns are scheduled so that only the first successful SpawnEnemy does the
	/// bookkeeping and the vines check.
	/// </summary>
	bool firstEnemy;

	/// <summary>
	/// The setter also flags the scene to refresh its dodge meter.
	/// </summary>
	public bool DodgeFear {
		get {
			return dodgeFear;
		}
		set {
			dodgeFear = value;
			MasterManager.Scene.CheckUpdateDodgeMeter = true;
		}
	}

	/// <summary>
	/// On a duplicate ID the error is logged and Dictionary.Add then throws ArgumentException, so
	/// the first action registered under that ID stays.
	/// </summary>
	public void RegisterRoomEvent(int _id, UnityAction _event) {
		if (roomEvents.ContainsKey(_id)) {
			UnityEngine.Debug.LogError("Duplicated Room Event ID");
		}
		roomEvents.Add(_id, _event);
	}

	/// <summary>
	/// An unknown ID only logs a warning, and a null action registered under a known ID is skipped
	/// by the null-conditional call.
	/// </summary>
	public void LaunchRoomEvent(int _id) {
		if (!roomEvents.ContainsKey(_id)) {
			UnityEngine.Debug.LogWarning("Room Event #" + _id + " is not registered");
			return;
		}
		roomEvents[_id]?.Invoke();
	}

	/// <summary>
	/// Compares tags case-insensitively against the database list and adds the ID of every match.
	/// No match adds nothing, and calling it twice adds the IDs again.
	/// </summary>
	public void AddRuntimeTag(string _tag) {
		var tagLower = _tag.ToLower();
		var count = MasterManager.Database.RoomTags.RoomTags.Count;
		for (int i = 0; i < count; i++) {
			var t = MasterManager.Database.RoomTags.RoomTags[i];
			if (t.Tag.ToLower() == tagLower) {
				RuntimeTags.Add(t.ID);
			}
		}
	}

	/// <summary>
	/// Each inclusion filter needs at least one of its alternatives among RuntimeTags. The room is
	/// rejected only when every exclusion filter matches. Example: filters [include {3,5}] and
	/// [exclude {7}] with tags {5,7} give inclusion 0 and exclusion 1-1=0, so the result is false.
	/// With a second unmatched exclusion filter the exclusion count is 2-1=1, so the result is
	/// true. An empty list returns true.
	/// </summary>
	public bool CheckValidRuntimeTags(List<RoomData.TagFilter> _filters) {
		int inclusionFilterCount = 0;
		// Starts at 1, and the first exclusion filter does not increment it, so n exclusion
		// filters give a base of n, while zero exclusion filters still leave 1.
		int exclusionFilterCount = 1;
		bool firstExclusionFilter = true;
		for (int j = 0; j < _filters.Count; j++) {
			if (!_filters[j].ExclusionFilter) {
				inclusionFilterCount++;
				for (int k = 0; k < _filters[j].TagAlternatives.Count; k++) {
					if (RuntimeTags.Exists(x => x == _filters[j].TagAlternatives[k])) {
						inclusionFilterCount--;
						break;
					}
				}
			} else {
				if (!firstExclusionFilter) {
					exclusionFilterCount++;
				} else {
					firstExclusionFilter = false;
				}
				for (int k = 0; k < _filters[j].TagAlternatives.Count; k++) {
					if (RuntimeTags.Exists(x => x == _filters[j].TagAlternatives[k])) {
						exclusionFilterCount--;
						break;
					}
				}
			}
		}
		if (inclusionFilterCount == 0 && exclusionFilterCount != 0) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Plays the given ambient together with ExtraAmbientSources, in the same way EnableRoom plays
	/// AmbientAO.
	/// </summary>
	public void PlayDiferentAmbientMusic(AudioObject _ao) {
		MasterManager.Scene.PlayGeneralAmbient(_ao, ExtraAmbientSources.ToArray());
	}

	public void StopAmbientMusic(bool _fade) {
		MasterManager.Scene.StopGeneralAmbient(_fade);
	}

	public void TeleportPlayer(Transform _point) {
		MasterManager.Scene.Player.Teleport(_point);
	}

	/// <summary>
	/// Runs only when the scene's vines timer has run out, or when forced. Every active door is
	/// deactivated and recorded, and one pooled vine is spawned per recorded door. VinesPool is
	/// indexed by position, so it needs at least as many entries as vinesLockedDoors holds.
	/// </summary>
	public void LockDoorsFearEvent(bool _ignoreChecks = false) {
		if (MasterManager.Scene.VinesFearEventWaitTimer <= 0 || _ignoreChecks) {
			// The wait timer covers both the wait and the lock time, so another event can't start
			// until both have elapsed.
			MasterManager.Scene.VinesFearEventWaitTimer = MasterManager.Scene.VinesWaitTime + MasterManager.Scene.VinesLockTime;
			MasterManager.Scene.VinesLockWaitTimer = MasterManager.Scene.VinesLockTime;
			MasterManager.Scene.VinesEnabled = true;
			MasterManager.Scene.CatherineLaugh.PlayIgnoringPause();
			for (int i = 0; i < DoorEntities.Count; i++) {
				if (DoorEntities[i].Active) {
					vinesLockedDoors.Add(DoorEntities[i]);
					DoorEntities[i].Active = false;
				}
			}
			for (int i = 0; i < vinesLockedDoors.Count; i++) {
				var vine = MasterManager.Scene.VinesPool[i];
				// Only the first vine is flagged Main.
				if (i == 0) {
					vine.Main = true;
				}
				vine.SpawnVines(vinesLockedDoors[i].transform, vinesLockedDoors[i].VisualType == DoorEntity.DoorVisualType.DecoratedDouble);
			}
			MasterManager.Scene.VinesAO.Play();
			MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
		}
	}

	/// <summary>
	/// Reactivates only the doors this room locked, then empties the record.
	/// </summary>
	public void UnlockDoorsVines() {
		for (int i = 0; i < vinesLockedDoors.Count; i++) {
			vinesLockedDoors[i].Active = true;
		}
		vinesLockedDoors.Clear();
	}

	/// <summary>
	/// Rebuilds the component lists from the room hierarchy. It then links module walls into
	/// chains, creates one culler per chain head, and assigns each cullable prop to the nearest
	/// culler facing its way.
	/// </summary>
	public void ValidateReferences() {
		moduleWalls.Clear();
		cullableWalls.Clear();
		floorTiles.Clear();
		RoomCallbacksEntities.Clear();
		DoorEntities.Clear();
		Reflections.Clear();
		RoomCallbacksEntities.Clear();
		puzzles.Clear();
		// Inactive children are returned by the scan, but every check below keeps only objects
		// that are active in the hierarchy.
		foreach (var ent in gameObject.GetComponentsInChildren<Transform>(true)) {
			RoomCallbacks entity;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<RoomCallbacks>(out entity)) {
				RoomCallbacksEntities.Add(entity);
			}

			CullableEntity cullable;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<CullableEntity>(out cullable)) {
				cullableEntities.Add(cullable);
			}

			Puzzle puzzle;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<Puzzle>(out puzzle)) {
				puzzles.Add(puzzle);
				// Each puzzle gets a new random answer every time this scan runs.
				puzzle.SetRandomAnswer();
			}

			DoorEntity door;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<DoorEntity>(out door)) {
				DoorEntities.Add(door);
			}

			ReflectionBased reflection;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<ReflectionBased>(out reflection)) {
				Reflections.Add(reflection);
			}

			TrapEntity trap;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<TrapEntity>(out trap)) {
				Traps.Add(trap);
			}

			ModuleWall moduleWall;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<ModuleWall>(out moduleWall)) {
				moduleWalls.Add(moduleWall);
			}

			ModuleFloor floor;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<ModuleFloor>(out floor)) {
				floorTiles.Add(floor);
			}

			CullableWall wall;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<CullableWall>(out wall)) {
				cullableWalls.Add(wall);
			}
		}

		// Every wall must have its neighbours linked before the head check below reads NextWall
		// and PreviousWall.
		for (int i = 0; i < moduleWalls.Count; i++) {
			moduleWalls[i].FindForNeighborWalls(moduleWalls);
		}

		for (int i = 0; i < moduleWalls.Count; i++) {
			var wall = moduleWalls[i];
			// Both branches reduce to having no PreviousWall, so each chain head, including a lone
			// wall, gets one "Wall Cull" object parented to the room.
			if ((wall.NextWall && !wall.PreviousWall) ||
				(!wall.NextWall && !wall.PreviousWall)) {
				wall.WallParent = true;
				GameObject empty = new GameObject("Wall Cull", typeof(CullableWall));
				var culler = empty.GetComponent<CullableWall>();
				culler.Direction = wall.transform.forward;
				// The cull position sits 0.975 units behind the wall along its forward vector.
				culler.wallPosition = wall.transform.position + (wall.transform.forward * -0.975f);
				empty.transform.parent = transform;

				wall.Cull = culler;
				cullableWalls.Add(culler);

				// A wall facing mostly along z gets its start point shifted along world x,
				// otherwise along world z, and raised 3.25 units. BlackFOWStartPoint below uses a
				// 0.975 side shift instead of 0.875.
				if (Mathf.Abs(wall.transform.forward.z) > 0.5f)
					wall.Cull.StartPoint = wall.transform.position - (wall.transform.forward * 0.975f) - (Vector3.right * 0.875f) + (wall.transform.up * 3.25f);
				else
					wall.Cull.StartPoint = wall.transform.position - (wall.transform.forward * 0.975f) - (Vector3.forward * 0.875f) + (wall.transform.up * 3.25f);

				if (Mathf.Abs(wall.transform.forward.z) > 0.5f)
					wall.Cull.BlackFOWStartPoint = wall.transform.position - (wall.transform.forward * 0.975f) - (Vector3.right * 0.975f) + (wall.transform.up * 3.25f);
				else
					wall.Cull.BlackFOWStartPoint = wall.transform.position - (wall.transform.forward * 0.975f) - (Vector3.forward * 0.975f) + (wall.transform.up * 3.25f);

				wall.FindAndSetWallChilds(wall);
			}
		}

		if (cullableWalls.Count > 0) {
			for (int i = 0; i < cullableEntities.Count; i++) {
				var ent = cullableEntities[i];
				if (ent == null || ent.RenderersToCull.Length < 1) {
					continue;
				}

				// This can return null when no wall matches the direction. The entity is then
				// left out of every wall's list.
				ent.cullableWall = GetNearestCullableWallForPoint(ent.transform, ent.LocalOffset, ent.GlobalOffset, ent.OverrideForward, ent.Forward);
				if (ent.cullableWall != null) {
					ent.cullableWall.CullableEntities.Add(ent);
				}
			}
		}
	}

	/// <summary>
	/// The direction is the point's forward, or the custom direction turned into world space. The
	/// sample point adds the offset scaled per axis by that direction. Example: dir (0,0,1) with
	/// offset (1,1,2) moves the point by (0,0,2), plus the global offset.
	/// </summary>
	public CullableWall GetNearestCullableWallForPoint(Transform _point, Vector3 _offset, Vector3 _globalOffset, bool _useCustomDirection, Vector3 _customDirection) {
		if (cullableWalls.Count <= 0) {
			return null;
		}

		var dir = !_useCustomDirection ? _point.forward : _point.TransformDirection(_customDirection);
		var point = _point.position + new Vector3(dir.x * _offset.x, dir.y * _offset.y, dir.z * _offset.z) + _globalOffset;

		// Snaps to the first axis beyond ±0.5, checking x, y, z and then the negatives. A
		// direction with no such component is left as it is and matches only an identical wall
		// direction.
		if (dir.x > 0.5f) {
			dir = Vector3.right;
		} else if (dir.y > 0.5f) {
			dir = Vector3.up;
		} else if (dir.z > 0.5f) {
			dir = Vector3.forward;
		} else if (dir.x < -0.5f) {
			dir = -Vector3.right;
		} else if (dir.y < -0.5f) {
			dir = -Vector3.up;
		} else if (dir.z < -0.5f) {
			dir = -Vector3.forward;
		}

		CullableWall closestCullableWall = null;
		var dist = Mathf.Infinity;

		// First pass: among module walls with the same snapped facing, the closest one, measured
		// 0.975 units behind it, yields the culler reached through its Parent.
		for (int j = 0; j < moduleWalls.Count; j++) {
			var wall = moduleWalls[j];
			var wallDir = wall.transform.forward;
			if (wallDir.x > 0.5f) {
				wallDir = Vector3.right;
			} else if (wallDir.y > 0.5f) {
				wallDir = Vector3.up;
			} else if (wallDir.z > 0.5f) {
				wallDir = Vector3.forward;
			} else if (wallDir.x < -0.5f) {
				wallDir = -Vector3.right;
			} else if (wallDir.y < -0.5f) {
				wallDir = -Vector3.up;
			} else if (wallDir.z < -0.5f) {
				wallDir = -Vector3.forward;
			}

			if (wallDir == dir) {
				var comp_dist = MathTools.Distance(wall.transform.position - (wall.transform.forward * 0.975f), point);
				if (comp_dist < dist) {
					dist = comp_dist;
					closestCullableWall = wall.Parent.Cull;
				}
			}
		}

		// Fallback used only when the first pass finds nothing: it searches the culler objects
		// themselves by their direction and wallPosition.
		if (closestCullableWall == null) {
			dist = Mathf.Infinity;
			for (int i = 0; i < cullableWalls.Count; i++) {
				var culler = cullableWalls[i];
				var wallDir = culler.direction;
				if (wallDir.x > 0.5f) {
					wallDir = Vector3.right;
				} else if (wallDir.y > 0.5f) {
					wallDir = Vector3.up;
				} else if (wallDir.z > 0.5f) {
					wallDir = Vector3.forward;
				} else if (wallDir.x < -0.5f) {
					wallDir = -Vector3.right;
				} else if (wallDir.y < -0.5f) {
					wallDir = -Vector3.up;
				} else if (wallDir.z < -0.5f) {
					wallDir = -Vector3.forward;
				}

				if (wallDir == dir) {
					var comp_dist = MathTools.Distance(culler.wallPosition - (culler.transform.forward * 0.975f), point);
					if (comp_dist < dist) {
						dist = comp_dist;
						closestCullableWall = culler;
					}
				}
			}
		}

		return closestCullableWall;
	}

	public void TogglePlayerReflection(bool _toggle) {
		MasterManager.Scene.Player.TogglePlayerReflection(_toggle);
	}

	public void ToggleLights(bool _toggle) {
		for (int i = 0; i < LightEntities.Count; i++) {
			LightEntities[i].ToggleLight(_toggle);
		}
	}

	public void PlayerDodge() {
		MasterManager.Scene.Player.Dodge();
	}

	public void AddPlayerFear(int _fearAmount) {
		MasterManager.Scene.Player.SetFear(_fearAmount, true, true, true);
	}

	public void SetPlayerHealth(int _fearAmount) {
		MasterManager.Scene.Player.Health = _fearAmount;
	}

	/// <summary>
	/// IDs come from a scene-wide counter, so enemies in different rooms never share one.
	/// </summary>
	public void RegisterEnemy(EnemyBehaviour _enemy) {
		RegisterTargetableObject(_enemy);
		SpawnedEnemies.Add(_enemy);
		_enemy.EnemyID = MasterManager.Scene.UniqueEntityID;
		MasterManager.Scene.UniqueEntityID++;
	}

	/// <summary>
	/// Removes the enemy from both lists; nothing happens if it is absent.
	/// </summary>
	public void UnregisterEnemy(EnemyBehaviour _enemy) {
		UnregisterTargetableObject(_enemy);
		if (SpawnedEnemies.Contains(_enemy)) {
			SpawnedEnemies.Remove(_enemy);
		}
	}

	public void RegisterTargetableObject(ITargetable _target) {
		TargetableObjects.Add(_target);
	}

	public void UnregisterTargetableObject(ITargetable _target) {
		if (TargetableObjects.Contains(_target)) {
			TargetableObjects.Remove(_target);
		}
	}

	/// <summary>
	/// Only acts when no enemy instances persist in the room, and it also allows the random spawn
	/// to run again.
	/// </summary>
	public void UncleanRoom() {
		if (EnemyManagement.EnemyInstances.Count == 0) {
			cleanedPass = 0;
			RoomCleaned = false;
			randomEnemiesSpawnEventLaunched = false;
		}
	}

	public void EnableRoom() {
		if (OnRoomEnabled != null) {
			OnRoomEnabled.Invoke();
		}

		//Reactivates inmortal enemies
		if (EnemyManagement.EnemyInstances.Count > 0) {
			for (int i = 0; i < EnemyManagement.EnemyInstances.Count; i++) {
				EnemyManagement.SpawnEnemyNextFrame(EnemyManagement.EnemyInstances[i]);
			}
		}

		//Move the missing ones
		if (MissingOneManagement.MissingOneInstances.Count > 0) {
			for (int i = 0; i < MissingOneManagement.MissingOneInstances.Count; i++) {
				MissingOneManagement.SpawnMissingOne(MissingOneManagement.MissingOneInstances[i]);
			}
		}

		//Reactivate AFK Hearts
		if (EnemyManagement.HeartInstances.Count > 0) {
			for (int i = 0; i < EnemyManagement.HeartInstances.Count; i++) {
				EnemyManagement.SpawnHeartInstance(EnemyManagement.HeartInstances[i]);
			}
		}

		// No enemy is attacking when the room is entered.
		CurrentAttackingEnemyID = -1;

		MasterManager.Scene.GeneralAmbient.LocalPause = false;
		// The scare cooldown drops by one per room entered and stops at zero.
		if (MasterManager.Scene.ScareEventRoomCooldown > 0) {
			MasterManager.Scene.ScareEventRoomCooldown--;
		}

		for (int i = 0; i < Reflections.Count; i++) {
			Reflections[i].enabled = true;
		}

		if (AmbientAO) {
			MasterManager.Scene.PlayGeneralAmbient(AmbientAO, ExtraAmbientSources.ToArray());
		} else {
			MasterManager.Scene.StopGeneralAmbient(true);
		}

		// Stops the ambient that was just started when background music is disabled.
		if (MasterManager.Scene.BGMDisabled) {
			MasterManager.Scene.GeneralAmbient.Stop(false);
		}

		for (int i = 0; i < SpawnedEnemies.Count; i++) {
			SpawnedEnemies[i].OnEnemyLoad?.Invoke();
		}

		if (OnReflectionProbeUpdate != null) {
			OnReflectionProbeUpdate();
		}

		// Only an empty cleaned room counts a pass, so visits with persisting enemies do not
		// advance the counter.
		if (RoomCleaned && EnemyManagement.EnemyInstances.Count == 0) {
			cleanedPass++;
			if (cleanedPass > 2) {
				cleanedPass = 0;
				RoomCleaned = false;
				randomEnemiesSpawnEventLaunched = false;
			}
		}

		MasterManager.Scene.RoomsWithoutMissingOnes++;

		// First visit only: the room is recorded as explored, its floor is stamped on its doors
		// and its map is added to the inventory.
		if (!Explored) {
			Explored = true;
			MasterManager.Scene.ExploredRooms.Add(this);
			for (int i = 0; i < DoorEntities.Count; i++) {
				DoorEntities[i].Floor = Floor;
			}
			MasterManager.Scene.Player.PlayerInventory.AddCurrentRoomMap();

			if (MasterManager.Scene.SpawnableWeapons.Count > 0) {
				MasterManager.Scene.ValidWeaponRoomsExplored++;
				// The threshold is rerolled on every newly explored room, and the counter restarts
				// once a weapon is due.
				if (!MasterManager.Scene.SpawnWeapon && MasterManager.Scene.ValidWeaponRoomsExplored >= UnityEngine.Random.Range(MasterManager.Scene.WeaponsRoomsInterval.x, MasterManager.Scene.WeaponsRoomsInterval.y)) {
					MasterManager.Scene.SpawnWeapon = true;
					MasterManager.Scene.ValidWeaponRoomsExplored = 0;
				}

				if (MasterManager.Scene.SpawnWeapon && SpawnItems) {
					// The size of the first spawnable weapon decides which points qualify. The
					// first free compatible point in the shuffled list is used, and if none fits,
					// SpawnWeapon stays set for the next explored room.
					bool isBigWeapon = MasterManager.Scene.SpawnableWeapons[0].ItemSize == ItemObject.Size.Big;

					for (int i = 0; i < WeaponsSpawnPoints.Count; i++) {
						var sp = WeaponsSpawnPoints[i];
						if (!sp.Occupied) {
							if (isBigWeapon && !sp.SpawnBigItems) continue;
							if (!isBigWeapon && !sp.SpawnSmallItems) continue;

							sp.SpawnWeapon();
							MasterManager.Scene.SpawnWeapon = false;
							break;
						}
					}
				}
			}
		}

		RandomEnemiesSpawn();
	}

	public void AddImportantInteraction() {
		// Kept between 0 and 1000.
		if (ImportantInteractions < 1000)
			ImportantInteractions++;
	}

	public void RemoveImportantInteraction() {
		if (ImportantInteractions > 0)
			ImportantInteractions--;
	}

	public bool HasImportantInteraction() {
		return ImportantInteractions > 0;
	}

	public void StopGeneralAmbient() {
		MasterManager.Scene.StopGeneralAmbient(true);
	}

	public void DisableRoom() {
		if (OnRoomDisabled != null) {
			OnRoomDisabled.Invoke();
		}

		if (MasterManager.Scene.VinesEnabled) {
			MasterManager.Scene.RemoveVines();
		}

		for (int i = 0; i < Traps.Count; i++) {
			Traps[i].ResetTrap();
		}

		for (int i = 0; i < Reflections.Count; i++) {
			Reflections[i].enabled = false;
		}

		MasterManager.Scene.GeneralAmbient.LocalPause = true;

		if (enemiesSpawned > 0) {
			MasterManager.Scene.FirstRoomWithEnemies = false;
		}

		if (spawnExtraEnemy) {
			OnEnemyDeath -= SpawnExtraEnemy;
			spawnExtraEnemy = false;
		}

		// The room counts as cleaned only after more than one enemy spawned and none persist; this
		// also zeroes the enemy cost and the spawn count.
		if (!Debug && enemiesSpawned > 1 && EnemyManagement.EnemyInstances.Count == 0) {
			RoomCleaned = true;
			EnemyManagement.TotalEnemyCost = 0;
			enemiesSpawned = 0;
			RoomFear = false;
		}

		if (EnemyManagement.EnemyInstances.Count > 0) {
			RoomFear = false;
		} else {
			randomEnemiesSpawnEventLaunched = false;
		}

		if (!enemySpawned && !SafeRoom && !Debug) {
			MasterManager.Scene.RoomsWithoutEnemies++;
		}

		enemySpawned = false;
		// Cancels every pending Invoke on this component, including SpawnEnemy calls scheduled but
		// not yet run.
		CancelInvoke();
	}

	/// <summary>
	/// Skips when spawns were already scheduled, when lost-ones are present, or in the room right
	/// after one that had enemies, clearing that flag.
	/// </summary>
	void RandomEnemiesSpawn() {
		if (randomEnemiesSpawnEventLaunched) return;
		if (MissingOneManagement.MissingOneInstances.Count > 0) return;

		if (MasterManager.Scene.LastRoomWithEnemies) {
			MasterManager.Scene.LastRoomWithEnemies = false;
			return;
		}

		// Spawning is forced after four or more rooms without enemies; otherwise it goes ahead
		// when RandomChance(0.4f) returns false.
		if (MasterManager.Scene.RoomsWithoutEnemies >= 4 || !MathTools.RandomChance(0.4f)) {

			firstEnemy = true;

			// The delay is drawn from 1.1–5 s or 3–5 s, chosen by RandomChance(0.35f); the first
			// room with enemies always uses 3 s.
			float tiempoAspawnear = MathTools.RandomChance(0.35f) ? UnityEngine.Random.Range(1.1f, 5f) : UnityEngine.Random.Range(3f, 5f);
			if (MasterManager.Scene.FirstRoomWithEnemies) {
				tiempoAspawnear = 3f;
			}
			Invoke("SpawnEnemy", tiempoAspawnear);
			randomEnemiesSpawnEventLaunched = true;

			// A second enemy 0.4 s later uses a 0.6 chance, or 0.3 in corridors; a respawn on
			// death uses 0.5, or 0.15 in corridors.
			if (!MasterManager.Scene.FirstRoomWithEnemies) {
				float chance = 0.6f;
				if (MathTools.RandomChance(Data.IsCorridor() ? chance * 0.5f : chance)) {
					Invoke("SpawnEnemy", tiempoAspawnear + 0.4f);
				}

				chance = 0.5f;
				if (MathTools.RandomChance(Data.IsCorridor() ? chance * 0.3f : chance)) {
					spawnExtraEnemy = true;
					OnEnemyDeath += SpawnExtraEnemy;
				}
			}
		}
	}

	/// <summary>
	/// One-shot: it schedules a spawn one second later and unsubscribes itself.
	/// </summary>
	public void SpawnExtraEnemy(EnemyBehaviour _enemy) {
		Invoke(nameof(SpawnEnemy), 1);
		OnEnemyDeath -= SpawnExtraEnemy;
		spawnExtraEnemy = false;
	}

	void CheckLockDoorsFearEvent() {
		if (!MasterManager.Scene.IgnoreAllFearEvents &&
			MasterManager.Scene.FearWarped &&
			!DisableEnemySpawns &&
			MathTools.RandomChance(MasterManager.Scene.VinesFearEventPercent)) {
			LockDoorsFearEvent();
		}
	}

	public void IgnoreFearEvents(bool _toggle) {
		MasterManager.Scene.IgnoreAllFearEvents = _toggle;
	}

	public void SetFear(int _fear) {
		MasterManager.Scene.Player.SetFear(_fear, false, false, false);
	}

	public void ToggleBossName(string _bossNameKey) {
		MasterManager.Scene.Player.ToggleBossName(_bossNameKey);
	}

	/// <summary>
	/// Set once spawns are scheduled; cleared by UncleanRoom, by the cleaned-pass reset and by
	/// DisableRoom when no instances persist.
	/// </summary>
	public bool randomEnemiesSpawnEventLaunched;

	/// <summary>
	/// Spawns the player's tutorial enemy while the combat tip is unseen in the first room with
	/// enemies; otherwise it creates one regular enemy.
	/// </summary>
	void SpawnEnemy() {
		var spawned = MasterManager.Scene.FirstRoomWithEnemies && MasterManager.SaveGameManager.CurrentData.ShowTips() && !MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Contains("combat")
			? EnemyManagement.CreateEnemy(MasterManager.Scene.Player.FirstEnemy)
			: EnemyManagement.CreateEnemies(1);
		if (firstEnemy && spawned) {
			enemySpawned = true;
			MasterManager.Scene.LastRoomWithEnemies = true;
			CheckLockDoorsFearEvent();
			firstEnemy = false;
		}
	}

	/// <summary>
	/// Each non-null callback gets this room before OnRoomLoad; a null entry is removed and the
	/// index steps back so the next entry isn't skipped.
	/// </summary>
	public void LoadRoom() {
		Spawned = true;
		ValidateReferences();
		for (int i = 0; i < RoomCallbacksEntities.Count; i++) {
			if (RoomCallbacksEntities[i] == null) {
				RoomCallbacksEntities.RemoveAt(i);
				i--;
			} else {
				var ent = RoomCallbacksEntities[i];

				ent.Room = this;
				ent.OnRoomLoad();
			}
		}
	}

	public void SpawnRoom() {
		for (int i = 0; i < ExtraEvents.Count; i++) {
			UnityAction action = null;
			var e = ExtraEvents[i];
			// Copying the list entry into a local gives each closure its own event rather than the
			// loop variable.
			action += () => {
				e?.Invoke();
			};
			RegisterRoomEvent(i, action);
		}
		EnemyManagement.Room = this;
		MissingOneManagement.Room = this;
		EnemyManagement.Init();
		// Managers get their room reference before Init.
		MissingOneManagement.DEBUG();
		EnemyManagement.DEBUG();

		// FakeOrientation is a child at the room's position with identity rotation.
		FakeOrientation = new GameObject("Fake Orientation").transform;
		FakeOrientation.transform.parent = transform;
		FakeOrientation.transform.position = transform.position;
		FakeOrientation.transform.rotation = Quaternion.identity;
	}

	/// <summary>
	/// Reflections stay off until EnableRoom turns them on.
	/// </summary>
	public void PostValidate() {
		for (int i = 0; i < Reflections.Count; i++) {
			Reflections[i].enabled = false;
		}
		foreach (var ent in gameObject.GetComponentsInChildren<Transform>(true)) {
			RoomCallbacks entity;
			if (ent.gameObject.activeInHierarchy && ent.TryGetComponent<RoomCallbacks>(out entity) && !RoomCallbacksEntities.Contains(entity)) {
				RoomCallbacksEntities.Add(entity);
			}
		}

		for (int i = 0; i < RoomCallbacksEntities.Count; i++) {
			if (RoomCallbacksEntities[i] == null) {
				RoomCallbacksEntities.RemoveAt(i);
				i--;
			} else {
				var ent = RoomCallbacksEntities[i];

				// Callbacks added after LoadRoom still get OnRoomLoad before OnRoomSpawn.
				if (ent.Room == null) {
					ent.Room = this;
					ent.OnRoomLoad();
				}
				ent.OnRoomSpawn();
				// Each callback is wired to the room's enable and disable events here.
				OnRoomEnabled.AddListener(ent.OnRoomEnabled);
				OnRoomDisabled.AddListener(ent.OnRoomDisabled);
			}
		}

		for (int i = 0; i < DoorEntities.Count; i++) {
			var door = DoorEntities[i];
			// A door with no connection shows planks.
			if (door.Connection == null) {
				door.ShowPlanks();
			}
			door.UpdateVisuals();
		}

		// Shuffling makes the first-free-point search in EnableRoom pick a random spawn point.
		ItemSpawnPoints.Shuffle();
		WeaponsSpawnPoints.Shuffle();
	}

	/// <summary>
	/// Also marks the room as one that can't be cleaned.
	/// </summary>
	public void DisableEnemySpawn(bool _toggle) {
		DisableEnemySpawns = _toggle;
		CantBeCleaned = _toggle;
	}
}
