// Stand-in for Unity: Transform and RectTransform (plain C#, not the real engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Place of a GameObject in the hierarchy. World position = parent's world position + local position
    /// (rotation and scale take no part in the composition); world rotation = local rotation.
    /// </summary>
    public class Transform : Component
    {
        internal Transform ParentRef;
        internal List<Transform> Children = new List<Transform>();

        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Vector3 position
        {
            get => ParentRef is null ? _localPosition : ParentRef.position + _localPosition;
            set => _localPosition = ParentRef is null ? value : value - ParentRef.position;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Quaternion rotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 eulerAngles => _localRotation.eulerAngles;

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Transform parent => ParentRef;

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.ParentRef is not null)
                {
                    t = t.ParentRef;
                }
                return t;
            }
        }

        /// <summary>Moves under <paramref name="p"/> (null: a root), last among its children.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, ParentRef))
            {
                return;
            }
            for (Transform t = p; t is not null; t = t.ParentRef)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: '" + name + "' can't become a child of itself or of its own descendant.");
                    return;
                }
            }

            // Only the world position is kept across the move, whereas Unity's worldPositionStays
            // also adjusts the local rotation and scale to keep their world values.
            Vector3 worldPosition = position;
            World.Reparent(this, p);
            if (worldPositionStays)
            {
                position = worldPosition;
            }
        }

        /// <summary>A direct child by name (inactive ones too); "A/B" walks down a path of children.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.Children)
                {
                    if (child.GameObjectRef.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings();
            World.RemoveReference(siblings, this);
            index = Mathf.Clamp(index, 0, siblings.Count);
            siblings.Insert(index, this);
            World.SetSiblings(this, siblings);
        }

        /// <summary>Adds the angles (degrees) to the local rotation.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            // This sums Euler angles, whereas Unity multiplies localRotation by Quaternion.Euler
            // of the angles in local space; the two agree only in simple cases such as a turn
            // about z alone.
            localEulerAngles = localEulerAngles + new Vector3(xAngle, yAngle, zAngle);
        }

        List<Transform> Siblings() => ParentRef is not null ? ParentRef.Children : World.RootTransformsLike(this);

        /// <summary>Takes the place of another transform of the same object (a Transform becoming a RectTransform).</summary>
        internal virtual void TakeOver(Transform old)
        {
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            ParentRef = old.ParentRef;
            if (ParentRef is not null)
            {
                ParentRef.Children[World.IndexOfReference(ParentRef.Children, old)] = this;
            }
            Children = old.Children;
            foreach (Transform child in Children)
            {
                child.ParentRef = this;
            }
            old.Children = new List<Transform>();
            old.ParentRef = null;
        }

        /// <summary>Copies the local placement (used when copying a hierarchy).</summary>
        internal virtual void CopyPlacementFrom(Transform source)
        {
            _localPosition = source._localPosition;
            _localRotation = source._localRotation;
            _localScale = source._localScale;
        }
    }

    /// <summary>
    /// The Transform of UI objects. offsetMin/offsetMax are stored values; sizeDelta = offsetMax - offsetMin
    /// (setting it keeps their centre).
    /// </summary>
    public sealed class RectTransform : Transform
    {
        Vector2 _offsetMin = new Vector2(-50f, -50f);
        Vector2 _offsetMax = new Vector2(50f, 50f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta
        {
            get => _offsetMax - _offsetMin;
            set
            {
                Vector2 centre = (_offsetMin + _offsetMax) / 2f;
                _offsetMin = centre - value / 2f;
                _offsetMax = centre + value / 2f;
            }
        }

        public Vector2 offsetMin
        {
            get => _offsetMin;
            set => _offsetMin = value;
        }

        public Vector2 offsetMax
        {
            get => _offsetMax;
            set => _offsetMax = value;
        }

        /// <summary>Corners around the world position (centre pivot): bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("GetWorldCorners: the array must hold at least four corners.");
                return;
            }
            // Unity applies the rotation and scale to the corners and sizes the box by the rect,
            // which equals sizeDelta only when the anchors meet; here the box is axis-aligned and
            // sizeDelta wide.
            Vector3 p = position;
            Vector2 half = sizeDelta / 2f;
            fourCornersArray[0] = new Vector3(p.x - half.x, p.y - half.y, p.z);
            fourCornersArray[1] = new Vector3(p.x - half.x, p.y + half.y, p.z);
            fourCornersArray[2] = new Vector3(p.x + half.x, p.y + half.y, p.z);
            fourCornersArray[3] = new Vector3(p.x + half.x, p.y - half.y, p.z);
        }

        internal override void CopyPlacementFrom(Transform source)
        {
            base.CopyPlacementFrom(source);
            if (source is RectTransform rect)
            {
                _offsetMin = rect._offsetMin;
                _offsetMax = rect._offsetMax;
            }
        }
    }
}
