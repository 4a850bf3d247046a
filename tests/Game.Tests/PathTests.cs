using System.Collections.Generic;
using System.Linq;
using AlleNex.Path;
using AlleNex.Path.PathTools;
using AlleNex.Utilities;
using Shapes;
using UnityEngine;
using UnityEngine.Events;
using UnityHost;
using Xunit;

namespace Game.Tests
{
    /// <summary>Editor tools, run as the editor runs them ([ExecuteAlways] on the host loop): context-menu calls,
    /// points dragged between frames.</summary>
    public class PathTests : EngineTest
    {
        int _modified;

        static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"{expected} != {actual}");

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        static Vector3[] Anchors(PathCreator creator) => creator.Path.CalculatePolygonalPoints();

        /// <summary>A path made with the CreatePath context menu (anchors at -1,0 and 1,0), then given a
        /// segment ending at each of the positions.</summary>
        PathCreator Creator(params Vector3[] segments)
        {
            GameObject go = Build("Path");
            var creator = Add<PathCreator>(go, ("PathModified", new UnityEvent()));
            go.SetActive(true);
            creator.CreateNewPath();
            foreach (Vector3 end in segments) creator.CreateAndAdSegment(end);
            Loop.Step();
            creator.PathModified.AddListener(() => _modified++);
            return creator;
        }

        /// <summary>The editor drags a point over two frames.</summary>
        static void Drag(Point point, Vector3 to)
        {
            point.Position = (point.Position + to) * .5f;
            Loop.Step();
            point.Position = to;
            Loop.Step();
        }

        [Fact]
        public void ContextMenuPathIsExtendedSplitAndDrawnByItsCurve()
        {
            PathCreator creator = Creator();
            GameObject go = creator.gameObject;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            go.AddComponent<CurveCreator>();
            Polyline line = go.GetComponent<Polyline>();

            creator.CreateAndAdSegment(new Vector3(5, 0));
            creator.CreateAndSplitSegment(new Vector3(0, 2), 0);
            Assert.Equal(2, _modified);
            Loop.Step();

            Assert.Equal(10, creator.Path.NumPoints);
            Assert.Equal(Enumerable.Range(0, 10), Enumerable.Range(0, 10).Select(i => creator.Path[i].Index));
            Assert.Equal(new[] { new Vector3(-1, 0), new Vector3(0, 2), new Vector3(1, 0), new Vector3(5, 0) }, Anchors(creator));
            Near(new Vector3(-1, 0), line.points[0].point);
            Near(new Vector3(5, 0), line.points.Last().point);
            Assert.True(line.points.Count > 50);
        }

        [Fact]
        public void ClosingAddsTwoMirroredControlPointsAndOpeningDeletesThem()
        {
            PathCreator creator = Creator();
            creator.PathClosed = true;
            Assert.Equal(1, _modified);
            Assert.Equal(6, creator.Path.NumPoints);
            Near(new Vector3(2, 1), creator.Path[4].Position);
            Near(new Vector3(-2, -1), creator.Path[5].Position);
            creator.DeleteSegment(0);
            Assert.Equal(6, creator.Path.NumPoints);

            creator.CreateNewPath();

            Assert.Equal(4, Object.FindObjectsOfType<PathPointController>().Length);
            Assert.Equal(4, creator.Path.NumPoints);
            Assert.False(creator.PathClosed);
            Assert.Equal(4, _modified);
        }

        [Theory]
        [InlineData(0, new[] { 1f, 3f, 5f })]
        [InlineData(3, new[] { -1f, 3f, 5f })]
        [InlineData(9, new[] { -1f, 1f, 3f })]
        public void RemovingAnAnchorTakesItsSegmentAndRenumbersTheRest(int anchor, float[] anchorsLeft)
        {
            PathCreator creator = Creator(new Vector3(3, 0), new Vector3(5, 0));

            creator.DeleteSegment(anchor);
            Loop.Step();

            Assert.Equal(anchorsLeft, Anchors(creator).Select(p => p.x));
            Assert.Equal(7, Object.FindObjectsOfType<PathPointController>().Length);
            Assert.Equal(Enumerable.Range(0, 7), Enumerable.Range(0, 7).Select(i => creator.Path[i].Index));
        }

