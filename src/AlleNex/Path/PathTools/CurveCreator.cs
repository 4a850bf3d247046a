/*
 * Draws a path as a Shapes Polyline. UpdatePathTool samples the path evenly along the curve or at
 * anchors only, then copies a leading or trailing fraction of the samples into the polyline in
 * local space. It then applies width and color and rebuilds the mesh. Update re-applies polyline
 * settings and widths when the serialized values differ from what was last applied, so inspector
 * edits show without a full rebuild.
 */
namespace AlleNex.Path.PathTools
{
    using System.Collections.Generic;
    using UnityEngine;
    using Shapes;
    using Utilities;
    using Color = UnityEngine.Color;

    [ExecuteAlways]
    public class CurveCreator : PathTools
    {
        [SerializeField] public Polyline Polyline;
        [SerializeField] private PolylineGeometry _polylineGeometry;
        [SerializeField] private PolylineJoins _polylineJoins;

        [SerializeField] public bool _closeCurve;

        [SerializeField] public float _width = 1f;
        
        [SerializeField] public bool _widthCurveEnabled;
        [SerializeField] public AnimationCurve _widthCurve;
        [SerializeField] private bool _fillAffectWidthCurve;
        
        [SerializeField] public Color _color = Color.white;

        [SerializeField] public Gradient _colorGradient;
        [SerializeField] public bool _colorGradientEnabled;
        [SerializeField] private bool _fillAffectsColor;
        
        /// <summary>
        /// Width settings as last applied by UpdateWidths; Update compares them to spot changes,
        /// and compares the curve by reference.
        /// </summary>
        private float _widthAux;
        private bool _widthCurveEnabledAux;
        private AnimationCurve _widthCurveAux;
        
        /// <summary>
        /// Only flips the flag; the polyline changes the next time its points are rebuilt.
        /// </summary>
        public void Flip()
        {
            _flip = !_flip;
        }
        
        public void TurnFlip(bool value)
        {
            _flip = value;
        }

        #region Mono References

        private void OnEnable()
        {
            UpdateComponent();
            UpdatePathTool();
        }
        
        protected override void Initialize()
        {
            // Adds a Polyline only when none is assigned, then hides it and the mesh components
            // from the inspector.
            if (Polyline == null)
            {
                Polyline = gameObject.AddComponent(typeof(Polyline)) as Polyline;
            }

            Polyline.hideFlags = HideFlags.HideInInspector;
            GetComponent<MeshFilter>().hideFlags = HideFlags.HideInInspector;
            GetComponent<MeshRenderer>().hideFlags = HideFlags.HideInInspector;
            
            UpdatePathTool();
        }
        
        public override void Update()
        {
            base.Update();
            // Compares the live polyline settings with the serialized ones, so a change on either
            // side ends with the serialized values applied.
            if (Polyline.Geometry != _polylineGeometry ||
                 Polyline.Joins != _polylineJoins ||
                 Polyline.Closed != _closeCurve)
                UpdateComponent();
            
            if( _widthAux != _width ||
                _widthCurveAux != _widthCurve ||
                _widthCurveEnabledAux != _widthCurveEnabled )
                UpdateWidths();
        }
        
        #endregion

        #region Curve Methods

        public override void UpdatePathTool()
        {
            // With _polygonalPoints only anchors are used, giving straight lines between them;
            // otherwise the curve is sampled every _spacing units.
            _evenlySpacedPoints =
                _polygonalPoints ? Path?.CalculatePolygonalPoints() : Path?.CalculateEvenlySpacePoints(_spacing);

            UpdatePolylinePoints();
            UpdateWidths();
            UpdateColor();
            Polyline.UpdateMesh(true);
        }

        public void UpdateWidths()
        {
            _widthAux = _width;
            _widthCurveAux = _widthCurve;
            _widthCurveEnabledAux = _widthCurveEnabled;
            // Per-point widths: Thickness is set to 1 and each point gets the curve value times
            // _width. With _fillAffectWidthCurve the curve spans only the drawn points, otherwise
            // all samples. With 100 samples and half fill, the last drawn point reads the curve at
            // 49/49 or 49/99.
            if (_widthCurveEnabled && Fill > 0f)
            { 
                Polyline.Thickness = 1f;
                var pointsCount = _fillAffectWidthCurve ? Polyline.points.Count : _evenlySpacedPoints.Length;
                for (int i = 0; i < Polyline.points.Count; i++)
                {
                    PolylinePoint point = Polyline.points[i];
                    // This divides by pointsCount - 1, kept at least 1 so a single point takes the curve's start.
                    point.thickness = _widthCurve.Evaluate(Mathp.Remap(i, 0f, Mathf.Max(pointsCount - 1, 1))) * _width;
                    Polyline.points[i] = point;
                }
            }
            else
                Polyline.Thickness = _width;
            Polyline.UpdateMesh(true);
        }

        public void ResetPolylinePointsWidth()
        {
            // Sets each point's thickness back to 1 without rebuilding the mesh.
            for (int i = 0; i < Polyline.points.Count; i++)
            {
                PolylinePoint point = Polyline.points[i];
                point.thickness = 1f;
                Polyline.points[i] = point;
            }
        }

        public void UpdatePolylinePoints()
        {
            // Rebuilt from scratch each call, converting the world-space samples into this
            // object's local space.
            Polyline.points = new List<PolylinePoint>();
            if (!_flip)
            {
                // Keeps the first ceil(length * _fill) samples: with 10 samples and fill 0.35 that
                // is 4, indices 0 to 3; flipped, the same count is taken from the end, indices 6
                // to 9.
                for (int i = 0; i < Mathf.CeilToInt(_evenlySpacedPoints.Length * _fill); i++)
                {
                    Polyline.points.Add(new PolylinePoint(transform.InverseTransformPoint(_evenlySpacedPoints[i])));
                }
            }
            else
            {
                for (int i = _evenlySpacedPoints.Length - Mathf.CeilToInt(_evenlySpacedPoints.Length * _fill); i < _evenlySpacedPoints.Length; i++)
                {
                    Polyline.points.Add(new PolylinePoint(transform.InverseTransformPoint(_evenlySpacedPoints[i])));
                }
            }
        }

        public void UpdateComponent()
        {
            Polyline.Geometry = _polylineGeometry;
            Polyline.Joins = _polylineJoins;
            Polyline.Closed = _closeCurve;
        }    
        
        public void UpdateColor()
        {
            if (_colorGradientEnabled)
            {
                // With a gradient enabled, the base color is set to white and each point takes its
                // gradient color. _fillAffectsColor picks whether the gradient spans the drawn
                // points or all samples.
                Polyline.Color = UnityEngine.Color.white;
                var pointsCount = _fillAffectsColor ? Polyline.points.Count : _evenlySpacedPoints.Length;
                for (int i = 0; i < Polyline.points.Count; i++)
                {
                    var point = Polyline[i];
                    point.color = _colorGradient.Evaluate(Mathp.Remap(i, 0f, pointsCount));
                    Polyline[i] = point;
                }
            }
            else
                Polyline.Color = _color;
        }
        
        public void ResetPolylineColor()
        {
            // Resets each point's color to white without rebuilding the mesh.
            for (int i = 0; i < Polyline.points.Count; i++)
            {
                var point = Polyline.points[i];
                point.color = Color.white;
                Polyline.points[i] = point;
            }
        }
        #endregion
    }
}
