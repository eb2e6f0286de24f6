/*
 * Drives the global shader floats _GlobalCull and _GlobalWarpPercent, in the editor as well as in
 * play. The cull and warp fields remember the last value pushed, so UpdateCull writes a global
 * only when the wanted state differs. Play mode turns culling on and edit mode turns it off, and
 * warp is set to 0 in both. Edit mode keeps re-applying the inspector toggles each frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GlobalCulling : MonoBehaviour
{
    private int shaderID = Shader.PropertyToID("_GlobalCull");
    private int warpID = Shader.PropertyToID("_GlobalWarpPercent");

    [SerializeField] private bool showCull;
    [SerializeField] private bool showWarp;

    [SerializeField, HideInInspector] private bool cull;
    [SerializeField, HideInInspector] private bool warp;

    public bool ShowCull { get => showCull; set {
            bool changeValue = false;
            if(showCull != value)
            {
                changeValue = true;
            }
            showCull = value;
            if (changeValue)
            {
                UpdateCull();
            }
        }
    }

    private void Awake()
    {
        if (Application.isPlaying)
        {
            // Setting the cache to the opposite of the wanted state forces the following
            // UpdateCull to write both globals, even when the setter saw no change.
            ShowCull = true;

            cull = false;
            showWarp = false;
            warp = true;
            UpdateCull();
        }
        else
        {
            ShowCull = false;

            cull = true;
            showWarp = false;
            warp = true;
            UpdateCull();
        }
        
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            UpdateCull();
        }
    }

    private void UpdateCull()
    {
        if (!this.ShowCull)
        {
            if (cull)
            {
                cull = false;
                Shader.SetGlobalFloat(shaderID, 0);
            }
        }
        else
        {
            if (!cull)
            {
                cull = true;
                Shader.SetGlobalFloat(shaderID, 1);
            }
        }

        if (!showWarp)
        {
            if (warp)
            {
                warp = false;
                Shader.SetGlobalFloat(warpID, 0);
            }
        }
        else
        {
            if (!warp)
            {
                warp = true;
                Shader.SetGlobalFloat(warpID, 1);
            }
        }
    }
}
