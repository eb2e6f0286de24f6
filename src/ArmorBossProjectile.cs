/*
 * Drives a boss projectile that flies by physics and deals damage once per launch. Activate places
 * and aims it on the horizontal plane, registers it as a dodgeable attack and gives it a velocity.
 * OnTriggerEnter calls HurtPlayer on the first qualifying contact and then turns off collision
 * with the player capsule. Deactivate undoes all of this so the projectile can be launched again.
 */
using MireZo;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArmorBossProjectile : MonoBehaviour
{
    public Animation Anim;
    public AudioObject HitAO;

    public Transform DodgePoint;

    public Rigidbody RB;
    public Collider Col;

    [Space]
    public float Velocity = 15f;
    public int Damage = 25;

    /// <summary>
    /// Gates OnTriggerEnter so there is at most one hit per activation; it is cleared on a hit and
    /// in Deactivate.
    /// </summary>
    private bool active = false;

    public void Activate(Vector3 _pos, Vector3 _dir)
    {
        active = true;
        Anim.Play();
        transform.position = _pos;

        // Flattening y keeps the flight horizontal; for example, a direction of (3,4,0) becomes
        // (3,0,0), and normalized times 15 gives a velocity of (15,0,0).
        _dir.y = 0f;
        transform.rotation = Quaternion.LookRotation(_dir);

        // The same value 1000 is passed to RemoveDodgeableAttack in Deactivate.
        MasterManager.Scene.Player.AddDodgeableAttack(DodgePoint, transform.forward, 20, 1000, false, "", true, false);

        RB.isKinematic = false;
        RB.detectCollisions = true;
        RB.velocity = _dir.normalized * Velocity;
    }

    public void Deactivate()
    {
        active = false;

        Anim.Stop();

        MasterManager.Scene.Player.RemoveDodgeableAttack(1000);

        RB.isKinematic = true;
        RB.detectCollisions = false;
        RB.velocity = Vector3.zero;

        // Restores the collision that OnTriggerEnter turned off after a hit, so the next
        // activation can hit again.
        Physics.IgnoreCollision(Col, MasterManager.Scene.Player.CharacterMotor.Capsule, false);
    }

    public void HurtPlayer()
    {
        // Sound, blood and vibration only play when TakeDamage reports true.
        if (MasterManager.Scene.Player.TakeDamage(Damage, transform.forward, true, 0, true, false, true))
        {
            HitAO.Play(MasterManager.Scene.Player.HitPointTransform);
            MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.HitPointTransform, -MasterManager.Scene.Player.ThisTransform.forward, 2, false);
            VibrateOnAttackHit();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!active)
            return;

        if (other.gameObject.layer == 26)
        {
            HurtPlayer();
            active = false;
            // Lets the projectile pass through the player after the hit.
            Physics.IgnoreCollision(Col, MasterManager.Scene.Player.CharacterMotor.Capsule, true);
        }
    }

    void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, .2f, .2f, true);
    }
}
