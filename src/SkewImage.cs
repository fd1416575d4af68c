/*
 * Draws a single skewed quad from the rect's corners. It can play an opening animation in which
 * the quad unfolds from a flat line through its vertical middle to full height, while the
 * material's emission falls from emissionPower to 1. Init arms the animation, Update advances it
 * on unscaled time and marks the mesh dirty each frame, and OnPopulateMesh builds the mesh from
 * the current progress.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class SkewImage : MaskableGraphic
    {
        [SerializeField] float animDuration = 0.5f;
        [SerializeField] float emissionPower = 2f;

        bool isStartAnim;
        float tmpTime;
        Vector3[] corners = new Vector3[4];

        protected override void Awake()
        {
            base.Awake();
            if (Application.isPlaying)
            {
                // In play mode only, each instance gets its own material copy, so the SetFloat
                // calls below don't change the shared asset.
                material = new Material(material);
            }
        }

        public void Init()
        {
            isStartAnim = true;
            tmpTime = 0f;
        }

        void Update()
        {
            if (!isStartAnim) { return; }

            tmpTime += Time.unscaledDeltaTime;
            SetVerticesDirty();

            if(tmpTime >= animDuration)
            {
                // Cleared in the same frame as the last dirty mark, so the rebuild that follows
                // uses the full quad and emission 1.
                isStartAnim = false;
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            rectTransform.GetLocalCorners(corners);
            Vector3 a = corners[0];
            // The top-left corner shifts 83 units right and the bottom-right corner 98 units left.
            // For a centered 200 by 100 rect, a is (-100,-50), b is (-17,50), c is (100,50) and d
            // is (2,-50).
            Vector3 b = corners[1] + Vector3.right * 83f;
            Vector3 c = corners[2];
            Vector3 d = corners[3] - Vector3.right * 98f;

            if (isStartAnim)
            {
                // Midpoints of the left and right slanted edges, (-58.5,0) and (51,0) in that
                // example, are where the vertices start.
                Vector3 middleLeft = a + (b - a) / 2f;
                Vector3 middleRight = d + (c - d) / 2f;

                var t = tmpTime / animDuration;

                AddVert(vh, Easings.Ease(middleLeft, a, t, Ease.InOutCubic));
                AddVert(vh, Easings.Ease(middleLeft, b, t, Ease.InOutCubic));
                AddVert(vh, Easings.Ease(middleRight, c, t, Ease.InOutCubic));
                AddVert(vh, Easings.Ease(middleRight, d, t, Ease.InOutCubic));

                material.SetFloat(Consts.emissionPowerId, Mathf.Lerp(emissionPower, 1f, t));
            }
            else
            {
                AddVert(vh, a);
                AddVert(vh, b);
                AddVert(vh, c);
                AddVert(vh, d);

                material.SetFloat(Consts.emissionPowerId, 1f);
            }

            // Fans two triangles over a, b, c and d in order.
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(0, 2, 3);
        }

        void AddVert(VertexHelper vh, Vector2 pos)
        {
            UIVertex vertex = UIVertex.simpleVert;
            vertex.position = pos;
            vertex.color = color;
            vh.AddVert(vertex);
        }
    }
}
