// Helpers for building scene objects the way the Unity editor holds them: named GameObjects under
// parents, UI Texts and Buttons with a label child, blank placeholder art, and private fields set
// as the Inspector would.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Ui
{
    // Root objects of the scene being built (cleared by each scene builder) and of the objects
    // that the title scene hands on to every scene (kept across loads).
    public static readonly List<GameObject> SceneRoots = new List<GameObject>();
    public static readonly List<GameObject> KeptRoots = new List<GameObject>();

    // A root object, inactive until the builder activates it once its fields are wired.
    public static GameObject Root(string name, bool kept = false)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        (kept ? KeptRoots : SceneRoots).Add(go);
        return go;
    }

    // A child object. Parented before any component is added, so nothing wakes under an inactive root.
    public static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Node(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    public static Text Text(Transform parent, string name, string text = "", bool active = true)
    {
        Text t = Node(name, parent, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(Transform parent, string name, Sprite sprite = null, bool active = true)
    {
        Image img = Node(name, parent, active).AddComponent<Image>();
        img.sprite = sprite;
        return img;
    }

    // A button with an Image and a label Text child named <name>Label (null label: no child).
    public static Button Button(Transform parent, string name, string label, UnityAction onClick, bool active = true)
    {
        GameObject go = Node(name, parent, active);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (label != null)
            Text(go.transform, name + "Label", label);
        if (onClick != null)
            b.onClick.AddListener(onClick);
        return b;
    }

    // A panel: a plain UI object (the Image is its background).
    public static GameObject Panel(Transform parent, string name, bool active = true)
    {
        GameObject go = Node(name, parent, active);
        go.AddComponent<Image>();
        return go;
    }

    // Blank placeholders for art that isn't in the repository.
    public static Sprite Sprite(string name)
    {
        Sprite s = new Sprite();
        s.name = name;
        return s;
    }

    public static Material Material(string name)
    {
        Material m = new Material();
        m.name = name;
        return m;
    }

    public static AudioClip Clip(string name)
    {
        AudioClip c = new AudioClip();
        c.name = name;
        return c;
    }

    public static LayerMask Layer(string layerName)
    {
        return 1 << LayerMask.NameToLayer(layerName);
    }

    // A serialized field as the Inspector sets it (private and base-class fields included).
    public static void Set(object target, string field, object value)
    {
        EngineHost.SetField(target, field, value);
    }

    // Activates roots in order: Awake and OnEnable see the fields wired above.
    public static void Activate(params GameObject[] roots)
    {
        foreach (GameObject go in roots)
            go.SetActive(true);
    }

    // Live roots in print order: the active scene's objects first, then the kept ones.
    public static List<GameObject> LiveRoots()
    {
        SceneRoots.RemoveAll(go => go == null);
        KeptRoots.RemoveAll(go => go == null);
        List<GameObject> all = new List<GameObject>(SceneRoots);
        all.AddRange(KeptRoots);
        return all;
    }

    // Visits every active object below the live roots, depth first in hierarchy order.
    public static void Walk(Action<GameObject> visit)
    {
        foreach (GameObject root in LiveRoots())
            Walk(root.transform, visit);
    }

    static void Walk(Transform t, Action<GameObject> visit)
    {
        if (t == null || !t.gameObject.activeSelf)
            return;
        visit(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
            Walk(t.GetChild(i), visit);
    }
}
