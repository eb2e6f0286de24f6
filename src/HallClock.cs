/*
 * Drives a three-handed clock model, either from a fixed time that advances with frame time or
 * from the system clock. Awake and SetTime seed the time and the last-seen second and minute, then
 * call MoveHands. Update calls MoveHands each frame only while Animated is set. MoveHands plays a
 * tick or tack when the second changes and a chime on quarter hours, then rotates the hands.
 */
using System;
using UnityEngine;
using MireZo;

public class HallClock : MonoBehaviour
{
    public bool useUserTime;
    public Transform hourHand, minuteHand, secondhand;

    public AudioObject clockSfxChime;
    public AudioObject clockTick;
    public AudioObject clockTack;

    public Vector3Int CustomTime = new Vector3Int(9, 30, 0);
    public bool Analog = true;
    public bool Animated = true;

    /// <summary>
    /// This is 30 degrees per hour on a 12-hour dial; 15 hours gives 450 degrees, which draws the
    /// same as 90.
    /// </summary>
    private const float hoursToDegrees = 360f / 12f;
    private const float minutesToDegrees = 360f / 60f;
    private const float secondsToDegrees = 360f / 60f;

    private TimeSpan time = new TimeSpan(9, 30, 0);
    int lastSecond;
    int lastMinute;
    bool tick;

    void Awake()
    {
        //Set Time
        time = new TimeSpan(CustomTime.x, CustomTime.y, CustomTime.z);

        //Set real hours if is user time
        lastSecond = (useUserTime ? DateTime.Now.TimeOfDay.Seconds : time.Seconds);
        // The last second and minute are seeded from the same source MoveHands reads, so the first
        // frame doesn't fire a tick or chime at once.
        lastMinute = (useUserTime ? DateTime.Now.TimeOfDay.Minutes : time.Minutes);

        //Move Hands
        MoveHands();
    }

    void Update()
    {
        if (Animated)
            MoveHands();
    }

    void MoveHands()
    {
        //Set real hours if is user time
        if (useUserTime)
            time = DateTime.Now.TimeOfDay;

        if (Animated)
        {
            //SFX Logic
            if (lastSecond != (time.Seconds))
            {
                PlaySFX();
                lastSecond = time.Seconds;
            }

            //Chime logic
            if (lastMinute != (time.Minutes))
            {
                if ((time.Minutes == 15) || (time.Minutes == 30) || (time.Minutes == 45) || (time.Minutes == 0))
                    PlayChime();

                lastMinute = time.Minutes;
            }
        }

        //Move Hands
        hourHand.localRotation = Quaternion.Euler(90f, 0f, ((Analog ? (float)time.TotalHours : time.Hours) * hoursToDegrees) * -1f);
        minuteHand.localRotation = Quaternion.Euler(90f, 0f, ((Analog ? (float)time.TotalMinutes : time.Minutes) * minutesToDegrees) * -1f);
        secondhand.localRotation = Quaternion.Euler(90f, 0f, (time.Seconds * secondsToDegrees) * -1f);

        // Time advances after drawing so it is ready for the next frame; with useUserTime the
        // system clock overwrites it on the next call.
        if (Animated)
            time += TimeSpan.FromSeconds(Time.deltaTime);
    }

    void PlaySFX()
    {
        // The flag flips after each sound, so the two sounds alternate, starting with the tack.
        if (tick)
            MultiAudioManager.PlayAudioObject(clockTick, 333, hourHand.position);
        else
            MultiAudioManager.PlayAudioObject(clockTack, 333, hourHand.position);

        tick = !tick;
    }

    void PlayChime()
    {
        MultiAudioManager.PlayAudioObject(clockSfxChime, 334, hourHand.position);
    }

    public void SetTime(Vector3Int _newTime)
    {
        time = new TimeSpan(_newTime.x, _newTime.y, _newTime.z);
        lastSecond = (useUserTime ? DateTime.Now.TimeOfDay.Seconds : time.Seconds);
        lastMinute = (useUserTime ? DateTime.Now.TimeOfDay.Minutes : time.Minutes);

        MoveHands();
    }
}
