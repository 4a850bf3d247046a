/*
 * Resamples a chain of anchor transforms into evenly spaced points and draws them with three
 * Shapes polylines: the cable and outline get the whole path, and the main polyline gets only a
 * filled share. Awake builds the path and puts the audio point at its end. Start then calls
 * UpdateFill(0), which hides the fill line. Later UpdateFill calls rebuild that line from the
 * cached world-space points, from the start or, after TurnFlip(true), from the end, and drive the
 * FMOD emitter.
 */
using System.Collections.Generic;
using FMODUnity;
using Shapes;
using UnityEngine;

namespace _Scripts.Circuits
{
    public class CircuitCreator : MonoBehaviour
    {
        #region Variables

        [SerializeField] public List<Transform> CircuitPoints = new List<Transform>();
        /// <summary>
        /// Distance between generated points along each segment, and also the minimum step, so a
        /// segment shorter than this gets no extra points.
        /// </summary>
        [SerializeField] private float _spacing;
        [SerializeField] private Vector2 _offset;
        [SerializeField] public Polyline _polyline;
        [SerializeField] public Polyline _cablePolyline;
        [SerializeField] public Polyline _outlinePolyline;
        
        [Header("Audio")]
        [SerializeField] private Transform _audioPoint;
        [SerializeField] private StudioEventEmitter _eventEmitter;
        [SerializeField] private bool _lockAudioPosition;

        private List<Vector3> _polylinePoints;
        private bool _turnFlip;
        
        private float _fill;

        #endregion
        
        #region Public Methods
        
        public void TurnFlip(bool value)
        {
            _turnFlip = value;
        }
        
        private void Start()
        {
            UpdateFill(0f);
        }
        
        #endregion

        #region Private Methods

        private void CalculatePoints()
        {
            // With fewer than two anchors no path is built and _polylinePoints stays null, which
            // makes UpdateFill return early.
            if (CircuitPoints.Count < 2)
                return;

            _polylinePoints ??= new List<Vector3>();
            _polylinePoints.Clear();
                
            for (var i = 0; i < CircuitPoints.Count - 1; i++)
            {
                var direction = (CircuitPoints[i + 1].position - CircuitPoints[i].position).normalized;
                var currentDistance = Vector3.Distance(CircuitPoints[i].position, CircuitPoints[i + 1].position);

                if (_spacing > currentDistance)
                    currentDistance = _spacing;
                
                _polylinePoints.Add(CircuitPoints[i].position);

                // Adds a point every _spacing while j is below distance/_spacing. For example,
                // distance 1.1 and spacing 0.25 give j = 1..4, four points reaching 1.0 past the
                // anchor, while distance 1.0 gives three. The next anchor then starts the
                // following segment.
                for (var j = 1; j < currentDistance / _spacing; j++)
                    _polylinePoints.Add(_polylinePoints[_polylinePoints.Count - 1] + direction * _spacing);
            }
                
            _polylinePoints.Add(CircuitPoints[^1].position);
            
            //Update polyline
            _polyline.points.Clear();
            _cablePolyline.points.Clear();
            _outlinePolyline.points.Clear();
            
            foreach (var point in _polylinePoints)
            {
                _polyline.AddPoint(new PolylinePoint(transform.InverseTransformPoint(point)));
                _cablePolyline.AddPoint(new PolylinePoint(transform.InverseTransformPoint(point)));
                _outlinePolyline.AddPoint(new PolylinePoint(transform.InverseTransformPoint(point)));
            }

            _polyline.UpdateMesh();
            _outlinePolyline.UpdateMesh();
            _cablePolyline.UpdateMesh();
        }
        
        private void Awake()
        {
            CalculatePoints();

            if (_polyline.points.Count > 0 && !_lockAudioPosition)
            {
                _audioPoint.position = transform.TransformPoint(_polyline.points[^1].point);
            }
        }

        #endregion

        #region Public Methods
        
        /// <param name="newFill">From 0 to 1 the fill of the circuit</param>
        public void UpdateFill(float newFill)
        {
            if (_polylinePoints == null)
                return;

            // A fill of exactly 0 hides the fill line and stops the sound without changing _fill
            // or the cached points.
            if (newFill == 0f)
            {
                _polyline.enabled = false;
                
                if (_eventEmitter != null) 
                    _eventEmitter.Stop();
                
                return;
            }

            _fill = newFill;
            _polyline.points.Clear();
            
            if (!_turnFlip)
            {
                // Draws the first Count*fill points, rounding up: 10 points at fill 0.35 loop
                // while i < 3.5, drawing points 0 to 3.
                for (var i = 0; i < _polylinePoints.Count * _fill; i++)
                    _polyline.AddPoint(new PolylinePoint(transform.InverseTransformPoint(_polylinePoints[i])));
            }
            else
            {
                // When flipped the fill grows from the end: 10 points at fill 0.35 start at
                // (int)6.5 = 6 and draw points 6 to 9.
                for (var i = (int)(_polylinePoints.Count * (1f - _fill)); i < _polylinePoints.Count; i++)
                    _polyline.AddPoint(new PolylinePoint(transform.InverseTransformPoint(_polylinePoints[i])));
                
                
            }
            
            //Update emitter position
            if(!_lockAudioPosition)
                _audioPoint.localPosition = _polyline.points[_polyline.points.Count / 2].point;

            if (_eventEmitter != null)
            {
                // Starts the sound once anything is shown, but a line of fewer than two points
                // still stops it because that check runs second.
                if (_polyline.points.Count > 0 && !_eventEmitter.IsPlaying())
                    _eventEmitter.Play();

                if (_polyline.points.Count < 2)
                    _eventEmitter.Stop();
            }
            
            _polyline.UpdateMesh();
            _polyline.enabled = true;
        }

        #endregion
    }
}
