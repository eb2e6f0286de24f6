/*
 * An abstract component whose subclasses implement GenerateFile and expose their canvas renderers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public abstract class ProceduralFile : MonoBehaviour
{
    public CanvasRenderer[] CanvasRenderers;
    public abstract void GenerateFile();
}
