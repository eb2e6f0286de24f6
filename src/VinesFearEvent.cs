/*
 * Grows a single or double vine model from flat to full depth with a one-second DOTween scale at a
 * given point, then shrinks and hides it on removal. Each tween uses its own transform as id, so
 * DOTween.Kill can stop it before a new one starts. The Main instance remembers the current room
 * on spawn and, once its removal tween finishes, unlocks that room's doors and gives up the Main
 * role.
 */
using UnityEngine;
using DG.Tweening;

public class VinesFearEvent : MonoBehaviour
{
    private RoomController room;
    public Transform SingleVines;
    public Transform DoubleVines;
    private bool isDouble;

    public bool Main;

    private bool active;

    public void SpawnVines(Transform _point, bool _double)
    {
        // When switching variant while inactive, the other variant is hidden only if it still had
        // a running tween, such as an unfinished shrink.
        if (active == false && isDouble != _double && DOTween.Kill(isDouble ? DoubleVines : SingleVines) > 0)
            (isDouble ? DoubleVines : SingleVines).gameObject.SetActive(false);

        active = true;

        if (Main)
            room = MasterManager.Scene.CurrentRoom;

        if (_double == false)
        {
            SingleVines.gameObject.SetActive(true);

            DOTween.Kill(SingleVines);

            SingleVines.localScale = new Vector3(113.1253f, 106, 0);
            SingleVines.DOScale(new Vector3(113.1253f, 106, 106), 1).SetEase(Ease.OutSine).SetId(SingleVines); 
        }
        else
        {
            DoubleVines.gameObject.SetActive(true);

            DOTween.Kill(DoubleVines);

            DoubleVines.localScale = new Vector3(113.1253f, 106, 0);
            DoubleVines.DOScale(new Vector3(113.1253f, 106, 121.8258f), 1).SetEase(Ease.OutSine).SetId(DoubleVines);
        }
        transform.position = _point.position;
        transform.rotation = _point.rotation;
        isDouble = _double;
    }

    public void RemoveVines()
    {
        if (active == false)
            return;

        active = false;

        if (isDouble == false)
        {
            DOTween.Kill(SingleVines);
            SingleVines.DOScale(new Vector3(113.1253f, 106, 0), 1).SetEase(Ease.InSine).SetId(SingleVines).OnComplete(() => CheckMain());
        }
        else
        {
            DOTween.Kill(DoubleVines);
            DoubleVines.DOScale(new Vector3(113.1253f, 106, 0), 1).SetEase(Ease.InSine).SetId(DoubleVines).OnComplete(() => CheckMain());
        }
    }

    private void CheckMain()
    {
        if (Main)
        {
            if(room != null)
            {
                room.UnlockDoorsVines();
            }
        }
        // Clearing Main means later removals by this instance no longer unlock doors.
        Main = false;
        if (isDouble == false)
            SingleVines.gameObject.SetActive(false);
        else
            DoubleVines.gameObject.SetActive(false);
    }

}
