/*
 * Spike projectile thrown by KardoAI. It stays parented and hidden at its origin until Activate
 * frees it. Activate launches it along the origin's forward axis and registers it as a dodgeable
 * attack. A trigger hit on a wall or the player ends the flight through Deactivate. The owner's
 * ignoreProjectileCollision flag keeps one throw from damaging the player twice.
 */
using UnityEngine;
using MireZo;

public class KardoProjectile : MonoBehaviour
{
    public Transform Origin;
    public Transform DodgePoint;
    private Vector3 direction;

    public float Velocity;

    public AudioObject WallAO;
    public AudioObject HitAO;

    public Renderer Spike;
    public Rigidbody RB;
    public SphereCollider Col;
    public TrailRenderer Trail;

    public Light Lgt;
    public Animation Anim;
    private readonly string animName = "Kardo_Spikes_Anim";

    public KardoAI Behaviour;

    private bool activated;

    [Space]
    public int DodgeID = -1000;

    public void Activate()
    {
        // Player collision is re-enabled here because a failed hit on the previous throw turned it
        // off.
        Behaviour.ignoreProjectileCollision = false;

        MasterManager.Scene.Player.AddDodgeableAttack(DodgePoint, transform.forward, 20f, Behaviour.Behaviour.EnemyID + DodgeID);

        Physics.IgnoreCollision(Col, MasterManager.Scene.Player.CharacterMotor.Capsule, false);

        Trail.enabled = true;
        Trail.Clear();

        // The projectile is unparented so it flies independently of the enemy's movement.
        transform.parent = null;
        transform.position = Origin.position;
        transform.rotation = Origin.rotation;
        direction = Origin.forward;

        Spike.enabled = true;

        RB.isKinematic = false;
        RB.detectCollisions = true;
        RB.velocity = direction.normalized * Velocity;

        Col.enabled = true;

        activated = true;

        // The speed is set on every throw, so the animation plays at the same rate each activation.
        Anim[animName].speed = 1.1f;
        Anim.Play();

        // The light is enabled only when the scene's lights are off.
        Lgt.enabled = MasterManager.Scene.LightsOff;
    }

    public void Deactivate()
    {
        MasterManager.Scene.Player.RemoveDodgeableAttack(Behaviour.Behaviour.EnemyID + DodgeID);

        Trail.enabled = false;
        Trail.Clear();

        Anim.Stop();

        // Reparenting and zeroing the local position parks the projectile at its origin, ready for
        // the next Activate.
        transform.parent = Origin;
        transform.localPosition = Vector3.zero;

        Spike.enabled = false;

        RB.isKinematic = true;
        RB.detectCollisions = false;
        RB.velocity = Vector3.zero;

        Col.enabled = false;

        activated = false;

        Lgt.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(activated == false)
        {
            return;
        }

        if (other.gameObject.layer == 9)
        {
            WallAO.Play(transform.position);

            MasterManager.Scene.Player.CreateBloodHit(transform, -transform.forward, 3, false);

            Deactivate();
        }

        else if(other.gameObject.layer == 26)
        {
            // Base damage is 15 scaled by the owner's multiplier; with 1.5 it gives 22.5, which
            // Mathf.RoundToInt rounds to the even value 22.
            int damage = Mathf.RoundToInt(15 * Behaviour.Behaviour.DamageMultiplier);

            if(Behaviour.ignoreProjectileCollision == false && MasterManager.Scene.Player.TakeDamage(damage, Vector3.zero, true, 0, true, false))
            {
                MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.HitPointTransform, -direction.normalized);

                HitAO.Play(MasterManager.Scene.Player.HitPointTransform);

                Behaviour.ignoreProjectileCollision = true;

                // vibrate
                VibrateOnAttackHit();

                Deactivate();
            }
            else
            {
                // When damage is refused or already dealt, the projectile stops colliding with the
                // player and flies on until it hits a wall or the owner resets.
                Physics.IgnoreCollision(Col, MasterManager.Scene.Player.CharacterMotor.Capsule, true);
            }
        }
    }

    private void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f);
    }
}
