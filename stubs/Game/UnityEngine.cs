/*
 * Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), a host that can't be had here.
 * A GameObject holds its components and a Transform its children; nothing is drawn. AddComponent calls
 * the new component's Awake, as the engine does; DestroyImmediate removes a component at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class Object
    {
        public static void DestroyImmediate(Object obj)
        {
            if (obj is Component c) c.gameObject.components.Remove(c);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Gets a Transform first, or a RectTransform where one is asked for.</summary>
        public GameObject(params Type[] componentTypes)
        {
            if (!componentTypes.Contains(typeof(RectTransform))) Add(new Transform());
            foreach (var t in componentTypes) Add((Component)Activator.CreateInstance(t));
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = Add(new T());
            c.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            return c;
        }

        private T Add<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            var found = components.OfType<T>().ToList();
            foreach (var child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => p.children.Add(this);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class CanvasRenderer : Component
    {
        private float alpha = 1f;
        public void SetAlpha(float a) => alpha = a;
        public float GetAlpha() => alpha;
    }
}

namespace UnityEngine.UI
{
    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount }
        public enum Corner { UpperLeft }
        public enum Axis { Horizontal }

        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// The engine's layout pass before a frame is drawn, run by the start and the tests: a grid
        /// layout puts each child that does not ignore layout in the next cell, row by row.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform rect)
        {
            var grid = rect.GetComponent<GridLayoutGroup>();
            var placed = rect.children.Where(c => c.GetComponent<LayoutElement>()?.ignoreLayout != true).ToList();
            for (int k = 0; k < placed.Count; k++)
                placed[k].localPosition = new Vector3(k % grid.constraintCount * (grid.cellSize.x + grid.spacing.x),
                    -(k / grid.constraintCount) * (grid.cellSize.y + grid.spacing.y), 0f);
        }
    }
}
