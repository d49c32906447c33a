// Stand-in for UnityEngine.GameObject: a named, layered, tagged object holding components, active or not.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        [System.NonSerialized] internal List<Component> m_components = new List<Component>();
        [System.NonSerialized] internal bool m_activeSelf = true;
        [System.NonSerialized] internal bool m_isPrefab;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            EngineLoop.Register(this);
        }

        /// <summary>
        /// Compares the whole name only; Unity's Find also accepts a hierarchy path with slashes.
        /// </summary>
        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return m_activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>True for objects of the loaded scene; prefabs and what hangs under them are templates.</summary>
        internal bool isInScene
        {
            get { return !m_destroyed && !transform.root.gameObject.m_isPrefab; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            if (value)
            {
                EngineLoop.Awaken(this);
            }
            else
            {
                EngineLoop.StopCoroutines(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Attach(c);
            EngineLoop.Awaken(this);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in m_components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>Finds an active object of the scene by name.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.Objects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
