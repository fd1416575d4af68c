/*
 * Game-wide constants and tuning values read by the rest of the program. They cover shader
 * property ids, screen and input defaults, player and boss numbers, dungeon generation limits,
 * experience and price tables, and direction vector tables. Most members are const or static
 * readonly. The arrays are still public, so their elements can be changed at runtime.
 */
using UnityEngine;

namespace Alvimex
{
    public static class Consts
    {
        /// <summary>
        /// Matches the literal offset of 20 that BossPlayData uses for mid-boss flag bits. It is
        /// kept above the 12 stage bits that maxStage 5 needs.
        /// </summary>
        public const int midBossIndex = 20;

        // FPS上限
        public static int[] fpsLimits = new[] {30, 60, 90, 120, 144, -1};

        /// <summary>
        /// Property ids are resolved once at class load, so materials can be set by int id instead
        /// of by name string on every call.
        /// </summary>
        public static readonly int baseColorId = Shader.PropertyToID("_BaseColor");
        public static readonly int emissionColorId  = Shader.PropertyToID("_EmissionColor");
        public static readonly int emissionPowerId = Shader.PropertyToID("_EmissionPower");
        public static readonly int fogColorId = Shader.PropertyToID("_FogColor");
        public static readonly int powerId = Shader.PropertyToID("_Power");
        
        /// <summary>
        /// Reference resolution is 1920x1080, a 16:9 size that is also the last entry of
        /// resolutionSet.
        /// </summary>
        public static readonly int screenWidth = 1920;
        public static readonly int screenHeight = 1080;
        public static readonly float fadeDuration = 0.15f;
        public static readonly int scrollSpeed = 1000;

        // 感度
        public static readonly int defaultSensitivity = 2;

        // デッドゾーン
        public static readonly int defaultDeadZoneL = 10;
        public static readonly int defaultDeadZoneR = 20;
        /// <summary>
        /// Upper limits for the sensitivity and dead zone settings; the defaults above lie well
        /// inside them.
        /// </summary>
        public static readonly int sensitivityMax = 92;
        public static readonly int deadZoneMax = 90;

        // プレイヤーのダメージ後の無敵タイム
        public static readonly float damagedInvincibleTime = 1.3f;

        // プレイヤーのHP最大値
        public static readonly int maxHp = 10;
        public static readonly int maxInstantHp = 10;

        // プレイヤーの初期HP
        public static readonly int defaultMaxHp = 5;
        public static readonly int defaultMaxHpEasy = 6;

        // 敵を倒したときの一瞬のスロー時間
        public static readonly float enemyDeadHitStopDuration = 0.09f;

        // オブジェクトを倒したときの一瞬のスロー時間
        public static readonly float objectDeadHitStopDuration = 0.051f;

        // パリイによるスロー時間
        public static readonly float parryHitStopDuration = 0.09f;

        /// <summary>
        /// Named as the HP multiplier for the strong boss variant.
        /// </summary>
        public static readonly float strongBossHpMulti = 1.5f;

        // プレイヤーの通常の高さ
        public static readonly float defaultYPlane = 0.65f;

        // プレイヤーの低い高さ(車に乗ってる時)
        public static readonly float defaultYPlaneLow = 0.5f;

        // セリフ表示時間
        public static readonly float fukidashiDuration = 3.0f;

        // 最大ステージ番号
        public static readonly int maxStage = 5;

        // イベント創出確率
        public static readonly int eventPercent = 50;

        // 障害物のランダム範囲
        public static readonly int obstacleRandomRange = 1;

        // バトルルーム数
        public static readonly int battleRoomMax = 10;

        // ボスのいる部屋までのスタート地点からの距離
        public static readonly int minBossRoomDistance = 5;

        public static readonly int homeRevivableHp = 100;
        
        public static readonly int arenaRooms = 10;

        public static readonly int highSpeedClearTime = 1200;

        /// <summary>
        /// Control scheme names are stored as plain strings for comparison.
        /// </summary>
        public static readonly string gamepadScheme = "Gamepad";
        public static readonly string keyboardScheme = "Keyboard&Mouse";
        ///////////////// ガチャ /////////////

        public static int[] levelExps = new[]
        {
            50, 70, 100, 150, 200, 300, 450, 600, 800, 1000
        };

        /// <summary>
        /// Highest rarity index. Both price tables have 10 entries, indices 0 to 9, so a rarity
        /// from 0 up to this value indexes them directly.
        /// </summary>
        public static int maxRare = 9;

        /// <summary>
        /// Gun price by rarity index: rarity 0 costs 30, and each step adds 5, up to 75 at rarity
        /// 9.
        /// </summary>
        public static int[] gunRarePrices = new[]
        {
            30, 35, 40, 45, 50, 55, 60, 65, 70, 75
        };

        /// <summary>
        /// Gear price by rarity index, rising from 20 to 50 over the same ten steps.
        /// </summary>
        public static int[] gearRarePrices = new[]
        {
            20, 23, 27, 30, 34, 37, 40, 43, 47, 50
        };
        
        /// <summary>
        /// Treasure outcome weights. Money has its own, much larger weight for Easy (500 against
        /// 50).
        /// </summary>
        public static readonly int treasureHp1Rate = 15; 
        public static readonly int treasureHp2Rate = 7; 
        public static readonly int treasureSkillRate = 5; 
        public static readonly int treasureGunRate = 5; 
        public static readonly int treasureMoneyRate = 50; 
        public static readonly int treasureMoneyRateEasy = 500;

        /// <summary>
        /// Four horizontal directions in clockwise order from forward (+Z): forward, right, back,
        /// left on the XZ plane.
        /// </summary>
        public static readonly Vector3[] crossDirs = new Vector3[]
        {
            Vector3.forward,
            Vector3.right,
            -Vector3.forward,
            Vector3.left,
        };

        /// <summary>
        /// The same clockwise order on the XY plane: up, right, down, left.
        /// </summary>
        public static readonly Vector3[] crossDirXYs = new Vector3[]
        {
            Vector3.up,
            Vector3.right,
            Vector3.down,
            Vector3.left,
        };
        
        /// <summary>
        /// The diagonals in clockwise order starting at forward-right. Each is normalized so it has
        /// length 1 like the axis vectors.
        /// </summary>
        public static readonly Vector3[] xDirs = new Vector3[]
        {
            // 下のような向きにあるXの方向
            //   ▼ 　　▼
            //　　√
            //　√
            new Vector3(1, 0, 1).normalized,
            new Vector3(1, 0, -1).normalized,
            new Vector3(-1, 0, -1).normalized,
            new Vector3(-1, 0, 1).normalized,
        };

        /// <summary>
        /// カメラの矢印と同じ方向ベクトルです
        /// </summary>
        public static readonly Vector3[] dir8Vectors = new Vector3[]
        {
            Vector3.forward,
            new Vector3(1, 0, 1).normalized,
            Vector3.right,
            new Vector3(1, 0, -1).normalized,
            -Vector3.forward,
            new Vector3(-1, 0, -1).normalized,
            Vector3.left,
            new Vector3(-1, 0, 1).normalized,
        };
        
        /// <summary>
        /// Selectable 16:9 resolutions in ascending order, with the width stepping by 160 from
        /// 960x540 up to the 1920x1080 reference size.
        /// </summary>
        public static readonly Vector2Int[] resolutionSet = new[]
        {
            new Vector2Int(960,540),
            new Vector2Int(1120,630),
            new Vector2Int(1280,720),
            new Vector2Int(1440,810),
            new Vector2Int(1600,900),
            new Vector2Int(1760,990),
            new Vector2Int(1920,1080),
        };
    }
}
