// Stand-in for the engine's Transform and RectTransform: a parent and children found by name,
// '/' path or enumeration, and a world position that is the parent's plus the local one
// (rotation and scale do not move children here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentTransform == null ? this : parentTransform.root; }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                StandIns.Host.RemoveRoot(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                StandIns.Host.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            StandIns.Host.Refresh(gameObject);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// Here rotation can only be read; Unity's Transform.rotation can also be set.
        /// </summary>
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                {
                    return localScale;
                }
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        // A name, or a '/' path of names below this transform.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (!child.destroyed && child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        internal string Path()
        {
            return parentTransform == null ? gameObject.name : parentTransform.Path() + "/" + gameObject.name;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 anchorMin;

        public Rect rect
        {
            // The rect always starts at (0, 0) and takes its size from sizeDelta alone; in Unity
            // its position follows the pivot and its size depends on the anchors as well.
            get { return new Rect(0, 0, sizeDelta.x, sizeDelta.y); }
        }
    }
}
