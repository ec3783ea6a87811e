// Stand-in for UnityEngine's Camera (a perspective projection over the Screen's pixels; nothing rendered): written from the callers in src/.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // Unity's defaults for a new camera.
        private const float nearClip = 0.3f;
        private const float farClip = 1000f;

        public float fieldOfView { get; set; } = 60f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // x and y in pixels from the bottom-left corner, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = ToCameraSpace(position);
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float ndcX = p.x / (p.z * tanHalf * aspect);
            float ndcY = p.y / (p.z * tanHalf);
            return new Vector3((ndcX + 1f) * 0.5f * Screen.width, (ndcY + 1f) * 0.5f * Screen.height, p.z);
        }

        // Camera space: x right, y up, z forward, from the camera's position and rotation (its scale does not count).
        private Vector3 ToCameraSpace(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        // Whether a box given by its corners is not wholly outside one of the six planes of the view frustum.
        internal bool Sees(Vector3[] corners)
        {
            float tanY = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanX = tanY * aspect;
            int[] outside = new int[6];
            foreach (Vector3 world in corners)
            {
                Vector3 p = ToCameraSpace(world);
                if (p.z < nearClip) outside[0]++;
                if (p.z > farClip) outside[1]++;
                if (p.x > p.z * tanX) outside[2]++;
                if (p.x < -p.z * tanX) outside[3]++;
                if (p.y > p.z * tanY) outside[4]++;
                if (p.y < -p.z * tanY) outside[5]++;
            }
            foreach (int count in outside)
            {
                if (count == corners.Length)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
