/*
 * Builds a debug panel at startup out of generated buttons, and its handlers edit save data, the
 * current stage status and player stats directly. Start tries to fill each button list (boss data,
 * stage bosses, random events, languages, difficulties) and sets the status texts once. A handler
 * that changes state refreshes only its own text or rebuilds its own list. Language and difficulty
 * buttons store the chosen value and then reload through TransitionManager, which rebuilds the
 * menu from the new data. Random event buttons reserve an event id on EventRoboko and may place an
 * event room next to the current room.
 */
using System;
using System.Linq;
using System.Reflection;
using Alvimex.RandomEvents;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex.KdDebug{
public class GeneralDebugMenu : MonoBehaviour{
	//全般
	[SerializeField] private Button buttonPrefab = default;
	[SerializeField] private InputField expInput = default;
	[SerializeField] private Transform bossPlayDataContent = default;
	[SerializeField] private Transform stageStatucContent = default;
	[SerializeField] private Transform randomEventContent = default;
	[SerializeField] private Transform langContent = default;
	[SerializeField] private Transform difficultyContent = default;
	[SerializeField] private Text currentExp = default;
	[SerializeField] private Text totalExp = default;
	[SerializeField] private Text playCount = default;
	[SerializeField] private Transform bossPlayDataPrefab = default;
	[SerializeField] private DebugMenu debugMenu = default;
	[SerializeField] private Text damageText = default;
	[SerializeField] private Text robokoMeetText = default;
	[SerializeField] private Text robokoReiviveText = default;
	/// <summary>
	/// Set by the first random event click and never cleared in this class, so one menu instance
	/// reserves at most one event.
	/// </summary>
	private bool isRandomEventCalled = false;
	void Start(){
		MakeBossPlayData();
		MakeStageProgress();
		MakeRandomEvent();
		MakeLang();
		MakeDifficulty();
		RefreshExp();
		RefreshRobokoMeetText();
		RefreshRobokoReviveText();
		
		playCount.text = "プレイ回数:" + SaveManager.Inst.Game.PlayCount;

		damageText.text = $"銃ダメージ: {PlayerStatus.Current.totalGunDamage}" +
		$"  / ナイフダメージ: {PlayerStatus.Current.totalKnifeDamage}" +
		$"  / ギアダメージ: {PlayerStatus.Current.totalGearDamage}" +
		$"  / 集めた金: {PlayerStatus.Current.totalGetMoney}";
	}
	private void MakeBossPlayData(){
		// Creates fifteen boss play data rows and gives each its index, 0 through 14, through
		// SetFlag.
		for(int i = 0; i < 15; i ++){
			Transform t = Instantiate(bossPlayDataPrefab,bossPlayDataContent);
			BossPlayDataDebugButton bpd = t.GetComponent<BossPlayDataDebugButton>();
			bpd.SetFlag(i);
		}
	}
	private void MakeStageProgress(){
		// Skipped when a PlayingManager exists and GameManager reports home; otherwise a missing
		// StageStatus is created in the save so the buttons below have data to read.
		if(SingletonMonoBehaviour<PlayingManager>.Exist() && SingletonMonoBehaviour<GameManager>.Inst.IsHome())
			return;
		if(StageStatus.Current == null)
			SaveManager.Inst.Game.stageStatus = new StageStatus();
		// Five buttons, one for each beatBosses entry 0 to 4, labelled with the word for key
		// "Boss{i}_Name".
		for(int i = 0; i < 5; i ++){
			Button b = Instantiate(buttonPrefab,stageStatucContent);
			// Local copy so each closure keeps its own boss index.
			int index = i;
			// Only ever turns the label red; nothing here unmarks a beaten boss, so no reset color
			// is needed.
			UnityEngine.Events.UnityAction refresh = new UnityEngine.Events.UnityAction(()=>{
				if(StageStatus.Current.beatBosses[index])
					b.GetComponentInChildren<Text>().color = Color.red;
			});
			// stageProgress is recounted from all flags, so beating bosses 0 and 3 gives 2
			// whatever the order; IsNeedReload is raised on debugMenu.
			b.onClick.AddListener(()=>{
				if(StageStatus.Current.beatBosses[index])
					return;
				StageStatus.Current.beatBosses[index] = true;
				StageStatus.Current.stageProgress = StageStatus.Current.beatBosses.Count(c => c);
				debugMenu.IsNeedReload = true;
				refresh();
			});
			b.GetComponentInChildren<Text>().text = LangManager.Inst.GetWord("Boss" + i.ToString() + "_Name");
			refresh();
		}
	}
	/// <summary>
	/// type must be a TreasureType member name, or Enum.Parse throws; the box drops at the current
	/// room's center.
	/// </summary>
	public void TreasureBox(string type){
		SingletonMonoBehaviour<DropItemSpawner>.Inst.DropTreasureBox(SingletonMonoBehaviour<PlayingManager>.Inst.Room.center,
			(TreasureType)Enum.Parse(typeof(TreasureType),type),false);
	}
	public void MakeRandomEvent(){
		//プレイ中,ホーム以外,eventRoomがないのは断念
		if(!SingletonMonoBehaviour<PlayingManager>.Exist() || SingletonMonoBehaviour<GameManager>.Inst.IsHome() || SingletonMonoBehaviour<PlayingManager>.Inst.DungeonAsset == null || SingletonMonoBehaviour<PlayingManager>.Inst.DungeonAsset.eventRoom == null)
			return;
		// One button per loaded event, labelled with its id.
		foreach(RandomEvent re in RandomEventLoader.events){
			var b = Instantiate(buttonPrefab, randomEventContent);
			var t = b.GetComponentInChildren<Text>();
			t.text = re.id.ToString();
			// A disabled button's color gives the first matching reason: green already met, then
			// blue level satisfied, then yellow Roboko dead, else magenta.
			if(StageStatus.Current.isEventRobokoDead || !RandomEventLoader.IsConditionOK(re)){
				if(RandomEventLoader.IsAlreadyMet(re))
					t.color = Color.green;
				else if(RandomEventLoader.IsLevelSatisfy(re))
					t.color = Color.blue;
				else if(StageStatus.Current.isEventRobokoDead)
					t.color = Color.yellow;
				else
					t.color = Color.magenta;
				b.interactable = false;
			}
			var tmpRe = re;
			b.onClick.AddListener(()=>{
				if(isRandomEventCalled)
					return;
				// Set before the arena and existing-room checks, so even a click that only
				// reserves an id uses up the menu's single reservation.
				isRandomEventCalled = true;
				t.color = Color.red;
				// The id is reserved before any room is built; in an arena, or when an event room
				// already exists, this is all that happens.
				EventRoboko.reserveRandomEventId = tmpRe.id;
				if(StageStatus.Current.IsArena())
					return;
				if(IsExistRandomRoom())//複数回呼ういることを防ぐ、eventRoomは生成するが
					return;
				var d = Instantiate(SingletonMonoBehaviour<PlayingManager>.Inst.DungeonAsset.eventRoom,SingletonMonoBehaviour<PlayingManager>.Inst.transform);
				// The event room takes the neighbor slot that GetActiveNeighborIndex picks, and
				// that slot's type becomes Event.
				var idx = SingletonMonoBehaviour<PlayingManager>.Inst.CurrentRoomData.GetActiveNeighborIndex();
				//GetRoom関数はstartRoom直後に存在しないNeighborがnullになりバグるので
				var eventRoomData = SingletonMonoBehaviour<PlayingManager>.Inst.CurrentRoomData.neighbors[idx];
				eventRoomData.type = RoomType.Event;
				// Reads PlayingManager's non-public entranceAsset field by reflection because Init
				// takes it as its second argument.
				var pAsset = (EntranceAsset)SingletonMonoBehaviour<PlayingManager>.Inst.GetType().GetField("entranceAsset",BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).GetValue(SingletonMonoBehaviour<PlayingManager>.Inst);
				d.Init(eventRoomData,pAsset);
				// Built inactive and linked through eventRoomData.instance.
				d.gameObject.SetActive(false);
				eventRoomData.instance = d;
				//MiniMapでのラグが怖かったので、biome分けをしてた頃に使ってた正規ルートで生成
			});
		}
	}
	/// <summary>
	/// Walks every cell between the grid's lower and upper bounds, skips null cells, and returns
	/// true on the first room typed Event.
	/// </summary>
	private bool IsExistRandomRoom(){
		RoomData[,] rooms =  SingletonMonoBehaviour<PlayingManager>.Inst.MapData.rooms;
        int maxX = rooms.GetUpperBound(0);//1次元目の上限
        int maxY = rooms.GetUpperBound(1);//2次元目の上限
        for(int x = rooms.GetLowerBound(0); x <= maxX; x++) {
            for(int y = rooms.GetLowerBound(1); y <= maxY; y++) {
                RoomData rd = rooms[x,y];
                if(rd == null)
                    continue;
                if(rd.type == RoomType.Event)
                    return true;
            }
        }
		return false;
	}
	public void ResetAchievements(){
		SingletonMonoBehaviour<AchievementManager>.Inst.ResetAchivement();
	}
	/// <summary>
	/// totalExp shows Exp and currentExp shows StockedExp.
	/// </summary>
	private void RefreshExp(){
		totalExp.text = SaveManager.Inst.Game.Exp.ToString();
		currentExp.text = SaveManager.Inst.Game.StockedExp.ToString();
	}
	public void OnClickApplyCurrentExp(){
		// Non-numeric input is logged and leaves StockedExp unchanged; the texts refresh either
		// way.
		try{
			int n = int.Parse(expInput.text);
			SaveManager.Inst.Game.StockedExp += n;
		} catch (Exception e){
			Debug.Log(e);
		}
		RefreshExp();
	}
	public void OnClickApplyTotalExp(){
		// Adds to Exp, the value shown in totalExp.
		int n = int.Parse(expInput.text);
		SaveManager.Inst.Game.Exp += n;
		RefreshExp();
	}
	public void Hp(int n){
		// Positive n heals; zero or negative n goes unchanged to HpDamage.
		if(n > 0)
			PlayerStatus.Current.HpRecovery(n);
		else
			PlayerStatus.Current.HpDamage(n);
	}
	public void Gold(int n){
		// n of zero first applies GainMoney(-999) and then GainMoney(0), so zero works as a 999
		// deduction.
		if(n == 0)
			PlayerStatus.Current.GainMoney(-999);
		PlayerStatus.Current.GainMoney(n);
	}
	public void InstantHp(int n){
		PlayerStatus.Current.InstantHp += n;
	}
	public void AddPlayCount(){
		// Increments the saved count and shows the new value, for example 4 becomes 5 and "5" is
		// displayed.
		playCount.text = "プレイ回数:" + (SaveManager.Inst.Game.PlayCount += 1).ToString();
	}
	public void RevivePlus(){
		PlayerStatus.Current.revivableHp += 1;
	}
	public void LuckyPlus(){
		StageStatus.Current.luckUpCount += 1;
		SingletonMonoBehaviour<GUIManager>.Inst.ShowLuckyCanvas();
	}
	public void EnemyInc(){
		// Increase and reduce counts exclude each other: raising one zeroes the other.
		StageStatus.Current.enemyIncreaseCount += 1;
		StageStatus.Current.enemyReduceCount = 0;
		SingletonMonoBehaviour<GUIManager>.Inst.ShowEnemyIncDecCanvas();//防衛ミッション用
		RefreshIncDec();
	}
	public void EnemyDec(){
		StageStatus.Current.enemyIncreaseCount = 0;
		StageStatus.Current.enemyReduceCount += 1;
		SingletonMonoBehaviour<GUIManager>.Inst.ShowEnemyIncDecCanvas();//防衛ミッション用
		RefreshIncDec();
	}
	private void RefreshIncDec(){
		//プライベート取るのでリフレクションでした、なにかされた時のために
		var gm = SingletonMonoBehaviour<GUIManager>.Inst;
		// Reaches GUIManager's private enemyIncDecCanvas by name, then calls SetAnim before
		// RefreshText on its EnemyIncDecCanvas.
		var obj = (GameObject)gm.GetType().GetField("enemyIncDecCanvas",BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).GetValue(gm);
		var eidc = obj.GetComponent<EnemyIncDecCanvas>();

		// SetAnimとRefreshTextを動的呼び出し
		var type = eidc.GetType();
		type.GetMethod("SetAnim", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(eidc, null);
		type.GetMethod("RefreshText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(eidc, null);

	}
	public void ReviveRoboko(){
		StageStatus.Current.isEventRobokoDead = !StageStatus.Current.isEventRobokoDead;
		RefreshRobokoReviveText();
		// The event list is rebuilt because Roboko's state decides which buttons are disabled and
		// how they are colored.
		randomEventContent.DestroyChildren();
		MakeRandomEvent();
	}
	public void ToggleRobokoMeet(){
		SaveManager.Inst.Game.hasTalkedEventRoboko = !SaveManager.Inst.Game.hasTalkedEventRoboko;
		RefreshRobokoMeetText();
	}
	private void RefreshRobokoMeetText(){
		robokoMeetText.text = "初見:" + (SaveManager.Inst.Game.hasTalkedEventRoboko ? "済" : "未");
		robokoMeetText.color = SaveManager.Inst.Game.hasTalkedEventRoboko ? Color.red : Color.black;
	}
	public void RemoveRandomEventFlag(){
		// Clears every occurred event, then rebuilds the list so the already-met colors update.
		StageStatus.Current.occuredEventIds = RandomEventIds.None;
		randomEventContent.DestroyChildren();
		MakeRandomEvent();
	}
	private void RefreshRobokoReviveText(){
		robokoReiviveText.text = "ロボ子" + (StageStatus.Current.isEventRobokoDead ? "壊" : "生");
		robokoReiviveText.color = StageStatus.Current.isEventRobokoDead ? Color.red : Color.black;
	}
	private void MakeDifficulty(){
		// One button per Difficulty; the current one is disabled, and a click saves the game data
		// and reloads after 0.5 seconds.
		foreach (Difficulty diff in Enum.GetValues(typeof(Difficulty))){
			var b = Instantiate(buttonPrefab, difficultyContent);
			b.GetComponentInChildren<Text>().text = diff.ToString();
			if(SaveManager.Inst.Game.difficulty == diff){
				b.interactable = false;
			}
			b.onClick.AddListener(()=>{
				SaveManager.Inst.Game.difficulty = diff;
				SaveManager.Inst.Save();
				SingletonMonoBehaviour<TransitionManager>.Inst.Reload(0.5f);
			});
		}
	}
	private void MakeLang(){
		// One button per language; the current one is disabled, and a click saves global data and
		// then runs LoadLang.
		foreach (Languages lang in Enum.GetValues(typeof(Languages))){
			var b = Instantiate(buttonPrefab, langContent);
			b.GetComponentInChildren<Text>().text = lang.ToString();
			if(SaveManager.Inst.Global.lang == lang){
				b.interactable = false;
			}
			b.onClick.AddListener(()=>{
				SaveManager.Inst.Global.lang = lang;
				SaveManager.Inst.SaveGlobal();
				StartCoroutine(LoadLang());
			});
		}
	}
	private System.Collections.IEnumerator LoadLang(){
		// Turns UI input off, waits frame by frame until AssetManager reports everything loaded,
		// applies the language, then reloads after 0.5 seconds.
		SingletonMonoBehaviour<InputManager>.Inst.ToggleUIInput(false);
		LangManager.Inst.LoadAsset();
		yield return new WaitUntil(()=>AssetManager.IsAllLoaded());
		LangManager.Inst.UpdateLang();
		SingletonMonoBehaviour<TransitionManager>.Inst.Reload(0.5f);
	}
}
}
