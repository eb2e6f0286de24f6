/*
 * Reveals a TextMeshPro text one character at a time, one more every 0.02 s of real time, by
 * raising maxVisibleCharacters. WriteText restarts the reveal and RevealText jumps to the end.
 * Both mark TextRevealed and invoke OnAnimationEnd.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class TypewriterEffect : MonoBehaviour
{
    public TextMeshProUGUI textMesh;
    Coroutine textRevealCoroutine;
    public UnityAction OnAnimationEnd;

    int totalVisibleCharacters;
    bool textRevealed = false;

    public bool TextRevealed
    {
        get { return textRevealed; }
    }

    /// <summary>
    /// ForceMeshUpdate makes characterCount match the current text. For a 3-character text the
    /// visible count runs 0, 1, 2, 3, and the reveal ends after three waits, about 0.06 s.
    /// </summary>
    System.Collections.IEnumerator RevealTextCoroutine()
    {
        textMesh.ForceMeshUpdate();
        totalVisibleCharacters = textMesh.textInfo.characterCount;
        int _originalVisibleCharacters = totalVisibleCharacters;
        int _counter = 0;

        while (true)
        {
            int _visibleCount = _counter;
            textMesh.maxVisibleCharacters = _visibleCount;

            if (_visibleCount >= _originalVisibleCharacters)
            {
                textRevealed = true;
                OnAnimationEnd?.Invoke();
                yield break;
            }

            _counter++;
            yield return new WaitForSecondsRealtime(0.02f);
        }
    }

    public void WriteText(UnityAction _OnAnimationEnd = null)
    {
        textRevealed = false;

        if (textRevealCoroutine != null)
        {
            StopCoroutine(textRevealCoroutine);
        }

        // The callback is assigned before the coroutine starts, because with empty text its first
        // step, at zero visible characters, ends the reveal and invokes the callback at once.
        OnAnimationEnd = _OnAnimationEnd;
        textRevealCoroutine = StartCoroutine(RevealTextCoroutine());
    }

    /// <summary>
    /// Uses the count stored by the last reveal, which stays 0 if WriteText never ran. The callback
    /// runs on every call, even after the reveal had already finished.
    /// </summary>
    public void RevealText()
    {
        if (textRevealCoroutine != null)
        {
            StopCoroutine(textRevealCoroutine);
        }

        textMesh.maxVisibleCharacters = totalVisibleCharacters;
        textRevealed = true;
        OnAnimationEnd?.Invoke();
    }
}
