/*
 * Adds extension helpers for Spine skeletons: slot materials, skin swaps, animation setup from
 * localized command strings, additive layers on track 1, and fitting a SkeletonGraphic's rect to
 * its mesh. Several helpers force an update or mesh rebuild themselves, so their changes show in
 * the same frame without waiting for the component's own update.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;
using Spine;
using System.Linq;

namespace Alvimex
{
    /// <summary>
    /// MySpineExtensions.
    /// </summary>
    static public class MySpineExtensions
    {
        /// <summary>
        /// スロット/マテリアルセッター.
        /// </summary>
        /// <param name="sa">sa.</param>
        /// <param name="slotName">スロット名.</param>
        /// <param name="m">マテリアル.</param>
        static public void SetSlotMaterial(this SkeletonAnimation sa, string slotName, Material m)
        {
            sa.CustomSlotMaterials[sa.Skeleton.FindSlot(slotName)] = m;
        }

        /// <summary>
        /// SkinApplier.
        /// </summary>
        /// <param name="sa">sa.</param>
        /// <param name="skin">Skin.</param>
        static public void SetSkinAndApply(this SkeletonAnimation sa, Skin skin)
        {
            sa.skeleton.SetSkin(skin);
            // Resetting slots to the setup pose makes them take the new skin's attachments. The
            // current animations are then reapplied, and LateUpdate rebuilds the mesh immediately.
            sa.skeleton.SetSlotsToSetupPose();
            sa.AnimationState.Apply(sa.Skeleton);
            sa.LateUpdate();
        }

        /// <summary>
        /// トラック予約.
        /// </summary>
        /// <returns>The track.</returns>
        /// <param name="sa">sa.</param>
        /// <param name="trackNo">トラック番号.</param>
        /// <param name="animName">アニメ名.</param>
        static public TrackEntry ReserveTrack(this SkeletonAnimation sa, int trackNo, string animName)
        {
            var track = sa.AnimationState.SetAnimation(trackNo, animName, false);
            // A track time of 10 seconds on a non-looping entry shows the end pose of any
            // animation shorter than that.
            track.TrackTime = 10f;
            return track;
        }

        /// <summary>
        /// スキンを見つける.
        /// </summary>
        /// <returns>The skin.</returns>
        /// <param name="sa">sa.</param>
        /// <param name="str">探すスキン名</param>
        static public Skin FindSkin(this SkeletonAnimation sa, string str)
        {
            // Returns null when the skeleton data has no skin with that name.
            return sa.skeleton.Data.FindSkin(str);
        }

        /// <summary>
        /// アニメ文字列キーによるアニメ設定.
        /// </summary>
        /// <param name="sa">sa.</param>
        /// <param name="key">キー.</param>
        static public void SetAnimationByAnimKey(this SkeletonAnimation sa, string key)
        {
            if (!LangManager.Inst.IsExistAnim(key)) { return; }

            // Each line is one command of comma-separated fields: a kind letter, a track number,
            // then values for that kind. Lines with an unknown kind, including empty lines, are
            // ignored.
            var commands = LangManager.Inst.GetAnimString(key).Split('\n');
            foreach (var command in commands)
            {
                // a,0,walk,true
                var p = command.Split(',');

                // アニメ追加
                if (p[0] == "a")
                {
                    float duration = 0;
                    // For "a", an optional fifth field sets the queue delay: "d" means the bubble
                    // duration, and anything else is parsed as whole seconds. For example,
                    // "a,0,walk,true,2" queues a looping walk on track 0 after 2 seconds.
                    if (p.Length == 5)
                    {
                        // dならデフォルトDuration
                        duration = p[4] == "d" ? Consts.fukidashiDuration : Parse(p[4]);
                    }

                    // The "a" and "s" kinds need at least four fields; a shorter line throws on
                    // the index. The loop flag is true only for the exact text "true".
                    sa.AnimationState.AddAnimation(Parse(p[1]), p[2], p[3] == "true", duration);
                }

                // アニメセット
                if (p[0] == "s")
                {
                    sa.AnimationState.SetAnimation(Parse(p[1]), p[2], p[3] == "true");
                }

                // 空アニメ追加
                if (p[0] == "c")
                {
                    // Queues a clear of the track with a 0.2 second mix, starting after the bubble
                    // duration.
                    sa.AnimationState.AddEmptyAnimation(Parse(p[1]), 0.2f, Consts.fukidashiDuration);
                }

                // 話してる最中のアニメ設定
                if (p[0] == "t")
                {
                    // Loops Talk on track 1 and queues an empty animation with no mix one second
                    // later, so the talk layer stops on its own.
                    sa.AnimationState.SetAnimation(1, "Talk", true);
                    sa.AnimationState.AddEmptyAnimation(1, 0f, 1);
                }
            }
        }

        static int Parse(string s)
        {
            // Invariant culture keeps parsing independent of the device locale. Non-integer text
            // such as "1.5" throws FormatException.
            return int.Parse(s,System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 加算アニメ再生.
        /// </summary>
        /// <param name="sk">sk.</param>
        /// <param name="id">加算アニメ名.</param>
        static public void SetAdditive(this SkeletonGraphic sk,string id)
        {
            // Additive animations are looked up under the "Additive/" prefix and always play on
            // track 1. An id with no match clears that track immediately.
            var addAnim = sk.Skeleton.Data.FindAnimation("Additive/"+id);
            if (addAnim != null)
            {
                sk.AnimationState.SetAnimation(1,addAnim,true);
            }
            else
            {
                sk.AnimationState.SetEmptyAnimation(1, 0.0f);
            }
        }

        /// <summary>
        /// メッシュの範囲に合わせてRectを補正する.
        /// </summary>
        /// <param name="sk">sk.</param>
        static public void SetRectByMeshBounds(this SkeletonGraphic sk)
        {
            // Update and UpdateMesh run first so that the bounds reflect the current pose.
            sk.Update();
            sk.UpdateMesh();

            bool isExist = false;
            Bounds bounds = new Bounds();
            // With several canvas renderers, the bounds are the union of each active renderer's
            // non-empty mesh; meshes are matched to renderers by index.
            if (sk.allowMultipleCanvasRenderers)
            {
                for (int i = 0; i < sk.canvasRenderers.Count; i++)
                {
                    if (sk.canvasRenderers[i].gameObject.activeSelf)
                    {
                        var mesh = sk.MeshesMultipleCanvasRenderers.Items[i];
                        if (mesh == null) { continue; }
                        if (mesh.vertexCount == 0) { continue; }

                        mesh.RecalculateBounds();
                        var b2 = mesh.bounds;
                        if (isExist)
                        {
                            bounds.Encapsulate(b2);
                        }
                        else
                        {
                            isExist = true;
                            bounds = b2;
                        }
                    }
                }

                var rect = sk.GetComponent<RectTransform>();
                // If no visible mesh is found, the size stays zero and the rect is left unchanged,
                // which avoids dividing by zero.
                if (bounds.size.x == 0 || bounds.size.y == 0)
                {
                    return;
                }

                // Uses the uniform scale that fits the mesh inside the rect; e.g. a 200 × 100 rect
                // and 50 × 50 bounds give min(4, 2) = 2. The offset then moves the scaled mesh
                // centre onto the pivot.
                float ratio = Mathf.Min(rect.GetWidth() / bounds.size.x, rect.GetHeight() / bounds.size.y);
                rect.localScale = new Vector3(ratio, ratio, ratio);
                rect.anchoredPosition = -(Vector2)(bounds.center * ratio);
            }
            else
            {
                var rect = sk.GetComponent<RectTransform>();
                // With a single renderer, the last generated mesh's bounds are used directly, with
                // the same fit and offset as above.
                Bounds b2 = sk.GetLastMesh().bounds;
                if (b2.size.x == 0 || b2.size.y == 0)
                {
                    return;
                }

                float ratio = Mathf.Min(rect.GetWidth() / b2.size.x, rect.GetHeight() / b2.size.y);
                rect.localScale = new Vector3(ratio, ratio, ratio);
                rect.anchoredPosition = -b2.center * ratio;
            }
        }
    }
}
