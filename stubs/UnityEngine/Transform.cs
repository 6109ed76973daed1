// Stand-in for the Unity engine: Transform and RectTransform. Positions add up along the parents
// (no parent scale or rotation is applied to them); angles add up the same way.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localEulerAngles
        {
            get => Normalize(localAngles);
            set => localAngles = value;
        }

        private Vector3 localAngles;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 eulerAngles
        {
            get => Normalize(parent == null ? localAngles : parent.eulerAngles + localAngles);
            set => localAngles = parent == null ? value : value - parent.eulerAngles;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent. Unity's
        /// SetParent(parent) keeps the world position by default and changes the local one.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool wasActive = gameObject.activeInHierarchy;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (wasActive != gameObject.activeInHierarchy) gameObject.RefreshActiveState();
        }

        public void SetAsLastSibling()
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Add(this);
        }

        /// <summary>Finds a child by a path of names such as "a/b", inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localAngles = other.localAngles;
            localScale = other.localScale;
        }

        private static Vector3 Normalize(Vector3 angles) => new Vector3(Normalize(angles.x), Normalize(angles.y), Normalize(angles.z));

        private static float Normalize(float angle) => ((angle % 360) + 360) % 360;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r) sizeDelta = r.sizeDelta;
        }
    }
}
