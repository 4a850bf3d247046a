/*
 * Data for one path point: its scene transform, which holds the position, plus its anchor type,
 * list index and events. The events link the point to PathCreator and to its PathPointController.
 * Setting Index raises ChangedIndex, so the controller's cached index follows any renumbering.
 */
namespace AlleNex.Path
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;

    [Serializable]
    public class Point
    {
        [SerializeField] public Transform PointTransform;
        [SerializeField] public AnchorType Type;
        [SerializeField] private int _index;
        [SerializeField] public UnityEvent<int> Move;
        [SerializeField] public UnityEvent<int, AnchorType> ChangedAnchorType;
        [SerializeField] public event Action<int> ChangedIndex;
        
        /// <summary>
        /// Set by Path.CorrectControlPoint when it really moves this point; cleared by the
        /// controller when it skips the resulting Move.
        /// </summary>
        public bool LocalTransformChanged;

        #region Properties
        public Vector3 Position
        {
            // World position, read and written straight through the transform.
            get => PointTransform.position;
            set => PointTransform.position = value;
        }
        
        public Vector3 LocalPosition
        {
            // Relative to the transform's parent, which for a control is its anchor.
            get => PointTransform.localPosition;
            set => PointTransform.localPosition = value;
        }

        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                ChangedIndex?.Invoke(value);
            }
        }
        #endregion

        /// <summary>
        /// Sets the index field directly, so no ChangedIndex event fires during construction.
        /// </summary>
        public Point(Transform transform, int index, AnchorType type)
        {
            PointTransform = transform;
            _index = index;
            Type = type;
            Move = new UnityEvent<int>();
            ChangedAnchorType = new UnityEvent<int, AnchorType>();
        }
    }
}
