/*
 * Places arrow markers at the screen edge for enemies that are off-screen, rotated to point from
 * the player toward each enemy. Twelve Image markers are created on the first BattleRoomStart and
 * reused. LateUpdate repositions them while the canvas is enabled, and BattleRoomEnd disables the
 * canvas. DefaultExecutionOrder(10000) runs this component after scripts with a lower order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
  [DefaultExecutionOrder(10000)]
  public class EnemyMarkCanvas : MonoBehaviour, IObserver<SystemEventData>
  {
    [SerializeField]
    private Image enemyMarkPrefab;

    /// <summary>
    /// Null until the first BattleRoomStart; LateUpdate does nothing while it is null.
    /// </summary>
    private Image[] enemyMarks;
    private Canvas canvas;
    private Transform playerCenter;

    private const int maxEnemyCount = 12;

    private void Awake()
    {
      canvas = GetComponent<Canvas>();
      playerCenter = SingletonMonoBehaviour<PlayingManager>.Inst.Player.center;
    }

    private void LateUpdate()
    {
      if (!canvas.enabled || enemyMarks == null)
      {
        return;
      }
      RefreshEnemyMark();
    }

    /// <summary>
    /// 敵の位置にマーカーをつける
    /// </summary>
    private void RefreshEnemyMark()
    {
      var enemies = SingletonMonoBehaviour<PlayingManager>.Inst.Room.GetEnemies(false);
      if (enemies == null)
      {
        return;
      }

      // Enemies past the twelfth get no marker; markers at indices beyond enemies.Count keep their
      // last state.
      for (int i = 0; i < maxEnemyCount && i < enemies.Count; i++)
      {
        var e = enemies[i];
        // Inactive, dead or flagged enemies hide their marker.
        if (!enemies[i].gameObject.activeSelf || enemies[i].IsDead() || enemies[i].IsDisabledEnemyMark)
        {
          enemyMarks[i].enabled = false;
        }
        else
        {
          SetPosition(enemyMarks[i], e);
        }
      }
    }

    /// <summary>
    /// マーカーの位置調整
    /// </summary>
    /// <param name="mark"></param>
    /// <param name="enemy"></param>
    private void SetPosition(Image mark, Enemy enemy)
    {
      var screenPoint = SingletonMonoBehaviour<CameraManager>.Inst.Camera.WorldToScreenPoint(enemy.center.position);

      // 範囲内ならマーカーを非表示にする
      if (screenPoint.x >= 0 && screenPoint.x <= Screen.width && screenPoint.y >= 0 && screenPoint.y <= Screen.height)
      {
        mark.enabled = false;
        return;
      }

      // マーカーの方向を敵の方向にする
      float angle = Vector3.SignedAngle(enemy.transform.GetXZPosition() - playerCenter.GetXZPosition(), -Vector3.forward, Vector3.up);
      mark.transform.SetLocalEulerAnglesZ(angle);

      // 敵の座標を画面端の座標にする
      screenPoint = Utils.ClampPointToScreenEdge(SingletonMonoBehaviour<CameraManager>.Inst.Camera.WorldToScreenPoint(playerCenter.position), (Vector2)screenPoint);
      // Converts pixels to canvas units; for example, if Consts.screenWidth were 960 on a
      // 1920-pixel screen, a 1500-pixel point would become 750.
      mark.rectTransform.anchoredPosition = screenPoint * Consts.screenWidth / Screen.width;
      mark.enabled = true;
    }

    public virtual void OnTrigger(SystemEventData eventData)
    {
      if (eventData.eventType == SystemEventTypes.BattleRoomStart)
      {
        if (enemyMarks == null)
        {
          enemyMarks = new Image[maxEnemyCount];
          for (int i = 0; i < enemyMarks.Length; i++)
          {
            var mark = Instantiate(enemyMarkPrefab, transform);
            enemyMarks[i] = mark;
          }
        }
        for (int i = 0; i < enemyMarks.Length; i++)
        {
          enemyMarks[i].enabled = false;
        }
        canvas.enabled = true;
      }
      else if (eventData.eventType == SystemEventTypes.BattleRoomEnd)
      {
        canvas.enabled = false;
      }
      else if (eventData.eventType == SystemEventTypes.RefeshEnemyMark)
      {
        // Hides every marker and then recomputes, whether or not the canvas is enabled.
        for (int i = 0; i < enemyMarks.Length; i++)
        {
          enemyMarks[i].enabled = false;
        }
        RefreshEnemyMark();
      }
    }

    protected virtual void OnEnable()
    {
      KdSubject.AddListener(this);
    }

    protected virtual void OnDisable()
    {
      KdSubject.RemoveListener(this);
    }
  }
}
