// using RuntimeNodeEditor;
using UnityEngine;

public class GalleryClock : RoomCallbacks
{
    public Transform HoursHand, MinutesHand;
    public override void OnRoomDisabled()
    {
    }

    public override void OnRoomEnabled()
    {
        // Re-read every time the room is enabled, so the hands show the current stored answer.
        LoadAnswer();
    }

    public override void OnRoomSpawn()
    {
    }

    public override void OnRoomLoad()
    { 
    }

    /// <summary>
    /// Load the given times by the player clock.
    /// </summary>
    void LoadAnswer()
    {
        // Both hands are reset to a known base before z is written, so rotations never build up
        // across calls.
        HoursHand.localEulerAngles = new Vector3(90, 0, 0);
        MinutesHand.localEulerAngles = new Vector3(90, 0, 0);
        var _answerDS = MasterManager.Scene.GetPersistentRunDataSet("Gallery");

        var _rot = HoursHand.localEulerAngles;

        // Each step is 30° clockwise (negative z), offset by one: a value of 2 gives (2+1)·−30 =
        // −90. The data set needs at least two IntValues.
        _rot.z = (_answerDS.IntValues[0]+1) * -1 * 30;
        HoursHand.localEulerAngles = _rot;

        _rot = MinutesHand.localEulerAngles;

        _rot.z = (_answerDS.IntValues[1]+1) * -1 * 30;
        MinutesHand.localEulerAngles = _rot;
    }
}
