/*
 * Unlocks once: slides the armor linearly to FinalPos over three seconds, and on re-enable after
 * unlocking kills that tween and snaps the armor there.
 */
using UnityEngine;
using DG.Tweening;

public class ArmorSecretPath : MonoBehaviour
{
    public Transform ArmorTrf;
    public Transform FinalPos;

    private bool pathUnlocked;

    public void UnlockPath()
    {
        if (pathUnlocked)
            return;

        ArmorTrf.DOMove(FinalPos.position, 3f).SetEase(Ease.Linear).SetId(ArmorTrf);
        pathUnlocked = true;
    }

    private void OnEnable()
    {
        if (pathUnlocked)
        {
            DOTween.Kill(ArmorTrf, false);
            ArmorTrf.position = FinalPos.position;
        }
    }
}
