/*
 * Draws connector bars for a map cell as a custom UI mesh. When V is set, a vertical bar hangs
 * below the middle of the rect's bottom edge; when H is set, a horizontal bar sticks out from the
 * middle of its right edge. Update polls both flags and requests a rebuild only when one changes,
 * and OnPopulateMesh then emits zero, one or two quads.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Aisle : MaskableGraphic
    {
        /// <summary>
        /// Shared by all instances: aisleH is how far the horizontal bar reaches past the right
        /// edge, and aisleV is how far the vertical bar reaches below the bottom edge.
        /// </summary>
        static float aisleH = 20f;
        static float aisleV = 18f;

        /// <summary>
        /// Half-thickness, so every bar is 12 units across.
        /// </summary>
        static float w = 6f;

        Vector3[] corners = new Vector3[4];

        public bool V { get; set; }
        public bool H { get; set; }

        bool tmpV;
        bool tmpH;

        void Update()
        {
            if (tmpV != V || tmpH != H)
            {
                tmpV = V;
                tmpH = H;
                SetVerticesDirty();
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            rectTransform.GetLocalCorners(corners);

            // Index of the horizontal bar's first vertex: 0 if no vertical bar was added, 4 if one
            // was.
            int n = 0; 
            if (V)
            {
                // With local corners (-50,-25) and (50,-25), mid is (0,-25) and the bar spans x -6
                // to 6 and y -25 to -43.
                Vector3 mid = corners[0] + (corners[3].x - corners[0].x) / 2f * Vector3.right;
                AddVert(vh, mid + Vector3.left * w);
                AddVert(vh, mid + Vector3.right * w);
                AddVert(vh, mid + Vector3.left * w + Vector3.down * aisleV);
                AddVert(vh, mid + Vector3.right * w + Vector3.down * aisleV);

                vh.AddTriangle(0, 1, 2);
                vh.AddTriangle(1, 2, 3);
                n = 4;
            }

            if (H)
            {
                // With right-edge corners (50,-25) and (50,25), mid is (50,0), giving a bar from x
                // 50 to 70 and y -6 to 6.
                Vector3 mid = corners[3] + (corners[2].y - corners[3].y) / 2f * Vector3.up;
                AddVert(vh, mid + Vector3.up * w);
                AddVert(vh, mid + Vector3.down * w);
                AddVert(vh, mid + Vector3.up * w + Vector3.right * aisleH);
                AddVert(vh, mid + Vector3.down * w + Vector3.right * aisleH);

                vh.AddTriangle(n, n + 1, n + 2);
                vh.AddTriangle(n + 1, n + 2, n + 3);
                n = 8;
            }
        }

        void AddVert(VertexHelper vh, Vector2 pos)
        {
            AddVert(vh, pos, color);
        }

        void AddVert(VertexHelper vh, Vector2 pos, Color c)
        {
            UIVertex vertex = UIVertex.simpleVert;
            vertex.position = pos;
            vertex.color = c;
            vh.AddVert(vertex);
        }
    }
}
