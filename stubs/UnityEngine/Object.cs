// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null" rule,
// Destroy and Instantiate, and the attributes the scripts put on their fields.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

#pragma warning disable CS0660, CS0661
    public class Object
    {
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] private string m_name;

        public HideFlags hideFlags;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                EngineLoop.QueueDestroy(obj);
            }
        }

        /// <summary>The active components of this type in the scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.Objects())
            {
                // Only the first match on each object is taken here; Unity returns every component
                // of the type.
                T c = go.GetComponent<T>();
                if (c != null && go.activeInHierarchy)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            CopyFields(map);
            EngineLoop.Awaken(copy);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject ?? (copy as Component).gameObject;
            // The rotation argument is ignored here; Unity applies it to the copy.
            go.transform.position = position;
            return copy;
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            go.m_activeSelf = source.m_activeSelf;
            Transform t = go.transform;
            t.m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(t);
            }
            t.m_localPosition = source.transform.m_localPosition;
            t.m_localScale = source.transform.m_localScale;
            t.localEulerAngles = source.transform.localEulerAngles;
            map[source] = go;
            map[source.transform] = t;
            foreach (Component c in source.m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                Clone(child.gameObject, t, map);
            }
            return go;
        }

        /// <summary>
        /// Copies what Unity serializes: public and [SerializeField] fields of scripts, and the settings of the
        /// engine's own components. References into the copied hierarchy point at the copies.
        /// </summary>
        private static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                {
                    continue;
                }
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    bool engineType = type.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly)
                        {
                            continue;
                        }
                        if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        {
                            f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                        }
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            // Only arrays are remapped element by element here; a List field keeps pointing at the
            // originals, where Unity would point it at the copies.
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }
#pragma warning restore CS0660, CS0661
}
