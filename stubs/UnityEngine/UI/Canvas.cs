// Stand-in for Unity's UI canvas types (Canvas, CanvasGroup, CanvasRenderer, CanvasScaler, GraphicRaycaster): plain data plus the visibility and raycast rules.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public bool cull;
        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Color = new Color(m_Color.r, m_Color.g, m_Color.b, alpha);
        public float GetAlpha() => m_Color.a;
    }

    // What the canvases and groups above a UI object say about it: how visible, interactable and hittable it is.
    internal static class UIState
    {
        public static float Alpha(Component c)
        {
            float a = 1f;
            bool groups = true;
            for (var t = c.transform; t != null; t = t.parent)
            {
                foreach (var cv in t.GetComponents<Canvas>()) if (!cv.enabled) return 0f;
                if (!groups) continue;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.alpha;
                    if (g.ignoreParentGroups) groups = false;
                }
            }
            return a;
        }

        public static bool Visible(Component c, float ownAlpha) => ownAlpha * Alpha(c) > 0.001f;

        public static bool GroupsAllow(Component c, bool raycasts)
        {
            for (var t = c.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(raycasts ? g.blocksRaycasts : g.interactable)) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        // A pointer can reach the object: active, not under a group that lets rays through, under enabled canvases, and the nearest canvas's raycaster (if any) enabled.
        public static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !GroupsAllow(go.transform, true)) return false;
            bool nearest = true;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var cv = t.GetComponent<Canvas>();
                if (cv == null) continue;
                if (!cv.enabled) return false;
                if (nearest)
                {
                    var r = t.GetComponent<UI.GraphicRaycaster>();
                    if (r != null && !r.enabled) return false;
                    nearest = false;
                }
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : EventSystems.UIBehaviour
    {
    }

    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
    }
}
