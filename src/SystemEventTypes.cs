/*
 * System events carry explicit values from 0 to 40 with no gaps, so each value matches the
 * member's position in the list.
 */
namespace Alvimex
{
    public enum SystemEventTypes
    {
        /// <summary>
        /// Values 0 to 9 cover title, option, pause, play and revive events, with most screens
        /// having a Start/End pair.
        /// </summary>
        TitleStart = 0,
        OptionStart = 1,
        OptionEnd = 2,
        PauseStart = 3,
        PauseEnd = 4,
        ToTitleFromPause = 5,
        PlayStart = 6,
        PlayerDead = 7,
        GameOver = 8,
        Revive = 9,

        /// <summary>
        /// Room and battle events take 10 to 14, and the difficulty Start/End pair takes 15 and 16.
        /// </summary>
        EnterRoom = 10,
        ExitRoom = 11,
        BattleRoomStart = 12,
        BattleRoomEnd = 13,
        DungeonInit = 14,

        DifficultyChangeStart = 15,
        DifficultyChangeEnd = 16,

        /// <summary>
        /// Each Start/End pair from 17 to 22 takes two neighbouring values, with the Start one
        /// smaller than its End.
        /// </summary>
        VRUseItemChangeStart = 17,
        VRUseItemChangeEnd = 18,

        OwnSkillStart = 19,
        OwnSkillEnd = 20,

        LevelUpStart = 21,
        LevelUpEnd = 22,
        SkillAdd = 23,
        SkillRemove = 24,

        /// <summary>
        /// Boss events take 25 to 27, and only BossStart has a start member.
        /// </summary>
        BossStart = 25,
        BossEnd = 26,
        MidBossEnd = 27,

        /// <summary>
        /// Gun events take 28 to 30, and map events take 31 to 35.
        /// </summary>
        GunAdd = 28,
        GunChangeMenuStart = 29,
        GunChangeMenuEnd = 30,

        MapExpandStart = 31,
        MapExpandEnd = 32,
        MapJump = 33,
        MapRefresh = 34,
        MapHide = 35,

        /// <summary>
        /// The last block runs from 36 to 40, and ChangeLanguage, at 40, is the highest value.
        /// </summary>
        ControllerChange = 36,

        ChallengeStart = 37,
        ChallengeEnd = 38,

        RefeshEnemyMark = 39,

        ChangeLanguage = 40,
    }
}
