/*
 * Contract for targetable objects: exposes an aim point and enemy status, and receives weapon
 * hits.
 */
using UnityEngine;

public interface ITargetable
{
    bool Listed { get; set; }

    EnemyBehaviour EnemyBehaviour();

    Transform TargetPoint();

    bool ActiveTarget();

    bool IsAnEnemy();

    void OnHit(MasterManager.WeaponInstance _weapon, bool _specialHit = false);
}
