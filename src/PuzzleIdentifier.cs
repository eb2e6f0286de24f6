/// <summary>
/// Adds one to the room's puzzle count on spawn; RemovePuzzle subtracts one and, at zero or below,
/// turns off the current room's map cell interaction.
/// </summary>
public class PuzzleIdentifier : RoomCallbacks
{
    public override void OnRoomDisabled() { }
    public override void OnRoomEnabled() { }

    public override void OnRoomSpawn() => Room.Puzzles++;

    public override void OnRoomLoad() { }

    public void RemovePuzzle()
    {
        Room.Puzzles--;
        if (Room.Puzzles <= 0)
        {
            MasterManager.Scene.CurrentRoom.MapCell.ToggleInteraction(false);
        }
    }
}
