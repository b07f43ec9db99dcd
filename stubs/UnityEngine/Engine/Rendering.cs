// Stand-in for Unity's rendering components (Camera, Renderer, MeshRenderer, MeshFilter, Light, LineRenderer, TextMesh, render settings):
// keep values and draw nothing; Camera's screen/world conversions and Renderer.bounds are real maths.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        // The first enabled camera tagged MainCamera in the scene.
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.gameObject.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> cameras = new List<Camera>();
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                    {
                        cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        /// <summary>
        /// Renders nothing in this stub, whereas Unity's Render draws the camera's view into its
        /// target.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// Writes nothing into the cubemap's faces yet still reports success, whereas Unity renders
        /// the six faces from the camera's position.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return true;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = 2f * position.x / pixelWidth - 1f;
            float y = 2f * position.y / pixelHeight - 1f;
            Quaternion rotation = transform.rotation;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 direction = new Vector3(x * tan * aspect, y * tan, 1f);
            return new Ray(transform.position + rotation * (direction * nearClipPlane), rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            float x = (local.x / halfWidth + 1f) * 0.5f * pixelWidth;
            float y = (local.y / halfHeight + 1f) * 0.5f * pixelHeight;
            return new Vector3(x, y, local.z);
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        /// <summary>
        /// In this stub this is true whenever the renderer is enabled and its object is active,
        /// whereas Unity's isVisible is true only while some camera actually sees the renderer.
        /// </summary>
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_Instanced = false;
            }
        }

        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get
            {
                Instance();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Bounds bounds
        {
            get
            {
                Mesh mesh = RenderedMesh();
                // A renderer without a MeshFilter, a LineRenderer included, gets a zero-size box
                // at its position in this stub, whereas Unity's line renderer bounds enclose its
                // points.
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : WorldBounds(mesh.bounds, transform);
            }
        }

        Mesh RenderedMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        void Instance()
        {
            if (m_Instanced)
            {
                return;
            }
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                {
                    Material copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                }
            }
            m_Instanced = true;
        }

        // The world axis-aligned box around a local box carried by a transform.
        internal static Bounds WorldBounds(Bounds local, Transform t)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = local.center;
            Vector3 e = local.extents;
            Bounds world = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                world.Encapsulate(m.MultiplyPoint3x4(c + corner));
            }
            return world;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Instanced;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                m_Instanced = false;
            }
        }

        // As in Unity, reading mesh gives this filter its own copy of the shared mesh (a new empty mesh when it has none).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                }
                else if (!m_Instanced)
                {
                    Mesh copy = new Mesh();
                    copy.name = m_Mesh.name + " Instance";
                    copy.vertices = m_Mesh.vertices;
                    copy.triangles = m_Mesh.triangles;
                    copy.bounds = m_Mesh.bounds;
                    m_Mesh = copy;
                }
                m_Instanced = true;
                return m_Mesh;
            }
            set { sharedMesh = value; }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        float m_StartWidth = 1f;
        float m_EndWidth = 1f;
        Color m_StartColor = Color.white;
        Color m_EndColor = Color.white;

        public void SetVertexCount(int count)
        {
            while (m_Positions.Count < count)
            {
                m_Positions.Add(Vector3.zero);
            }
            if (m_Positions.Count > count)
            {
                m_Positions.RemoveRange(count, m_Positions.Count - count);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            m_StartWidth = start;
            m_EndWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public sealed class Light : Behaviour
    {
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
        public static float ambientIntensity { get; set; } = 1f;
    }

    public sealed class QualitySettings : Object
    {
        // The project's default level; the native app lowers it to 0 on weak devices (SwitchIOSplatform).
        static int s_Level = 2;

        public static float shadowDistance { get; set; } = 150f;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index)
        {
            s_Level = index;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
