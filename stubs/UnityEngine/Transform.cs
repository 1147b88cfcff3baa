// Engine stand-in (plain): Transform hierarchy and RectTransform; positions are stored, world
// position is the parent's position plus the local one (no rotation or scale is applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform ParentRef;
        internal List<Transform> ChildList = new();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get => ParentRef;
            set => SetParent(value);
        }

        internal IReadOnlyList<Transform> Children => ChildList;
        public int childCount => ChildList.Count;
        public Transform GetChild(int index) => ChildList[index];
        public Transform root => ParentRef == null ? this : ParentRef.root;

        public Vector3 position
        {
            get => ParentRef == null ? localPosition : ParentRef.position + localPosition;
            set => localPosition = ParentRef == null ? value : value - ParentRef.position;
        }

        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Vector3 eulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            ParentRef?.ChildList.Remove(this);
            ParentRef = p;
            p?.ChildList.Add(this);
            if (p != null) gameObject.SetSceneRecursive(p.gameObject.scene);
            if (worldPositionStays) position = world;
        }

        /// <summary>
        /// Checks only direct children by exact name. Unity's Find also accepts a slash-separated
        /// path such as "Arm/Hand" and walks down through it.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var c in ChildList)
            {
                if (c.gameObject.name == n) return c;
            }

            return null;
        }

        internal void ResetChildren()
        {
            ParentRef = null;
            ChildList = new List<Transform>();
        }

        public IEnumerator GetEnumerator() => new List<Transform>(ChildList).GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get; set; }
    }
}
