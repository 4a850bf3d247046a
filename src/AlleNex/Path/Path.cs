/*
 * Holds a cubic Bézier path as one flat list of points, where points 0, 3, 6 and so on are anchors
 * and the two points between anchors are their control points. Segment i uses points 3i to 3i+3,
 * and LoopIndex wraps the last of these, so a closed path ends with two extra controls that lead
 * back to point 0. Points keep their positions on their transforms, so editing here moves scene
 * objects. Split and delete calls shift each later point's stored Index by 3 so it follows its new
 * list position. Sampling methods turn the segments into world-space point lists and tangents.
 */
namespace AlleNex.Path
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [Serializable]
    public class Path
    {
        /// <summary>
        /// Flat point list; anchors sit at multiples of 3, and each anchor has at most one control
        /// on each side.
        /// </summary>
        [SerializeField] private List<Point> _points;
        /// <summary>
        /// Set through ChangeCloseValue; it decides whether segment ends wrap to point 0 and
        /// whether the sampled polyline ends at point 0.
        /// </summary>
        [SerializeField] private bool _closed;
        
        /// <summary>
        /// Control index that CorrectControlPoint is currently correcting, reset to -1 when it
        /// finishes; used to stop one correction from being answered by the reverse one.
        /// </summary>
        private int _lastIndexMoved;

        /// <summary>
        /// Builds the first segment from the given points, placing them left, up, down and right of
        /// initialPosition in that order. Anchors 0 and 3 sit left and right, and the controls sit
        /// above and below. The offsets table has four entries, matching the four points
        /// PathCreator passes.
        /// </summary>
        public Path(Point[] points, Vector3 initialPosition)
        {
            _points = new List<Point>();
            var offsets = new[] { Vector3.left, Vector3.up, Vector3.down, Vector3.right };

            for (int i = 0; i < points.Count(); i++)
            {
                AddPoint(points[i]);
                points[i].Position = initialPosition + offsets[i];
            }
        }

        public Point this[int i] => _points[i];

        private void AddPoint(Point newPoint)
        {
            _points.Add(newPoint);
        }
        
        private void InsertPoints(int index, Point[] points)
        {
            _points.InsertRange(index, points);
        }

        public void RemovePoint(int index, int count)
        {
            _points.RemoveRange(index, count);
        }

        public int NumPoints => _points.Count;
        /// <summary>
        /// Integer division gives the same count for open and closed paths: an open path with 2
        /// segments has 7 points and 7/3 = 2, and a closed one has 6 points and 6/3 = 2.
        /// </summary>
        public int? NumSegments => _points?.Count / 3;

        /// <summary>
        /// Wraps indices from -NumPoints upward into range; with 6 points, -1 gives 5 and 6 gives
        /// 0.
        /// </summary>
        public int LoopIndex(int i)
        {
            return (i + NumPoints) % NumPoints;
        }
        
        /// <summary>
        /// Returns a segment's start anchor, two controls and end anchor; on a closed 6-point path,
        /// segment 1 is points 3, 4, 5 and 0.
        /// </summary>
        public Point[] GetPointsInSegment(int i)
        {
            return new[] {
                this[i * 3 ],
                this[i * 3 + 1],
                this[i * 3 + 2],
                this[LoopIndex(i * 3 + 3)]
            };
        }
        
        /// <summary>
        /// Same four points as GetPointsInSegment, as world positions, which the sampling and
        /// tangent methods evaluate.
        /// </summary>
        public Vector3[] GetPointsPositionsInSegment(int i)
        {
            return new[] {
                this[i * 3].Position,
                this[i * 3 + 1].Position,
                this[i * 3 + 2].Position,
                this[LoopIndex(i * 3 + 3)].Position
            };
        }

        public void ChangeCloseValue(bool pathClosed, Point[] points = null)
        {
            _closed = pathClosed;
            if(pathClosed)
                ClosePath(points);
            else
                OpenPath();
        }

        /// <summary>
        /// Appends the two closing controls and mirrors each one through its anchor so the join is
        /// smooth: for an open path of points 0 to 3, point 4 becomes 2*P3 - P2 and point 5 becomes
        /// 2*P0 - P1.
        /// </summary>
        private void ClosePath(Point[] points)
        {
            foreach (var point in points)
            {
                AddPoint(point);
            }

            _points[NumPoints - 2].Position = this[NumPoints - 3].Position * 2 - this[NumPoints - 4].Position;
            _points[NumPoints - 1].Position = this[0].Position * 2 - this[1].Position;
        }

        private void OpenPath()
        {
            // Drops the last two points, which on a closed path are the control after the last
            // anchor and the control before anchor 0.
            RemovePoint(NumPoints - 2, 2);
        }

        /// <summary>
        /// Extends an open path by one segment ending at position; the first new control mirrors
        /// the previous control through the last anchor.
        /// </summary>
        public void AddSegment(Point[] points, Vector3 position)
        {
            points[0].Position = this[NumPoints - 1].Position * 2 - this[NumPoints - 2].Position;
            AddPoint(points[0]);
            // At this point the last list entry is the control just added, so the second control
            // lands halfway between it and position.
            points[1].Position = (this[NumPoints - 1].Position + position) * .5f;
            AddPoint(points[1]);
            points[2].Position = position;
            AddPoint(points[2]);
            SetParents(NumPoints - 3, NumPoints);
        }

        /// <summary>
        /// Inserts a new anchor and its two controls into segment segmentIndex. For segment 1
        /// (points 3 to 6), the new points go to 5, 6 and 7 with the anchor at 6. The old control 5
        /// and anchor 6 move to 8 and 9, and every later point gets Index + 3.
        /// </summary>
        public void SplitSegment(Point[] points, Vector3 position, int segmentIndex)
        {
            for (var i = 0; i < points.Length; i++)
            {
                // Overwrites the Index the points were created with, so each stored index matches
                // its insert position.
                points[i].Index = segmentIndex * 3 + 2 + i;
            }

            // The middle point is the new anchor; AutoSetAnchorControlPoints places its controls
            // afterwards.
            points[1].Position = position;
            InsertPoints(segmentIndex * 3 + 2, points);
            // Parents the new controls to the new anchor, then renumbers every point from
            // segmentIndex*3+5 onward.
            SetParents(segmentIndex * 3 + 2, segmentIndex * 3 + 5, true);
            AutoSetAnchorControlPoints(segmentIndex * 3 + 3);
        }

        /// <summary>
        /// Removes an anchor with two controls and returns them so the caller can destroy their
        /// objects. Returns null when an open path has 1 segment or a closed one has 2. Points
        /// after the removed ones get Index - 3.
        /// </summary>
        public List<Point> DeleteSegment(int anchorIndex)
        {
            if (NumSegments <= 2 && (_closed || NumSegments <= 1)) return null;

            if (anchorIndex == 0)
            {
                // Removing points 0 to 2 would take the control before anchor 3, which becomes the
                // new anchor 0, and would keep the old closing control. Swapping the two keeps
                // anchor 3's control as the new closing control. It gets the last index, so for 9
                // points it reads 8 - 3 = 5 after SubtractIndexes, which is the new last index.
                if (_closed)
                {
                    var pointBackup = _points[NumPoints - 1];
                    _points[NumPoints - 1] = _points[2];
                    _points[NumPoints - 1].Index = pointBackup.Index;
                    _points[2] = pointBackup;
                }
                var deletedPoints = _points.GetRange(0,3);
                RemovePoint(0, 3);
                SubtractIndexes(0);
                return deletedPoints;
            }

            // The last anchor of an open path has no following control, so the two controls before
            // it go with it, and no later points need renumbering.
            if (anchorIndex == NumPoints - 1 && !_closed)
            {
                var deletedPoints = _points.GetRange(anchorIndex - 2, 3);
                RemovePoint(anchorIndex - 2, 3);
                return deletedPoints;
            }

            {
                // Any other anchor is removed together with its previous and next control.
                var deletedPoints = _points.GetRange(anchorIndex - 1, 3);
                RemovePoint(anchorIndex - 1, 3);
                SubtractIndexes(anchorIndex-1);
                return deletedPoints;
            }
        }

        /// <summary>
        /// Keeps the control opposite index on the far side of their shared anchor. Index 2 pairs
        /// with anchor 3 and opposite 4, and index 4 pairs with anchor 3 and opposite 2. On a
        /// closed path, index 1 gets opposite -1, which LoopIndex reads as the last point.
        /// </summary>
        public void CorrectControlPoint(int index)
        {
            bool beforeAnchor = (index + 1) % 3 == 0;
            int oppositeIndex = beforeAnchor ? index + 2 : index - 2;
            int anchorIndex = beforeAnchor ? index + 1 : index - 1;

            // The last control of a closed path belongs to anchor 0, and its opposite, index + 2,
            // is read through LoopIndex as point 1.
            if(anchorIndex >= NumPoints)
                anchorIndex = 0;

            // The first and last controls of an open path have no opposite, so nothing is
            // corrected for them.
            if(oppositeIndex < 0 || oppositeIndex >= NumPoints)
            {
                if(!_closed)
                    return;
            }

            // Should moving the opposite control point fire PointMoved for it while this
            // correction runs, this check stops that correction from correcting back.
            if(LoopIndex(oppositeIndex) == _lastIndexMoved)
            {
                _lastIndexMoved = index;
                return;
            }

            // ALIGNED keeps the opposite control's own distance and only turns it; other types
            // copy the moved control's distance to the anchor, so both sides get the same length.
            var distance = _points[anchorIndex].Type == AnchorType.ALIGNED ? 
                (_points[LoopIndex(anchorIndex)].Position - _points[LoopIndex(oppositeIndex)].Position).magnitude
                : (_points[LoopIndex(anchorIndex)].Position - _points[index].Position).magnitude;
                
            // Points from the moved control toward the anchor, so the opposite control lands
            // beyond the anchor on the same line.
            var dir = (_points[LoopIndex(anchorIndex)].Position - _points[index].Position).normalized;
            _lastIndexMoved = index;
            var oppositePosition = _points[LoopIndex(oppositeIndex)].Position;
            _points[LoopIndex(oppositeIndex)].Position = _points[LoopIndex(anchorIndex)].Position + dir * distance;
            // Flags a real change so the controller's next transform check does not re-raise Move for
            // this programmatic move. A point written to where it stands is not flagged, since its
            // controller sees no change to clear the flag, and would skip the next real move instead.
            _points[LoopIndex(oppositeIndex)].LocalTransformChanged |= _points[LoopIndex(oppositeIndex)].Position != oppositePosition;
            _lastIndexMoved = -1;
        }

        /// <summary>
        /// Parents each control in [startIndex, endIndex) to its anchor, so moving an anchor
        /// carries its controls. A control just before an anchor ((i+1)%3 == 0) goes under i+1, and
        /// one just after ((i-1)%3 == 0) goes under i-1. Anchors are left alone.
        /// </summary>
        private void SetParents(int startIndex, int endIndex, bool split = false)
        {
            for (var i = startIndex; i < endIndex; i++)
            {
                if ((i + 1) % 3 == 0)
                {
                    this[i].PointTransform.parent = this[i + 1].PointTransform;
                }
                else if ((i - 1) % 3 == 0)
                {
                    this[i].PointTransform.parent = this[i - 1].PointTransform;
                }
            }

            if (!split) return;
            AddIndexes(endIndex);
        }

        /// <summary>
        /// Lays an anchor's controls along the difference of the unit directions to the previous
        /// and next anchors, each at half the distance to its neighbor. The next neighbor's
        /// distance is stored negative, so the same formula puts control anchorIndex-1 toward the
        /// previous anchor and anchorIndex+1 toward the next one.
        /// </summary>
        private void AutoSetAnchorControlPoints(int anchorIndex)
        {
            var anchorPos = _points[anchorIndex].Position;
            var dir = Vector3.zero;
            var neighborsDistance = new float[2];

            if (anchorIndex - 3 >= 0 || _closed)
            {
                var offset = _points[LoopIndex(anchorIndex - 3)].Position - anchorPos;
                dir += offset.normalized;
                neighborsDistance[0] = offset.magnitude;
            }

            if (anchorIndex + 3 >= 0 || _closed)
            {
                var offset = _points[LoopIndex(anchorIndex + 3)].Position - anchorPos;
                dir -= offset.normalized;
                neighborsDistance[1] = -offset.magnitude;
            }

            dir.Normalize();
            for (int i = 0; i < 2; i++)
            {
                var controlIndex = anchorIndex + i * 2 - 1;
                // Open paths only touch controls inside the list; closed paths wrap them with
                // LoopIndex.
                if (controlIndex >= 0 && controlIndex < _points.Count || _closed)
                {
                    _points[LoopIndex(controlIndex)].Position = anchorPos + dir * neighborsDistance[i] * .5f;
                }
            }
        }

        /// <summary>
        /// Adds 3 to the Index of every point from startIndex on. When the controller's Point is
        /// the same object as the list entry, the Index has already changed and the prevIndex check
        /// skips a second increment. Otherwise the list entry is shifted separately.
        /// </summary>
        private void AddIndexes(int startIndex)
        {
            for (int i = startIndex; i < NumPoints; i++)
            {
                var prevIndex = _points[i].Index;
                if (_points[i].PointTransform.TryGetComponent(out PathPointController pathPointController))
                    pathPointController.Point.Index += 3;

                if (prevIndex == _points[i].Index)
                    _points[i].Index += 3;
            }
        }

        /// <summary>
        /// Same as AddIndexes but subtracts 3, used after points are removed.
        /// </summary>
        private void SubtractIndexes(int startIndex)
        {
            for (int i = startIndex; i < NumPoints; i++)
            {
                var prevIndex = _points[i].Index;
                if (_points[i].PointTransform.TryGetComponent(out PathPointController pathPointController))
                    pathPointController.Point.Index -= 3;

                if (prevIndex == _points[i].Index)
                    _points[i].Index -= 3;
            }
        }

        /// <summary>
        /// Returns the nearest anchor within 0.05 units, or -1; offset is added to both positions,
        /// so it leaves the distance unchanged.
        /// </summary>
        public int GetClosestAnchorIndex(Vector3 point, Vector3 offset)
        {
            var minAnchorDst = .05f;
            var closestAnchorIndex = -1;

            for (var i = 0; i < NumPoints; i += 3)
            {
                float dst = Vector3.Distance(point + offset, this[i].Position + offset);
                if (dst < minAnchorDst)
                {
                    minAnchorDst = dst;
                    closestAnchorIndex = i;
                }
            }

            return closestAnchorIndex;
        }

        /// <summary>
        /// Walks the curve in small steps and drops a world-space point every spacing units. The
        /// result starts at point 0 and ends at point 0 on a closed path or at the last anchor on
        /// an open one.
        /// </summary>
        public Vector3[] CalculateEvenlySpacePoints(float spacing, float resolution = 1f)
        {
            var evenlySpacePoints = new List<Vector3>
            {
                _points[0].Position
            };
            var previousPoint = _points[0].Position;
            var distanceSinceLastEvenPoint = 0f;
            for (int segmentIndex = 0; segmentIndex < NumSegments; segmentIndex++)
            {
                Vector3[] p = GetPointsPositionsInSegment(segmentIndex);
                var distSegment = Vector3.Distance(p[0], p[1])
                             + Vector3.Distance(p[1], p[2])
                             + Vector3.Distance(p[2], p[3]);
                // Rough arc length: the chord plus half the control net. With chord 2 and net 3
                // this is 3.5, giving 35 steps at resolution 1.
                var controlNetLength = Vector3.Distance(p[0], p[3]) + distSegment / 2f;
                var divisions = Mathf.CeilToInt(controlNetLength * resolution * 10);
                var t = 0f;
                while (t <= 1)
                {
                    t += 1f / divisions;
                    var pointOnCurve = BezierCurve.EvaluateCubic(p[0], p[1], p[2], p[3], t);
                    distanceSinceLastEvenPoint += Vector3.Distance(previousPoint, pointOnCurve);

                    // Once the walked distance reaches spacing, the new point is stepped back from
                    // the sample by the overshoot. With spacing 1 and 1.3 walked, it sits 0.3
                    // before the sample and 0.3 carries over; a long step can place several
                    // points.
                    while (distanceSinceLastEvenPoint >= spacing)
                    {
                        var overshootDistance = distanceSinceLastEvenPoint - spacing;
                        var newEvenlySpacedPoint = pointOnCurve + (previousPoint - pointOnCurve).normalized * overshootDistance;
                        evenlySpacePoints.Add(newEvenlySpacedPoint);
                        distanceSinceLastEvenPoint = overshootDistance;
                        previousPoint = newEvenlySpacedPoint;
                    }

                    previousPoint = pointOnCurve;
                }
            }

            evenlySpacePoints.Add(_closed ? _points[0].Position : _points[NumPoints - 1].Position);
            return evenlySpacePoints.ToArray();
        }
        
        public Vector3[] CalculatePolygonalPoints()
        {
            // Keeps points whose stored Index is a multiple of 3, that is the anchors, in list
            // order, so it relies on Index staying in step with list position.
            return _points.Where(point => point.Index % 3 == 0).Select(point => point.Position).ToArray();
        }

        /// <summary>
        /// First derivative of the segment's cubic Bézier, expanded from 3[(1-t)²(P1-P0) +
        /// 2t(1-t)(P2-P1) + t²(P3-P2)]. It is not normalized; at t = 0 it equals 3(P1 - P0).
        /// </summary>
        public Vector3 GetTangent(int segmentIndex, float t)
        {
            var p = GetPointsPositionsInSegment(segmentIndex);
            return
                p[0] * ( -3 * t * t + 6 * t - 3) + 
                p[1] * (9 * t * t - 12 * t + 3) + 
                p[2] * (-9 * t * t + 6 * t) +
                p[3] * (3 * t * t);
        }
    }
}
