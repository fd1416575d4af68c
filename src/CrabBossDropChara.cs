/*
 * On start, moves up one parent level and sets its x position to 0. On its first collision it
 * makes its rigidbody kinematic and plays landEffect one unit left of itself; when
 * fukidshiPointChara is set, it calls ShowParallel on it 2.5 seconds later.
 */
using DG.Tweening;
using UnityEngine;

namespace Alvimex
{
	public class CrabBossDropChara : MonoBehaviour
	{
		[SerializeField]
		EffectDefine landEffect = default;
		[SerializeField]
		FukidashiPoint fukidshiPointChara = default;

		bool isLand;

		void Start()
		{
			this.transform.SetParent(this.transform.parent.parent);
			this.transform.SetPositionX(0);
		}

		void OnCollisionEnter(Collision col)
		{
			if (this.isLand)
			{
				return;
			}
			this.isLand = true;
			this.GetComponent<Rigidbody>().isKinematic = true;
			this.landEffect.Play(this.transform.position - Vector3.right, Vector3.forward);
			if (this.fukidshiPointChara != null)
			{
				this.InvokeDelayTime(2.5f, () =>
				{
					this.fukidshiPointChara.ShowParallel("M_ShopBattleEnd", Consts.fukidashiDuration);
				});
			}
		}
	}
}
