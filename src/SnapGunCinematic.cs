/*
 * Awake registers CheckUnlock with the animator's SFX controller, so the controller can call it
 * while the Snap Gun animation started by StartAnimation plays. CheckUnlock applies the SnapGun
 * consumable effect to the player.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Rewired;
using TMPro;
using DG.Tweening;
using MireZo;

public class SnapGunCinematic : MonoBehaviour
{
    public Animator Anim;

    void Awake() => Anim.GetComponent<MLPASAnimatorSFXController>().RegisterCustomMethod(CheckUnlock);

    public void StartAnimation() => Anim.Play("Snap Gun");

    public void CheckUnlock(MLPASACustomPlayMethodParameters _params) => MasterManager.Scene.Player.ConsumableEffect(PlayerController.ConsumableType.SnapGun);
}
public static class PlayerController { public static class ConsumableType { public const int SnapGun = 4; } }
