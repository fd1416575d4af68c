/*
 * A PlayingManager that boots the playing scene straight into a room already placed in it. When
 * needEnter is set, LoadStageAsset loads the dungeon and enemy assets for stageProgress. OnLoad
 * then builds a one-room RoomData with the ticked neighbours, opens its entrances and enters at a
 * door or the centre. OnLoad removes the scene's CameraManager before the base load and finally
 * destroys the Player the scene started with.
 */
using UnityEngine;

namespace Alvimex.KdDebug
{
    // PlayingScene内で完結するデバッグ系
    [DefaultExecutionOrder(-2)] // 元クラスより先に実行したい
    public class PlayingManagerDebug : PlayingManager
    {
        [SerializeField] private int stageProgress;
        [SerializeField] private bool needEnter;
        [SerializeField] private bool n, e, s, w;

        //ルーム単体テスト用
        [SerializeField] private int playerEnterDir = -1;

        [SerializeField] private bool isPlayerInvinsible;
        [SerializeField] private int stageNo;
        protected override void LoadStageAsset()
        {
            base.LoadStageAsset();

            if (needEnter)
            {
                GameManager.Inst.StageNo = stageNo;
                int p = stageProgress;
                // Keys are the type name plus the progress number, e.g. stageProgress 2 loads
                // DungeonScriptableObject2; OnLoad reads them back with the same keys.
                AssetManager.Load<DungeonScriptableObject>(nameof(DungeonScriptableObject) + p);
                AssetManager.Load<EnemyScriptableObject>(nameof(EnemyScriptableObject) + p);

                StageStatus.Current.stageProgress = p;
            }
        }

        protected override void OnLoad()
        {
            // Taken before base.OnLoad, because its position and GameObject are needed at the end.
            var p = FindObjectOfType<Player>(true);
            DestroyImmediate(FindObjectOfType<CameraManager>(true).gameObject);

            base.OnLoad();

            if (needEnter)
            {
                EnemySO = AssetManager.Get<EnemyScriptableObject>(nameof(EnemyScriptableObject) + stageProgress);
            }


            // PlayingManagerでデバッグ用ルームが最初にロードされてるのでFind
            Room = FindObjectOfType<RoomBase>(false);

            if (Room is StageRoom stageRoom && needEnter)
            {
                DungeonAsset = AssetManager.Get<DungeonScriptableObject>(nameof(DungeonScriptableObject) + stageProgress);
                MakeEntrance(DungeonAsset.entrance);

                // 簡易データ作成
                var roomData = new RoomData(1, 1);
                // The room sits at (1,1), so each neighbour is one step away in its direction.
                if (n) roomData.neighbors[0] = new RoomData(1, 0); // 0=北
                if (e) roomData.neighbors[1] = new RoomData(2, 1); // 1=東
                if (s) roomData.neighbors[2] = new RoomData(1, 2); // 2=南
                if (w) roomData.neighbors[3] = new RoomData(0, 1); // 3=西
                stageRoom.Init(roomData, entranceAsset);

                // エントランス開ける
                foreach (var entrance in entranceAsset.entrances) entrance.OpenSoon();

                // playerEnterDirが0~3の時はその方向への扉から入る
                if (playerEnterDir >= 0)
                    stageRoom.EnterFromEntrance(playerEnterDir);
                else
                    // 普通のデバッグ用に部屋やスキル増やしたいだけなら中央で
                    stageRoom.EnterCenter();
            }

            // Roomは読み込めるけどPlayerは開始位置が設定されてないので場所調整
            if (playerEnterDir < 0)
            {
                // With no entry door chosen, the loaded player takes the position of the player
                // placed in the scene.
                Player.Move(p.transform.position);
            }

            if (isPlayerInvinsible)
            {
                Player.ToggleDebugInvincible();
            }

            //再度ロードするとスキルが消えるのでこれ対策で元始まりのPlayerを消す
            Destroy(p.gameObject);
        }
    }
}
