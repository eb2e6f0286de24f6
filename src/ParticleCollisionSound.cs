/*
 * Plays `CollisionSound` at the first collision point of an armed particle system. `PlaySound`
 * must be set true from outside, and the next collision callback plays the sound and then clears
 * the flag. With `Revolver` set, three more copies follow at 0.08, 0.16 and 0.22 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using MireZo;

public class ParticleCollisionSound : MonoBehaviour {

    public ParticleSystem part;
    private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
    public AudioObject CollisionSound;
    private bool playSound;
    public bool Revolver;

    public bool PlaySound {
        get { return playSound; }
        set { playSound = value; }
    }

    void OnParticleCollision(GameObject other) {
        if (PlaySound) {
            int j = part.GetCollisionEvents(other, collisionEvents);
            if (j > 0) {
                CollisionSound.Play(collisionEvents[0].intersection);
                if (Revolver) {
                    MultiAudioManager.PlayDelayedAudioObject(CollisionSound,0.08f,collisionEvents[0].intersection);
                    MultiAudioManager.PlayDelayedAudioObject(CollisionSound,0.16f,collisionEvents[0].intersection);
                    MultiAudioManager.PlayDelayedAudioObject(CollisionSound,0.22f,collisionEvents[0].intersection);
                }
            }
            // Cleared even when no events were fetched, so a collision with no events still uses
            // up the arming.
            PlaySound = false;

        }
    }
}
