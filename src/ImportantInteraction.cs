/*
 * Keeps the owning room's ImportantInteractions count in step with this object. The added flag
 * makes adding and removing each change the counter at most once in a row, and OnRoomSpawn adds
 * when AddImportantInteractionAtStart is set.
 */
using UnityEngine;

public class ImportantInteraction : RoomCallbacks
{
    private bool added;
    public bool AddImportantInteractionAtStart;

    public void AddImportantInteraction()
    {
        if(added)
        { return; }

        added = true;
        Room.ImportantInteractions++;
    }

    public void RemoveImportantInteraction()
    {
        if(!added)
        { return; }

        added = false;
        Room.ImportantInteractions--;
    }

    public override void OnRoomDisabled()
    {
    }

    public override void OnRoomEnabled()
    {
    }

    public override void OnRoomSpawn()
    {
        if (AddImportantInteractionAtStart)
        {
            AddImportantInteraction();
        }
    }

    public override void OnRoomLoad()
    {
    }
}
