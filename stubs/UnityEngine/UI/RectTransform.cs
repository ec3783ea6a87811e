// Stand-in for UnityEngine's RectTransform (anchored layout state over Transform, nothing laid out): written from the callers in src/.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        /// <summary>
        /// Anchors and pivot keep these centered defaults, since no member here changes them; Unity
        /// has a setter for each.
        /// </summary>
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                Vector2 reference = AnchorReference();
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector3 local = localPosition;
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, local.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentSize();
                float width = _sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x);
                float height = _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y);
                return new Rect(-_pivot.x * width, -_pivot.y * height, width, height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentSize();
            if (axis == Axis.Horizontal)
            {
                _sizeDelta = new Vector2(size - parentSize.x * (_anchorMax.x - _anchorMin.x), _sizeDelta.y);
            }
            else
            {
                _sizeDelta = new Vector2(_sizeDelta.x, size - parentSize.y * (_anchorMax.y - _anchorMin.y));
            }
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return new Vector2(0f, 0f);
            }
            Rect r = parentRect.rect;
            return new Vector2(r.width, r.height);
        }

        // The point in the parent's space that anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return new Vector2(0f, 0f);
            }
            Rect r = parentRect.rect;
            float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
            float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
            return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
        }
    }
}
