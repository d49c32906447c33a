// Stand-in for Unity's cameras, renderers, meshes, text meshes and particle systems. Nothing is drawn: each keeps
// what is set on it, so the host can print what the screen would show.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// These are settable fields fixed at 1280 by 720 in this stub; in Unity they are read-only
        /// and follow the screen or target texture.
        /// </summary>
        public int pixelWidth = 1280;
        public int pixelHeight = 720;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.Objects())
                {
                    Camera cam = go.GetComponent<Camera>();
                    // The camera's own enabled flag is not checked here, while Unity's Camera.main
                    // takes the first enabled camera tagged MainCamera.
                    if (cam != null && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        private float halfWidth
        {
            get { return orthographicSize * pixelWidth / pixelHeight; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            // This always maps as an unrotated orthographic camera; Unity maps by the camera's
            // projection and rotation.
            return new Vector3(p.x + (screen.x / pixelWidth - 0.5f) * 2f * halfWidth,
                p.y + (screen.y / pixelHeight - 0.5f) * 2f * orthographicSize, p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3(((world.x - p.x) / (2f * halfWidth) + 0.5f) * pixelWidth,
                ((world.y - p.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, world.z - p.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value)
        {
            m_colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return m_colors.TryGetValue(name, out Color c) ? c : Color.clear;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        [System.NonSerialized] private MaterialPropertyBlock m_block = new MaterialPropertyBlock();

        public void GetPropertyBlock(MaterialPropertyBlock block)
        {
            block.m_colors = new Dictionary<string, Color>(m_block.m_colors);
        }

        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            m_block.m_colors = new Dictionary<string, Color>(block.m_colors);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float startWidth = 1f;
        public float endWidth = 1f;
        [System.NonSerialized] private Vector3[] m_positions = new Vector3[0];

        public int positionCount
        {
            get { return m_positions.Length; }
            set { System.Array.Resize(ref m_positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool m_playing;

        // A system starts stopped, as with Play On Awake off.
        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            m_playing = true;
        }

        public void Pause()
        {
            m_playing = false;
        }

        /// <summary>
        /// Emits nothing in this stub; Unity spawns count particles at once.
        /// </summary>
        public void Emit(int count)
        {
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
