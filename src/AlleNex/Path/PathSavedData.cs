/*
 * Asset that stores the local position of every point of a path in list order, and writes them
 * back onto a path with the same point count.
 */
namespace AlleNex.Path
{
    using System.Collections.Generic;
    using UnityEngine;

    public class PathSavedData : ScriptableObject
    {
        [SerializeField] private List<Vector3> _points;
        
        public int PointsCount => _points.Count;
        public Vector3 this[int i]  => _points[i];
        

        public void SaveCurve(Path path)
        {
            // Replaces any stored positions; control positions are saved relative to their anchor
            // parents.
            _points?.Clear();
            for (int i = 0; i < path.NumPoints; i++)
            {
                _points.Add(path[i].LocalPosition);
            }
        }

        public string LoadCurve(Path path)
        {
            // Positions are matched by list index, so a count mismatch stops the load and returns
            // null; a successful load returns the asset name.
            if (path.NumPoints != _points.Count)
            {
                Debug.LogError("Path doesn't have the same number of points");
                return null;
            }
            
            for (int i = 0; i < path.NumPoints; i++)
            {
                path[i].LocalPosition = _points[i];
            }

            return name;
        }
    }
}
