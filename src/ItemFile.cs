/*
 * Controls one entry of a scrolling list. It reports where the entry sits relative to two marker
 * transforms and pulses a selector image while the entry is selected. doingAnim makes repeated
 * start or stop calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ItemFile : MonoBehaviour
{
    [HideInInspector]
    public int Index;
    
    public RectTransform RectTrf;
    public Image Selector;
    public LocalizedText Text;
    public EventTrigger EventTrigger;
    
    [HideInInspector]
    public bool Empty = true;

    [HideInInspector]
    public bool doingAnim;

    public bool IsVisible(RectTransform _top, RectTransform _bottom) {
        if (Empty)
            return false;
        float posY = RectTrf.position.y;
        return posY < _top.position.y && posY > _bottom.position.y;
    }

    /// <summary>
    /// Returns 1 above the top marker, -1 below the bottom one, and 0 in between or when Empty.
    /// IsVisible is the strict in-between test.
    /// </summary>
    public int MaskValue(RectTransform _top, RectTransform _bottom) {
        if (Empty)
            return 0;
        
        float posY = RectTrf.position.y;

        if (posY > _top.position.y) 
            return 1;
        if (posY < _bottom.position.y) 
            return -1;

        return 0;
    }

    /// <summary>
    /// Sets the alpha to 0.2 and loops a one-second fade to 0.05 and back, ignoring the time scale.
    /// The tween id is the Selector itself, so Kill(Selector) stops it.
    /// </summary>
    public void StartSelectorAnimation() {
        if (doingAnim) return;
        
        doingAnim = true;
        DOTween.Kill(Selector);
        
        float alpha = 0.2f;
        Color col = Selector.color;
        col.a = alpha;
        Selector.color = col;
        
        Selector.DOFade(0.05f, 1f)
            .SetId(Selector)
            .SetLoops(-1, LoopType.Yoyo)
            .SetUpdate(true);
    }
    
    public void StopSelectorAnimation() {
        if (!doingAnim) return;
        doingAnim = false;
        DOTween.Kill(Selector);
        
        float alpha = 0f;
        Color col = Selector.color;
        col.a = alpha;
        Selector.color = col;
    }
}
