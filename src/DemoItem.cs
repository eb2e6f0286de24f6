/*
 * Places one chosen item at a point during generation. PlaceItem parents the item to Point, then
 * inspects the components of both objects. Pickables and plain interactables may move to a free
 * ItemSpawnPoint of a room or into a PropPuzzle's retrieve point. Other objects may move to a
 * random active PuzzleSpawnPoint of a room. OnValidate renames the GameObject in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class DemoItem : MonoBehaviour
{
    public GameObject Item;
    public GameObject Point;

    public void PlaceItem()
    {
        // Default placement; the branches below may move the item again, and if no spawn point
        // qualifies it stays here.
        Item.transform.parent = Point.transform;
        Item.transform.position = Point.transform.position;
        Item.transform.rotation = Point.transform.rotation;


        var pickable = Item.GetComponent<PickableObject>();
        var interactable = Item.GetComponent<InteractableObject>();
        var propPuzzle = Item.GetComponent<PropPuzzle>();

        // An interactable that is also a PropPuzzle takes the puzzle branch unless it is pickable.
        if (pickable != null || (interactable != null && propPuzzle == null))
        {
            ItemSpawnPoint spawnPoint;
            // The Point checks are independent, so a Point carrying several of these components
            // applies each in turn, and the last one decides the item's pose.
            if (Point.TryGetComponent(out spawnPoint))
            {
                OccupySpawnPoint(spawnPoint);

                if (pickable != null)
                {
                    pickable.Room = spawnPoint.Room;
                    pickable.InsideProp = spawnPoint.InsideProp;
                }
            }

            RoomController room;
            if (Point.TryGetComponent(out room))
            {
                if (pickable != null)
                {
                    pickable.Room = room;
                }
                List<ItemSpawnPoint> spawnPoints = new List<ItemSpawnPoint>();
                spawnPoints.AddRange(room.ItemSpawnPoints);
                // Shuffled for a random pick, then puzzle-only points are moved to the front so
                // they are tried first; removing at i and inserting at 0 leaves later indices
                // unchanged, so each point is visited once.
                spawnPoints.Shuffle();

                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    var item = spawnPoints[i];
                    if (item.OnlyForPuzzle)
                    {
                        spawnPoints.RemoveAt(i);
                        spawnPoints.Insert(0, item);
                    }
                }

                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    var spawn = spawnPoints[i];

                    // A point qualifies if it is free, accepts puzzles, is not hidden and allows
                    // small items, and if it is either puzzle-only or, for pickables, allowed to
                    // spawn items; the first qualifying point is taken.
                    if (spawn.Occupied || spawn.IgnorePuzzles || spawn.HiddenItem)
                    {
                        continue;
                    }
                    if (!((spawn.CanSpawnItems && pickable != null) || spawn.OnlyForPuzzle))
                    {
                        continue;
                    }
                    if (!spawn.SpawnSmallItems)
                    {
                        continue;
                    }


                    Item.transform.parent = spawn.transform;
                    Item.transform.position = spawn.transform.position;
                    Item.transform.rotation = spawn.transform.rotation;

                    OccupySpawnPoint(spawn);

                    break;
                }
            }

            PropPuzzle propPuzzleScript;
            if (Point.TryGetComponent(out propPuzzleScript))
            {
                Item.transform.parent = propPuzzleScript.RetrieveSpawnPoint;
                Item.transform.position = propPuzzleScript.RetrieveSpawnPoint.position;
                Item.transform.rotation = propPuzzleScript.RetrieveSpawnPoint.rotation;

                if (pickable != null)
                {
                    // Items inside a prop take the room found above the prop in the hierarchy and
                    // are flagged as inside a prop.
                    RoomController roomInProp = propPuzzleScript.GetComponentInParent<RoomController>();
                    if (roomInProp != null)
                    {
                        pickable.Room = roomInProp;
                        pickable.InsideProp = true;
                    }
                }

            }

            if (pickable != null)
            {
                pickable.UpdateSpawnPoint();
            }
        }
        else
        {
            // Non-pickable objects keep Point as parent; only their position and rotation move to
            // the first active PuzzleSpawnPoint in shuffled order, and that point is not marked
            // occupied.
            RoomController room;
            if (Point.TryGetComponent(out room))
            {
                List<PuzzleSpawnPoint> spawnPoints = new List<PuzzleSpawnPoint>();
                spawnPoints.AddRange(room.PuzzleSpawnPoints);
                spawnPoints.Shuffle();
                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    var spawn = spawnPoints[i];

                    if (!spawn.isActiveAndEnabled)
                    {
                        continue;
                    }

                    Item.transform.position = spawn.transform.position;
                    Item.transform.rotation = spawn.transform.rotation;

                    break;
                }
            }
            else
            {
                Item.transform.position = Point.transform.position;
                Item.transform.rotation = Point.transform.rotation;
            }
        }
    }

    /// <summary>
    /// Marks the point as taken and as holding a puzzle, and tells its interaction, if any, that it
    /// contains puzzle spawn points; a null point is ignored.
    /// </summary>
    private void OccupySpawnPoint(ItemSpawnPoint _spawnPoint)
    {
        if (_spawnPoint != null)
        {
            _spawnPoint.Puzzle = true;
            _spawnPoint.Occupied = true;

            if (_spawnPoint.Interaction != null)
            {
                _spawnPoint.Interaction.ContainsPuzzleSpawnPoints = true;
            }
        }
    }

    /// <summary>
    /// Editor naming as "ItemName &gt; RoomName": the item data name for pickables, else the item
    /// object's name, then the room above Point, else Point's own name.
    /// </summary>
    private void OnValidate()
    {
        if (Item != null && Point != null)
        {
            PickableObject pickable;
            if (Item.TryGetComponent(out pickable))
            {
                gameObject.name = pickable.ItemData.name;
            }
            else
            {
                gameObject.name = Item.name;
            }

            RoomController room = Point.GetComponentInParent<RoomController>();

            if (room != null)
            {
                gameObject.name += " > " + room.name;
            }
            else
            {
                gameObject.name += " > " + Point.name;
            }
        }
    }
}
