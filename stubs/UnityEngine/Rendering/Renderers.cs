// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer and MeshFilter (rendering is
// NOT rebuilt: nothing is drawn). Each renderer gets its own blank Material the first time `material`
// is read, as the engine makes a per-renderer copy; each filter its own blank Mesh.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material materialValue;

        public Material material
        {
            get
            {
                if (materialValue == null)
                    materialValue = new Material { name = "" };
                return materialValue;
            }
            set { materialValue = value; }
        }

        /// <summary>The same blank Material: there is no asset to copy from.</summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;

        public Mesh mesh
        {
            get
            {
                if (meshValue == null)
                    meshValue = new Mesh { name = "" };
                return meshValue;
            }
            set { meshValue = value; }
        }

        /// <summary>The same blank Mesh: there is no asset to copy from.</summary>
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }
}
