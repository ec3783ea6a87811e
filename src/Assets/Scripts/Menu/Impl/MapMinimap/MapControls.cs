using UnityEngine;

namespace MapMinimap
{
    // Pans the map with the stick, or by dragging with the pointer while grabbed, and zooms it; in real time, as the
    // game is paused while the map is open.
    public sealed class MapControls : MonoBehaviour
    {
        public static MapControls self { get; private set; }

        [SerializeField] private RectTransform map;
        [SerializeField] private float moveSpeed = 800f;
        [SerializeField] private float zoomSpeed = 1f;
        [SerializeField] private float minScale = 0.5f;
        [SerializeField] private float maxScale = 4f;

        public bool grab { get; set; }
        public float zoom { get; set; }

        private Vector2 movement;
        private Vector2 pointer;

        public Vector2 mouse
        {
            get => pointer;
            set
            {
                if (grab)
                {
                    map.anchoredPosition += value - pointer;
                }
                pointer = value;
            }
        }

        private void Awake()
        {
            self = this;
        }

        public void Move(Vector2 movement)
        {
            this.movement = movement;
        }

        private void Update()
        {
            map.anchoredPosition -= movement * (moveSpeed * Time.unscaledDeltaTime);

            var scale = Mathf.Clamp(map.localScale.x * (1f + zoom * zoomSpeed * Time.unscaledDeltaTime), minScale, maxScale);
            map.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
