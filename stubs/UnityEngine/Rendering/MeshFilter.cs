// Stand-in for UnityEngine's MeshFilter (holds the mesh; reading `mesh` makes the filter's own copy once, as Unity does): written from the callers in src/.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh heldMesh;
        private bool ownsMesh;

        public Mesh sharedMesh
        {
            get => heldMesh;
            set
            {
                heldMesh = value;
                ownsMesh = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (heldMesh != null && !ownsMesh)
                {
                    Mesh copy = heldMesh.Copy();
                    copy.name = heldMesh.name + " Instance";
                    heldMesh = copy;
                    ownsMesh = true;
                }
                return heldMesh;
            }
            set
            {
                heldMesh = value;
                ownsMesh = true;
            }
        }
    }
}
