/*
 * Builds a quad mesh from four serialized local-space points, tinted with the Graphic color, so
 * the shape both draws and receives raycasts; a RectTransform size change marks the vertices dirty
 * so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    /// <summary>
    /// 任意の座標でレイキャスト用の四角形を描画(見える四角形でもある)
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public class PolygonRect : Graphic
    {
        [SerializeField] Vector2[] poionts;

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            AddVert(vh, poionts[0]);
            AddVert(vh, poionts[1]);
            AddVert(vh, poionts[2]);
            AddVert(vh, poionts[3]);

            // The first four points are used as given, not scaled to the rect; triangles 0-1-2 and
            // 0-2-3 fan from point 0, so the points must follow the outline in order.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(0, 2, 3);
        }

        void AddVert(VertexHelper vh, Vector2 pos)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = pos;
            v.color = color;
            vh.AddVert(v);
        }
    }
}
