/*
 * Shows a fallback blob shadow only while its light is on but casts no real shadows. In projector
 * mode it instead keeps the Projector enabled exactly when the light is off.
 */
using UnityEngine;

public class LightBlobShadowController : MonoBehaviour
{
    public Light light;
    public Renderer shadow;
    public bool isProjector;
    public Projector projector;
    private bool shadowEnabled;

    public bool ShadowEnabled
    {
        get
        {
            return shadowEnabled;
        }
        set
        {
            // The renderer is touched only when the value actually changes.
            if (value != shadowEnabled)
            {
                shadowEnabled = value;
                shadow.enabled = value;
            }
        }
    }

    private void Update()
    {
        if (!isProjector)
        {
            // Goes through the property, so the shadow renderer itself is toggled
            // here.
            ShadowEnabled = light.enabled && light.shadows == LightShadows.None;
            return;
        }

        if (isProjector && projector.enabled == light.enabled)
            projector.enabled = !light.enabled;
    }
}
