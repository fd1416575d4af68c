/*
 * Base for the robot riders on the car boss. It holds the Spine skeleton, player, boss link and
 * difficulty flags, and gives subclasses hooks for events, init and gun setup. Death runs in three
 * steps. OnDead loops the dying animation and clears the tracks. OnDeadLastExplosion enables the
 * collider and physics and launches the body. The first ground collision after that plays the
 * landing animation and effect.
 */
namespace Alvimex
{
	using Spine;
	using Spine.Unity;
	using UnityEngine;

	public class CarRoboko : MonoBehaviour
	{
		/** Spineアニメーション */
		[SerializeField] protected SkeletonAnimation skAnim = null;

		/** 当たり判定 */
		[SerializeField] protected GameObject col;

		/** 重力ありのRidigbody */
		[SerializeField] protected Rigidbody rigid;

		[SerializeField] public Vector3 deadVelocity;
		[SerializeField] private EffectDefine deadHitGround;

		/** プレイヤー */
		protected Player player;

		/** 死んでいるか */
		protected bool isDead;

		/** 死亡後、地面に接触しているか */
		protected bool isDeadHitGround;

		/** 車ボス本体 */
		protected CarBoss carBoss;

		/** 強化版か */
		protected bool isStrong;

		/** Easy　*/
		protected bool isEasy;

		protected virtual void Awake()
		{
			// Subclasses read player in Start and Update, so it is set in Awake first.
			player = SingletonMonoBehaviour<PlayingManager>.Inst.Player;
		}

		public virtual void SetCarBoss(CarBoss carBoss, bool isStrong)
		{
			this.carBoss = carBoss;
			this.isStrong = isStrong;
			isEasy = SingletonMonoBehaviour<GameManager>.Inst.IsEasy();
		}

		protected virtual void Start()
		{
			skAnim.AnimationState.Event += OnEvent;
		}

		public virtual void OnInitEnter()
		{

		}

		public virtual void ReadyGun()
		{
		}
    
		/** プレイヤーの方向を向く*/
		protected void FaceToPlayer()
		{
			Face(player.transform.position.x > transform.position.x ? 1 : -1);
		}

		/** スタン開始 */
		public void StartStun()
		{
			skAnim.AnimationState.SetAnimation(7, "Car/Stun", false);
		}

		/** スタン終了 */
		public void EndStun()
		{
			skAnim.AnimationState.SetEmptyAnimation(7, 0);
		}

		/** 方向を設定する */
		public virtual void Face(int x)
		{
			skAnim.skeleton.ScaleX = x;
		}

		/** ユニットの向きを取得する */
		public int GetDir()
		{
			// A ScaleX of 0 reports -1.
			return skAnim.skeleton.ScaleX > 0 ? 1 : -1;
		}

		public virtual void OnDead()
		{
			isDead = true;
			// The loop starts at a random point in its first 0.5 s.
			skAnim.AnimationState.SetAnimation(0, "Car/Deading", true).TrackTime = Random.Range(0, 0.5f);
			skAnim.AnimationState.SetEmptyAnimation(1, 0);
			skAnim.AnimationState.SetEmptyAnimation(2, 0);
			skAnim.AnimationState.SetEmptyAnimation(4, 0);
			skAnim.AnimationState.SetEmptyAnimation(5, 0);
			skAnim.AnimationState.SetEmptyAnimation(6, 0);
			skAnim.AnimationState.SetEmptyAnimation(7, 0);
			skAnim.AnimationState.SetEmptyAnimation(8, 0);
		}

		public void OnDeadLastExplosion()
		{
			col.SetActive(true);
			rigid.isKinematic = false;
			// deadVelocity is scaled in place. Example: (4, 6) with rolls of 1.1 and 0.9 and car
			// direction 1 becomes (4.4, 5.4), and the body then faces -1.
			deadVelocity.x *= Random.Range(0.8f, 1.2f) * Mathf.Sign(carBoss.GetDir());
			deadVelocity.y *= Random.Range(0.8f, 1.2f);
			rigid.velocity = deadVelocity;

			Face((int)Mathf.Sign(-deadVelocity.x));
			skAnim.AnimationState.SetAnimation(0, "Car/Dead1", false);
		}

		private void OnCollisionEnter(Collision collision)
		{
			// Reacts only after death, only once, and only to the ground layer.
			if(isDead == false || isDeadHitGround
				|| collision.gameObject.layer != LayerMasks.groundLayer)
			{
				return;
			}
			isDeadHitGround = true;
			skAnim.AnimationState.SetAnimation(0, "Car/Dead2", false);

			// The effect sits one unit along the launch direction's x sign.
			deadHitGround.Play(transform.position + Vector3.right * Mathf.Sign(deadVelocity.x), Vector3.forward);
		}


		protected virtual void OnEvent(TrackEntry trackEntry, Spine.Event e)
		{
		}
	}
}
