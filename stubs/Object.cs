// A plain stand-in for Unity: objects, components and the transform hierarchy, only as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        internal virtual bool alive => !destroyed;

        // a destroyed or missing object tests false and equals null
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.alive;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject can be copied in this stub: a component passed in makes Clone fail on
        /// null, whereas Unity copies the component's object and returns the copied component.
        /// Afterwards, only fields that hold an Object directly point to the copies, not lists or
        /// arrays of them.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Clone(original as GameObject, null, map);
            foreach (var c in map.Values.OfType<Component>())
            {
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
                        {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            copy.name += "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        static GameObject Clone(GameObject o, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy's bornFrame is the current frame, so its scripts get no Start or Update
            // until the next frame, and no Awake at all; Unity sends Awake during Instantiate.
            var g = new GameObject(o.name) { tag = o.tag, layer = o.layer, activeSelf = o.activeSelf };
            var t = g.transform;
            t.parent = parent;
            t.localPosition = o.transform.localPosition;
            t.localRotation = o.transform.localRotation;
            t.localScale = o.transform.localScale;
            map[o] = g;
            map[o.transform] = t;
            foreach (var c in o.components.Where(c => c != o.transform))
            {
                var copy = c.Copy();
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in o.transform.children)
            {
                Clone(child.gameObject, t, map);
            }
            return g;
        }

        // objects and components go at the end of the frame
        public static void Destroy(Object o) => Host.doomed.Add(o);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal int bornFrame = Host.frameCount;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        /// <summary>
        /// Sends no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

        // a name, or a path from a root object such as "Canvas/ClipCounter"
        public static GameObject Find(string path)
        {
            var parts = path.Split('/', 2);
            foreach (var g in Host.objects.Where(g => g.activeInHierarchy && g.name == parts[0]))
            {
                if (parts.Length == 1)
                {
                    return g;
                }
                if (g.transform.parent == null && g.transform.Find(parts[1]) is Transform t && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool alive => !destroyed && gameObject.alive;

        internal virtual Component Copy() => (Component)MemberwiseClone();

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        // the components of this object and its children, active objects only
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (gameObject.activeInHierarchy)
            {
                Collect(transform, found);
            }
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            if (t.gameObject.activeSelf)
            {
                found.AddRange(t.gameObject.components.OfType<T>());
                foreach (var child in t.children)
                {
                    Collect(child, found);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;
        List<(IEnumerator routine, int frame)> coroutines = new List<(IEnumerator, int)>();

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.coroutines = new List<(IEnumerator, int)>();
            return copy;
        }

        // runs to the first yield at once; each `yield return null` waits a frame
        public void StartCoroutine(IEnumerator routine)
        {
            // The yielded value is never read, so WaitForSeconds or any other yield also waits
            // just one frame, unlike Unity.
            if (routine.MoveNext())
            {
                coroutines.Add((routine, Host.frameCount));
            }
        }

        public void StopAllCoroutines() => coroutines.Clear();

        internal void StepCoroutines() => coroutines.RemoveAll(c => c.frame < Host.frameCount && !c.routine.MoveNext());

        // calls a message such as Update or an animation event, if the script has it
        internal void Send(string message, params object[] args)
        {
            var key = (GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            // DoNotWrapExceptions lets an exception from a script end the whole frame; Unity logs
            // it and carries on with the other scripts.
            method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }
    }

    // local position, rotation and scale under a parent (setting parent keeps the local values)
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            // Unity's parent setter keeps the world position, but this one keeps the local values,
            // so the object's world position changes.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform root => parent == null ? this : parent.root;
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                }
                else
                {
                    var s = parent.lossyScale;
                    var p = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                    localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
                }
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        internal IEnumerable<Transform> Tree() => children.SelectMany(c => c.Tree()).Prepend(this);

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }

        public void LookAt(Vector3 target)
        {
            var d = target - position;
            if (d.magnitude > 0)
            {
                rotation = Quaternion.Euler(MathF.Asin(-d.y / d.magnitude) * Mathf.Deg, MathF.Atan2(d.x, d.z) * Mathf.Deg, 0);
            }
        }

        public void LookAt(Transform target) => LookAt(target.position);
    }
}
