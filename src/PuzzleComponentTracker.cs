/// <summary>
/// Room callback with empty lifecycle hooks whose AddTracker raises the room's count of remaining
/// puzzle components.
/// </summary>
public class PuzzleComponentTracker : RoomCallbacks
{
    public override void OnRoomDisabled() { }
    public override void OnRoomEnabled() { }

    public override void OnRoomSpawn()
    { }

    public override void OnRoomLoad() { }

    public void AddTracker() => Room.PuzzleComponentsLeft++;
}
