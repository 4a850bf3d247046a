/*
 * Snapshots every descendant transform of this object and later writes those values back, matching
 * descendants by their place in a depth-first walk. CopyTransforms must run before
 * PasteTransforms. The snapshot stays in a field between the two calls, and both are run from the
 * component's context menu.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AlleNex.Utilities
{
    public class AntiTPoser : MonoBehaviour
    {
        private List<OldTransform> _animatedChilds;

        private List<Transform> _noAnimatedChilds;

        [ContextMenu("CopyTransforms")]
        public void CopyTransforms()
        {
            _animatedChilds = new List<OldTransform>();

            GetAllChildsRecursive(transform, _animatedChilds);
        }

        private void GetAllChildsRecursive(Transform t, List<OldTransform> list)
        {
            if (null == t)
            {
                return;
            }

            // Pre-order walk: each child is added before its own children, so parents always come
            // before their descendants in the list.
            foreach (Transform child in t)
            {
                if (null == child)
                {
                    continue;
                }

                list.Add(new OldTransform(child));

                GetAllChildsRecursive(child, list);
            }
        }

        private void GetAllChildsRecursive(Transform t, List<Transform> list)
        {
            if (null == t)
            {
                return;
            }

            foreach (Transform child in t)
            {
                if (null == child)
                {
                    continue;
                }

                list.Add(child);

                GetAllChildsRecursive(child, list);
            }
        }

        [ContextMenu("PasteTransforms")]
        public void PasteTransforms()
        {
            // Nothing is pasted until CopyTransforms has stored a snapshot.
            if (_animatedChilds == null) return;
            _noAnimatedChilds = new List<Transform>();
            GetAllChildsRecursive(transform, _noAnimatedChilds);
            // Entries are paired by index, so the hierarchy must have the same descendants in the
            // same order as when copied. Parents are set before their children, so moving a parent
            // does not shift a child that has already been placed in world space.
            for (int i = 0; i < _noAnimatedChilds.Count; i++)
            {
                _noAnimatedChilds[i].position = _animatedChilds[i].Position;
                _noAnimatedChilds[i].rotation = _animatedChilds[i].Rotation;
                _noAnimatedChilds[i].localScale = _animatedChilds[i].Scale;
            }
        }


        struct OldTransform
        {
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;

            public OldTransform(Transform t)
            {
                Position = t.position;
                Rotation = t.rotation;
                Scale = t.localScale;
            }
        }
    }
}
