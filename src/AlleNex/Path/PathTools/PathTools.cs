namespace AlleNex.Path.PathTools
{
    using UnityEngine;

    /// <summary>
    /// Base of the tools drawn along the Path of the PathCreator on the same object. Initialize runs
    /// once the tool has its creator, and UpdatePathTool runs whenever the path is modified or the
    /// fill or flip changes.
    /// </summary>
    public abstract class PathTools : MonoBehaviour
    {
        [SerializeField] protected float _spacing = 0.1f;
        [SerializeField] protected bool _polygonalPoints;
        [SerializeField, Range(0f, 1f)] protected float _fill = 1f;
        [SerializeField] protected bool _flip;

        protected Vector3[] _evenlySpacedPoints;

        private PathCreator _pathCreator;
        private float _appliedFill;
        private bool _appliedFlip;

        public Path Path => _pathCreator.Path;
        public float Fill => _fill;

        /// <summary>
        /// Awake rather than OnEnable, because a subclass's own OnEnable would hide the base one.
        /// </summary>
        private void Awake()
        {
            _pathCreator = GetComponent<PathCreator>();
            _pathCreator.PathModified?.AddListener(UpdatePathTool);
            _appliedFill = _fill;
            _appliedFlip = _flip;
            Initialize();
        }

        private void OnDestroy()
        {
            if (_pathCreator != null)
            {
                _pathCreator.PathModified?.RemoveListener(UpdatePathTool);
            }
        }

        protected virtual void Initialize()
        {
        }

        public virtual void Update()
        {
            if (_fill == _appliedFill && _flip == _appliedFlip)
                return;

            _appliedFill = _fill;
            _appliedFlip = _flip;
            UpdatePathTool();
        }

        public virtual void UpdatePathTool()
        {
        }
    }
}
