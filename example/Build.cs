// Helpers the scene builders use to make objects, widgets and blank placeholder art in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Creates objects, components and named empty assets for the scene builders, each call returning
/// what it made so builders can chain and wire them. Obj, Add and Box make and configure objects,
/// while Sprite, Material and Asset give named blank assets. Widgets reads a component's public
/// reference fields and fills the empty ones with new child objects or assets, using a map from
/// Under to nest them. The layer constants and Mask keep each object's layer in step with the masks
/// that search for it.
/// </summary>
static class Build
{
    /// <summary>
    /// Layer numbers shared by objects and the masks built from them; Program.Screen also skips the
    /// ground and ignore-raycast layers by these values.
    /// </summary>
    public const int LayerIgnoreRaycast = 2, LayerGround = 8, LayerItem = 9, LayerCharacter = 10, LayerEnemy = 11, LayerActionPoint = 12, LayerPlayer = 13;

    public static LayerMask Mask(params int[] layers)
    {
        int m = 0;
        // Sets one bit per layer and returns it through LayerMask's conversion from int; for
        // example Mask(9, 10, 11) gives 512 + 1024 + 2048 = 3584, and a repeated layer changes
        // nothing.
        foreach (int l in layers) m |= 1 << l;
        return m;
    }

    public static GameObject Obj(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        // Passing false keeps the new object's local values, so it sits at its parent's origin
        // instead of keeping a world position.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Obj(string name, Vector3 position, int layer = 0)
    {
        var go = Obj(name, null, layer);
        go.transform.position = position;
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
        => Add<BoxCollider>(go, b => { b.size = size; b.center = center; b.isTrigger = trigger; });

    public static GameObject Prefab(GameObject go) => Host.Prefab(go);

    /// <summary>
    /// Builds an empty asset named after its use, so the name is what tells assets apart.
    /// </summary>
    static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };
    public static Sprite Sprite(string name) => Asset<Sprite>(name);
    public static Material Material(string name) => Asset<Material>(name);

    public static MeshRenderer Renderer(GameObject go) => Add<MeshRenderer>(go, r => r.materials = new[] { Material(go.name) });

    /// <summary>
    /// Fills each empty reference field of a component as the inspector would hold it: a child
    /// object for an object or widget, blank art and sound for an asset. parents names, for a
    /// field, the field whose object it sits under.
    /// </summary>
    public static void Widgets(Component c, Dictionary<string, string> parents = null)
    {
        // Only fields declared on the component's own type are filled; inherited fields are left
        // alone.
        var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
        var made = new Dictionary<string, Transform>();
        // Pass 0 makes GameObject and RectTransform fields and pass 1 everything else, so texts
        // and images can nest under objects already made; an object nests under another object
        // only if that one was made earlier in pass 0.
        foreach (var pass in new[] { 0, 1 })
        {
            foreach (var f in fields)
            {
                // A field already holding a live object is kept, so a builder can set some fields
                // by hand first; Unity's bool test also treats a destroyed object as empty.
                if (f.GetValue(c) is UnityEngine.Object o && o) continue;
                Type t = f.FieldType;
                bool isObject = t == typeof(GameObject) || t == typeof(RectTransform);
                if ((pass == 0) != isObject) continue;
                Transform parent = c.transform;
                // The named parent is used only if Widgets made it in this call; an unknown or
                // hand-set parent leaves the child under the component itself.
                if (parents != null && parents.TryGetValue(f.Name, out var p) && made.TryGetValue(p, out var pt)) parent = pt;
                object value = null;
                if (t == typeof(GameObject)) value = Obj(f.Name, parent);
                else if (t == typeof(RectTransform)) value = Add<RectTransform>(Obj(f.Name, parent));
                else if (t == typeof(Text)) value = Add<Text>(Obj(f.Name, parent));
                else if (t == typeof(Image)) value = Add<Image>(Obj(f.Name, parent));
                else if (t == typeof(Toggle)) value = Add<Toggle>(Obj(f.Name, parent));
                else if (t == typeof(Slider)) value = Add<Slider>(Obj(f.Name, parent));
                else if (t == typeof(Sprite)) value = Sprite(f.Name);
                else if (t == typeof(AudioClip)) value = Asset<AudioClip>(f.Name);
                else if (t == typeof(Texture)) value = Asset<Texture>(f.Name);
                else if (t == typeof(Material)) value = Material(f.Name);
                else if (t == typeof(AudioMixer)) value = Asset<AudioMixer>(f.Name);
                // Field types not listed, including value types and strings, stay untouched.
                if (value == null) continue;
                f.SetValue(c, value);
                // Remembers each made object by field name so later fields can be placed under it.
                if (value is GameObject g) made[f.Name] = g.transform;
                if (value is Component k) made[f.Name] = k.transform;
            }
        }
    }

    /// <summary>Groups field names under one parent field, for Widgets.</summary>
    public static Dictionary<string, string> Under(Dictionary<string, string> map, string parent, params string[] fields)
    {
        foreach (var f in fields) map[f] = parent;
        return map;
    }
}