        [Theory]
        [InlineData(AnchorType.ALIGNED, 2.4142137f, 0f)]
        [InlineData(AnchorType.MIRRORED, 2f, 0f)]
        [InlineData(AnchorType.BROKEN, 2f, 1f)]
        public void DraggingAControlPointMovesTheOppositeOneByTheAnchorType(AnchorType type, float x, float y)
        {
            PathCreator creator = Creator(new Vector3(5, 0));
            Set(creator.Path[3].PointTransform.GetComponent<PathPointController>(), "_anchorType", type);
            Loop.Step();

            Drag(creator.Path[2], Vector3.zero);

            Assert.Equal(type, creator.Path[3].Type);
            Near(new Vector3(x, y), creator.Path[4].Position);
            Near(new Vector3(1, 0), creator.Path[3].Position);
        }

        [Fact]
        public void EachMoveOfEitherControlPointCorrectsTheOtherOne()
        {
            PathCreator creator = Creator(new Vector3(5, 0));
            Drag(creator.Path[2], Vector3.zero);
            Loop.Step();

            creator.Path[2].Position = new Vector3(1, 1);
            Loop.Step();
            Loop.Step();
            Near(new Vector3(1, -(float)System.Math.Sqrt(2)), creator.Path[4].Position);
            creator.Path[4].Position = new Vector3(2, 0);
            Loop.Step();
            Near(Vector3.zero, creator.Path[2].Position);
            int modified = _modified;
            Loop.Step();
            Loop.Step();
            Assert.Equal(modified, _modified);
        }

        [Fact]
        public void FirstDragAfterAnAddedSegmentMovesTheOppositeControl()
        {
            PathCreator creator = Creator();
            creator.CreateAndAdSegment(new Vector3(6, 1));
            creator.CreateAndAdSegment(new Vector3(9, 3));
            Loop.Step();
            Vector3 anchor = creator.Path[3].Position;

            creator.Path[2].Position += Vector3.down;
            Loop.Step();
            Loop.Step();

            Near((anchor - creator.Path[2].Position).normalized, (creator.Path[4].Position - anchor).normalized);
        }

        [Fact]
        public void ClosestSegmentAndAnchorAreFoundNearTheCurveOnly()
        {
            PathCreator creator = Creator(new Vector3(5, 0), new Vector3(9, 0));

            Assert.Equal(1, creator.GetClosestSegment(new Vector3(3.5f, .4f), .5f));
            Assert.Equal(-1, creator.GetClosestSegment(new Vector3(3.5f, 3f), .5f));
            Assert.Equal(6, creator.GetClosestAnchorIndex(new Vector3(5.01f, 0)));
            Assert.Equal(-1, creator.GetClosestAnchorIndex(new Vector3(5.5f, 0)));
        }

        [Fact]
        public void SavedCurveIsLoadedBackOnlyIntoAPathOfTheSameSize()
        {
            PathCreator creator = Creator(new Vector3(5, 0));
            var saved = new PathSavedData { name = "Bridge" };
            Set(saved, "_points", new List<Vector3>());
            creator.PathSaved = saved;
            saved.SaveCurve(creator.Path);
            Vector3[] before = Enumerable.Range(0, 7).Select(i => creator.Path[i].Position).ToArray();

            creator.Path[6].Position = new Vector3(8, 8);
            creator.Path[0].Position = new Vector3(-4, 0);
            Assert.Equal("Bridge", saved.LoadCurve(creator.Path));
            Assert.Equal(before, Enumerable.Range(0, 7).Select(i => creator.Path[i].Position));

            creator.CreateAndAdSegment(new Vector3(9, 0));
            Assert.Null(saved.LoadCurve(creator.Path));
            Assert.Contains(Loop.Log, l => l.StartsWith("Error"));
        }

        [Fact]
        public void PastedTransformsRestoreTheCopiedChildPoses()
        {
            GameObject rig = Build("Rig");
            GameObject arm = Build("Arm", rig), hand = Build("Hand", arm);
            var poser = rig.AddComponent<AntiTPoser>();
            rig.SetActive(true);
            arm.transform.position = new Vector3(1, 2);
            arm.transform.rotation = Quaternion.Euler(0, 0, 45);
            hand.transform.localScale = new Vector3(2, 2, 2);
            poser.CopyTransforms();

            arm.transform.position = Vector3.zero;
            arm.transform.rotation = Quaternion.identity;
            hand.transform.localScale = Vector3.one;
            poser.PasteTransforms();

            Near(new Vector3(1, 2), arm.transform.position);
            Assert.True(Quaternion.Euler(0, 0, 45) == arm.transform.rotation);
            Near(new Vector3(2, 2, 2), hand.transform.localScale);
        }
    }
}
