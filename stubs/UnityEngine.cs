// Stand-in for the Unity engine: objects, components and UI layout, without rendering. It holds UI
// objects only, so every GameObject carries a RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
  public string name;

  // There is no world space here, so worldPositionStays changes nothing.
  public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
  {
    // Unity names the copy with a (Clone) suffix and copies its children too. Here the name is
    // kept and the copy has no children.
    GameObject copy = new GameObject(original.name);
    copy.CopyFrom(original);
    copy.transform.parent = parent;
    return copy;
  }

  // Detaching is all that the hierarchy holds of an object.
  public static void Destroy(GameObject obj)
  {
    // Unity destroys the object at the end of the frame. Here it stays whole and usable, only cut
    // from its parent.
    obj.transform.parent = null;
  }
}

public class GameObject : Object
{
  private List<Component> components = new List<Component>();
  private bool activeSelf = true;

  public GameObject(string name)
  {
    this.name = name;
    AddComponent<RectTransform>();
  }

  public Transform transform => (Transform)components[0];

  public bool activeInHierarchy =>
      activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

  public void SetActive(bool value) => activeSelf = value;

  public T AddComponent<T>() where T : Component, new()
  {
    T component = new T { gameObject = this };
    components.Add(component);
    return component;
  }

  public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

  internal void CopyFrom(GameObject original)
  {
    activeSelf = original.activeSelf;
    components = original.components.Select(component => component.CopyTo(this)).ToList();
  }
}

public class Component : Object
{
  public GameObject gameObject { get; internal set; }

  public Transform transform => gameObject.transform;

  // Field by field, so references such as events are shared with the original.
  internal virtual Component CopyTo(GameObject owner)
  {
    Component copy = (Component)MemberwiseClone();
    copy.gameObject = owner;
    return copy;
  }
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
  private Transform parentTransform;
  private List<Transform> children = new List<Transform>();

  public Transform parent
  {
    get => parentTransform;
    set
    {
      parentTransform?.children.Remove(this);
      parentTransform = value;
      value?.children.Add(this);
    }
  }

  public int childCount => children.Count;

  /// <summary>
  /// Searches direct children by exact name only. Unlike Unity, a path with slashes finds nothing.
  /// </summary>
  public Transform Find(string name) => children.Find(child => child.gameObject.name == name);

  internal override Component CopyTo(GameObject owner)
  {
    Transform copy = (Transform)base.CopyTo(owner);
    copy.parentTransform = null;
    copy.children = new List<Transform>();
    return copy;
  }
}

public class RectTransform : Transform
{
  public enum Axis
  {
    Horizontal,
    Vertical
  }

  public Vector2 anchorMin, anchorMax, pivot, sizeDelta, anchoredPosition;

  // Anchors here never stretch, so the size is sizeDelta.
  public Rect rect => new Rect { width = sizeDelta.x, height = sizeDelta.y };

  public void SetSizeWithCurrentAnchors(Axis axis, float size)
  {
    sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
  }
}

public struct Rect
{
  public float width, height;
}

public struct Vector2
{
  public float x, y;

  public Vector2(float x, float y)
  {
    this.x = x;
    this.y = y;
  }

  public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
}

public static class Mathf
{
  public static float Max(float a, float b) => Math.Max(a, b);
}

public enum KeyCode
{
  None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
}
