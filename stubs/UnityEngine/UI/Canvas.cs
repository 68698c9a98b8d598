// Stand-in for Unity's UnityEngine.Canvas, CanvasRenderer and RectTransformUtility: components
// that keep their values; nothing is drawn.

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    // Keeps the alpha and colour that the UI draws with.
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }
    }

    public sealed class RectTransformUtility
    {
        // Casts the screen point onto the rectangle's plane and returns it in the rectangle's local
        // space. Without a camera (overlay canvas) the screen point is taken as a world point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                origin = ray.origin;
                direction = ray.direction;
            }
            else
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / denom;
            if (distance < 0f)
            {
                return false;
            }
            Vector3 world = origin + direction * distance;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
