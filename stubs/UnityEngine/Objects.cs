// Stand-in for the Unity engine (not the engine): objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private string objectName;
    public virtual string name { get => objectName; set => objectName = value; }

    /// <summary>
    /// An object tests false only when null. In Unity a destroyed object also tests false, while
    /// here an object dropped from the scene by Engine.Load still tests true.
    /// </summary>
    public static implicit operator bool(Object o) => o != null;

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        T copy = Instantiate(original, null);
        Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
        t.position = position;
        t.rotation = rotation;
        return copy;
    }

    // The copy keeps the original's local pose under the parent; fields naming objects of the
    // original hierarchy are pointed at their copies.
    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
        var map = new Dictionary<Object, Object>();
        Copy(source, parent, map).name = source.name + "(Clone)";
        foreach (Component c in map.Values.OfType<Component>()) Relink(c, map);
        return (T)map[original];
    }

    public static T FindObjectOfType<T>() where T : Object =>
        Engine.Active().SelectMany(o => o.components).OfType<T>().FirstOrDefault();

    public static void DontDestroyOnLoad(GameObject target) => target.persistent = true;

    private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
        copy.transform.SetParent(parent);
        copy.transform.localPosition = source.transform.localPosition;
        copy.transform.localRotation = source.transform.localRotation;
        map[source] = copy;
        map[source.transform] = copy.transform;
        foreach (Component c in source.components.Skip(1))
        {
            // The copy takes every field, serialized or not, as a shallow copy, so lists of
            // non-Object values and other class values are shared with the original. Unity copies
            // only serialized fields, each as a value of its own.
            var k = (Component)c.MemberwiseClone();
            k.gameObject = copy;
            copy.components.Add(k);
            map[c] = k;
        }
        foreach (Transform child in source.transform.children) Copy(child.gameObject, copy.transform, map);
        return copy;
    }

    private static void Relink(Component c, Dictionary<Object, Object> map)
    {
        Object Map(Object o) => o != null && map.TryGetValue(o, out Object m) ? m : o;
        for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = f.GetValue(c);
                if (value is Object o) f.SetValue(c, Map(o));
                else if (value is Object[] array)
                {
                    var copy = (Object[])array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy[i] = Map(copy[i]);
                    f.SetValue(c, copy);
                }
                else if (value is IList list && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                {
                    var copy = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (Object e in list) copy.Add(Map(e));
                    f.SetValue(c, copy);
                }
            }
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool persistent;
    public string tag = "Untagged";
    public bool activeSelf { get; internal set; } = true;

    // A new object joins the loaded scene; Engine.Prefab takes it out again.
    public GameObject(string name)
    {
        this.name = name;
        components.Add(new Transform { gameObject = this });
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public bool CompareTag(string tag) => this.tag == tag;
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>()
    {
        if (!activeInHierarchy) return default;
        T mine = GetComponent<T>();
        return mine != null ? mine : transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // Awake and OnEnable are never sent, here or by SetActive. Unity calls Awake as soon as a
        // script is added to an active object, while here Start in the next Engine.Frame is the
        // first message.
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    /// <summary>
    /// The name must match whole. Unity also reads a name containing '/' as a path.
    /// </summary>
    public static GameObject Find(string name) => Engine.Active().FirstOrDefault(o => o.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(o => o.CompareTag(tag));
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Active().Where(o => o.CompareTag(tag)).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Transform : Component
{
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    // Setting the parent keeps the world pose.
    public Transform parent
    {
        get => parentTransform;
        set
        {
            Vector3 p = position;
            Quaternion r = rotation;
            SetParent(value);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Transform GetChild(int index) => children[index];
    public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

    internal void SetParent(Transform value)
    {
        parentTransform?.children.Remove(this);
        parentTransform = value;
        value?.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.timers.Add(new Engine.Timer { target = this, method = methodName, at = Time.time + time, rate = repeatRate });

    public void CancelInvoke(string methodName) => Engine.timers.RemoveAll(t => t.target == this && t.method == methodName);
    public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Send(this, methodName));
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Timer { target = this, routine = routine });
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}
