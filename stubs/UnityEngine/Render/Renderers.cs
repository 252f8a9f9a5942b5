// Stand-in for the Unity engine (UnityEngine.Renderer and kin, MeshFilter, LOD, LODGroup, Cloth): plain holders, written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        Bounds? _localBounds;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // set by the camera pass (Camera stand-in) each frame
        public bool isVisible { get; internal set; }

        public Material sharedMaterial
        {
            get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // like Unity: reading material gives this renderer its own copy of the shared one
        public Material material
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = Instance(m_Materials[0]);
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                if (value != null && value.owner == null) value.owner = this;
            }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null) m_Materials = new Material[0];
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Instance(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (Material m in m_Materials) if (m != null && m.owner == null) m.owner = this;
            }
        }

        Material Instance(Material shared)
        {
            if (shared != null && shared.owner == this) return shared;
            Material copy = shared != null ? new Material(shared) : new Material();
            copy.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
            copy.owner = this;
            return copy;
        }

        // bounds in the object's own space: as set, else the MeshFilter's mesh, else a unit cube
        public Bounds localBounds
        {
            get
            {
                if (_localBounds.HasValue) return _localBounds.Value;
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
                return new Bounds(Vector3.zero, Vector3.one);
            }
            set { _localBounds = value; }
        }

        // world-space box around localBounds
        public Bounds bounds
        {
            get
            {
                Bounds lb = localBounds;
                Vector3 c = lb.center, e = lb.extents;
                Bounds wb = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    wb.Encapsulate(transform.TransformPoint(c + corner));
                }
                return wb;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// SkinnedMeshRenderer adds nothing to Renderer in this stub; Unity's has its own members, such
    /// as sharedMesh and bones.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;

        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                value = Math.Max(0, value);
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Positions.Count; i++) m_Positions[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        /// <summary>
        /// mesh gives the same object as sharedMesh in this stub, unlike Unity, where the first
        /// read of mesh gives this filter its own copy of a shared mesh.
        /// </summary>
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] LOD[] m_LODs = new LOD[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int lodCount => m_LODs.Length;

        public LOD[] GetLODs() => (LOD[])m_LODs.Clone();
        public void SetLODs(LOD[] lods) { m_LODs = lods == null ? new LOD[0] : (LOD[])lods.Clone(); }
        /// <summary>
        /// ForceLOD and RecalculateBounds do nothing in this stub; in Unity ForceLOD fixes which
        /// level the group shows, and RecalculateBounds refits the group's bounds to its renderers.
        /// </summary>
        public void ForceLOD(int index) { }
        public void RecalculateBounds() { }
    }

    public class Cloth : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Vector3 m_ExternalAcceleration;
        [SerializeField] Vector3 m_RandomAcceleration;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Vector3 externalAcceleration { get { return m_ExternalAcceleration; } set { m_ExternalAcceleration = value; } }
        public Vector3 randomAcceleration { get { return m_RandomAcceleration; } set { m_RandomAcceleration = value; } }
    }
}
