// Stand-in for UnityEngine's Renderer (enabled and material slots; `material(s)` makes the renderer's own copies on first read, as Unity does; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool isEnabled = true;
        private Material[] slots = new Material[0];

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set
            {
                if (slots.Length == 0)
                {
                    slots = new Material[1];
                }
                else
                {
                    slots = (Material[])slots.Clone();
                }
                slots[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set => slots = value == null ? new Material[0] : (Material[])value.Clone();
        }

        public Material material
        {
            get
            {
                if (slots.Length == 0)
                {
                    return null;
                }
                OwnSlot(0);
                return slots[0];
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    OwnSlot(i);
                }
                return (Material[])slots.Clone();
            }
            set => sharedMaterials = value;
        }

        // Seen by some enabled camera: the renderer's box is inside the camera's view frustum.
        public bool isVisible
        {
            // Worked out on every read against each enabled camera's frustum; in Unity the value
            // comes from the culling of the last rendered frame and also counts scene view
            // cameras.
            get
            {
                if (!isEnabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                WorldBox(out Vector3[] corners);
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.Sees(corners))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private void OwnSlot(int i)
        {
            Material current = slots[i];
            if (current == null || current.ownerRenderer == this)
            {
                return;
            }
            Material copy = new Material(current);
            copy.name = current.name + " (Instance)";
            slots = (Material[])slots.Clone();
            slots[i] = copy;
            copy.ownerRenderer = this;
        }

        // The corners of the mesh's box in the world, or the object's position where there is no mesh.
        private void WorldBox(out Vector3[] corners)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            if (mesh == null || mesh.vertexCount == 0)
            {
                corners = new Vector3[] { transform.position };
                return;
            }
            mesh.LocalBox(out Vector3 min, out Vector3 max);
            corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 local = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                corners[i] = transform.TransformPoint(local);
            }
        }
    }
}
