// The app's hierarchy helpers: find by path under a root, find components up the parents, set layer/tag on a subtree.
using System.Collections.Generic;
using UnityEngine;

public static class CoreUtility
{
    // The path under root, or else the same path under any descendant (callers name a deep child by its name alone).
    public static GameObject findGameObject(this GameObject root, string path)
    {
        return findGameObjectX(root, path);
    }

    /// <summary>
    /// Tries the direct path under root first, then searches children in order, depth first. A
    /// match deep inside the first child therefore wins over a shallower match under the second
    /// child. A null root falls back to GameObject.Find over the whole scene.
    /// </summary>
    public static GameObject findGameObjectX(this GameObject root, string path)
    {
        if (null == root)
        {
            return GameObject.Find(path);
        }
        Transform found = root.transform.Find(path);
        if (null != found)
        {
            return found.gameObject;
        }
        foreach (Transform child in root.transform)
        {
            GameObject deep = findGameObjectX(child.gameObject, path);
            if (null != deep)
            {
                return deep;
            }
        }
        return null;
    }

    public static T findGameObjectComponent<T>(this GameObject root, string path) where T : Component
    {
        // Calls findGameObject, which forwards to findGameObjectX, so this and
        // findGameObjectComponentX give the same result.
        GameObject found = findGameObject(root, path);
        return null == found ? null : found.GetComponent<T>();
    }

    public static T findGameObjectComponentX<T>(this GameObject root, string path) where T : Component
    {
        GameObject found = findGameObjectX(root, path);
        return null == found ? null : found.GetComponent<T>();
    }

    public static Transform findTransform(this Transform root, string path)
    {
        // Direct path only, without the descendant fallback that findGameObject has.
        return root.Find(path);
    }

    public static T FindInParents<T>(this GameObject go) where T : Component
    {
        // The search starts at go itself, so a component on go wins over one on a parent; a null
        // go yields null.
        Transform t = null == go ? null : go.transform;
        while (null != t)
        {
            T comp = t.GetComponent<T>();
            if (null != comp)
            {
                return comp;
            }
            t = t.parent;
        }
        return null;
    }

    public static List<GameObject> GetAllChildren(GameObject root)
    {
        // Building a separate list lets callers destroy or reparent children while they iterate
        // over it.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in root.transform)
        {
            children.Add(child.gameObject);
        }
        return children;
    }

    public static void DestroyAllChildrenImmediate(GameObject root)
    {
        // Iterates the snapshot list, because DestroyImmediate removes children from
        // root.transform and would disturb a direct loop over it.
        foreach (GameObject child in GetAllChildren(root))
        {
            Object.DestroyImmediate(child);
        }
    }

    public static void setGameObject_layer(this Transform root, int layer, string exceptName = null)
    {
        // A node whose name equals exceptName keeps its layer, and its whole subtree is skipped as
        // well.
        if (null != exceptName && root.name == exceptName)
        {
            return;
        }
        root.gameObject.layer = layer;
        foreach (Transform child in root)
        {
            setGameObject_layer(child, layer, exceptName);
        }
    }

    public static void setGameObject_tag(this Transform root, string tag)
    {
        // Every node in the subtree gets the tag. The tag must already be defined in the project's
        // tag list, or Unity throws.
        root.gameObject.tag = tag;
        foreach (Transform child in root)
        {
            setGameObject_tag(child, tag);
        }
    }
}
