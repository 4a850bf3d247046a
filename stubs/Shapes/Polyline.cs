// Stand-in for Shapes' Polyline: its points and settings are kept as set (no mesh is built or drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    public enum PolylineGeometry { Flat2D, Billboard }

    public enum PolylineJoins { Simple, Miter, Round, Bevel }

    [Serializable]
    public struct PolylinePoint
    {
        public Vector3 point;
        public float thickness;
        public Color color;

        public PolylinePoint(Vector3 point)
        {
            this.point = point;
            thickness = 1f;
            color = Color.white;
        }
    }

    /// <summary>A line through points in its object's local space.</summary>
    public class Polyline : MonoBehaviour
    {
        [SerializeField] List<PolylinePoint> m_Points = new List<PolylinePoint>();
        [SerializeField] PolylineGeometry m_Geometry;
        [SerializeField] PolylineJoins m_Joins;
        [SerializeField] bool m_Closed;
        [SerializeField] float m_Thickness = 1f;
        [SerializeField] Color m_Color = Color.white;

        public List<PolylinePoint> points { get => m_Points; set => m_Points = value; }
        public PolylinePoint this[int index] { get => m_Points[index]; set => m_Points[index] = value; }
        public PolylineGeometry Geometry { get => m_Geometry; set => m_Geometry = value; }
        public PolylineJoins Joins { get => m_Joins; set => m_Joins = value; }
        public bool Closed { get => m_Closed; set => m_Closed = value; }
        public float Thickness { get => m_Thickness; set => m_Thickness = value; }
        public Color Color { get => m_Color; set => m_Color = value; }

        public void AddPoint(PolylinePoint point) => m_Points.Add(point);

        /// <summary>Nothing is drawn: the points are the result.</summary>
        public void UpdateMesh(bool force = false) { }
    }
}
