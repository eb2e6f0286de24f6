/*
 * Moves this object's RectTransform along a filled Image so it tracks fillAmount, horizontally or
 * vertically. It also shows or hides its own Image at the empty end, or at the full end when
 * InvertHide is set. It also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIFillEdge : MonoBehaviour
{
    public bool Active = false;

    [Space]
    public Image _image;
    private RectTransform _edgeRect;
    public RectTransform _imgRect;
    private Image _edgeRectGO;

    public bool InvertHide = false;

    [Space]
    public bool Vertical = false;
    public float EdgeMargin = 20f;
    public bool HideWhenNotFilled = true;

    public float imageSize;

    private void Awake()
    {
        // The marker is this object's own RectTransform and Image, not the tracked image.
        _edgeRect = GetComponent<RectTransform>();
        _edgeRectGO = GetComponent<Image>();
    }

    private void Update()
    {
        if (!Active)
        {
            return;
        }

        // Only Filled images have a fillAmount to follow.
        if (_image.type != Image.Type.Filled) { return; }

        // Hide
        if (!InvertHide && !_edgeRectGO.enabled && _image.fillAmount > 0 && HideWhenNotFilled || InvertHide && !_edgeRectGO.enabled && _image.fillAmount < 1 && HideWhenNotFilled) { _edgeRectGO.enabled = true; }
        if (!InvertHide && _edgeRectGO.enabled && _image.fillAmount == 0 && HideWhenNotFilled || InvertHide && _edgeRectGO.enabled && _image.fillAmount == 1 && HideWhenNotFilled) { _edgeRectGO.enabled = false; }

        if (!Vertical)
        {
            // The position is the fill fraction of the image's size minus EdgeMargin. For example,
            // width 200 at fill 0.5 with margin 20 gives x = 80.
            _edgeRect.localPosition = new Vector2(_image.fillAmount * _imgRect.rect.width - EdgeMargin, _edgeRect.localPosition.y);
            return;
        }

        _edgeRect.anchoredPosition = new Vector2(_edgeRect.anchoredPosition.x, _image.fillAmount * _imgRect.rect.height - EdgeMargin);
    }
}
