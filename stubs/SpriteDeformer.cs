// Stand-in for the Medvedya Sprite Deformer Tools: the deformer holds its points and edges; a point's
// sprite position (0..1 across a unit sprite centred on the object) converts to local and world
// space through the transform; the mesh updates draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Medvedya.SpriteDeformerTools
{
    public class SpritePoint
    {
        public SpritePoint(float x, float y)
        {
            spritePosition = new Vector2(x, y);
        }

        public Vector2 spritePosition { get; set; }
        public Vector2 offset2d { get; set; }
    }

    public class Edge
    {
        public SpritePoint point1;
        public SpritePoint point2;

        public Edge(SpritePoint point1, SpritePoint point2)
        {
            this.point1 = point1;
            this.point2 = point2;
        }
    }

    public abstract class SpriteDeformer : MonoBehaviour
    {
        List<SpritePoint> pointList = new List<SpritePoint>();
        List<Edge> edgeList = new List<Edge>();

        public List<SpritePoint> points { get { return pointList; } }

        public Bounds bounds { get; set; }

        public void AddPoint(SpritePoint point, bool autoOffset = false)
        {
            pointList.Add(point);
        }

        public void AddEdge(Edge e)
        {
            edgeList.Add(e);
        }

        public void ClearPoints()
        {
            pointList.Clear();
        }

        public void ClearEdges()
        {
            edgeList.Clear();
        }

        public Vector2 SpritePositionToLocal(Vector2 spritePosition)
        {
            return spritePosition - new Vector2(0.5f, 0.5f);
        }

        public Vector3 SpritePositionToGlobal(Vector2 spritePosition)
        {
            return transform.TransformPoint(SpritePositionToLocal(spritePosition));
        }

        public void UpdateMeshImmediate()
        {
        }
    }

    public class SpriteDeformerAnimation : SpriteDeformer
    {
        List<SpritePoint> notAnimatedPointList = new List<SpritePoint>();

        public List<SpritePoint> notAnimatedPoints { get { return notAnimatedPointList; } }

        public void UpdateMeshOffset()
        {
        }
    }
}
