// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: a part of a GameObject, with Unity's
// component look-ups, the enabled flag and coroutines. The frame loop (EngineLoop) calls their messages.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [System.NonSerialized] internal GameObject m_gameObject;
        [System.NonSerialized] internal bool m_awoken;
        [System.NonSerialized] internal bool m_started;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return m_gameObject.GetComponent<T>();
        }

        /// <summary>Depth first, this object included, among active objects.</summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found) where T : class
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in t.gameObject.m_components)
            {
                if (c is T item)
                {
                    found.Add(item);
                }
            }
            foreach (Transform child in t.m_children)
            {
                Collect(child, found);
            }
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public sealed class Coroutine
    {
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal MonoBehaviour m_owner;
        internal float m_resumeTime;
        internal bool m_done;
    }

    public class WaitForSeconds
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield at once, the rest after each frame's Updates.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            EngineLoop.StartCoroutine(co);
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null)
            {
                co.m_done = true;
            }
        }
    }
}
