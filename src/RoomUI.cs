/*
 * Draws one room cell of the map: its grid position, an icon chosen from the room's state, its
 * connecting aisles and its hover outline. Init must run after RoomData is set and before GetPos,
 * because it computes the anchored position and the stored center. Refresh reads RoomData,
 * PlayingManager and StageStatus to pick the icon, background and visibility. Callers use
 * IsInside, GetDistance and IsVisible to hit-test cells, and ToggleHover or OutLineAnim to
 * highlight one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Alvimex
{
    public class RoomUI : MonoBehaviour
    {
        public RoomData RoomData { get; set; }
        
        /// <summary>
        /// Indexed by casting the Icon enum, so the array order must match that enum.
        /// </summary>
        [SerializeField] private Sprite[] iconSprites;
        [SerializeField] private Sprite deadShopSprite;
        [SerializeField] private Sprite deadEventSprite;
        
        [SerializeField] private Image icon;
        [SerializeField] private Image background;
        [SerializeField] private Image blur;
        [SerializeField] private Aisle aisle;
        [SerializeField] private UISquareInline outline;

        [SerializeField] private Color hoverColor;
        /// <summary>
        /// Grey background used both for rooms not yet entered and for an unbeaten boss room.
        /// </summary>
        private static readonly Color hatenaColor = new Color(0.675f, 0.675f, 0.675f);
        [SerializeField] private Color blinkColor;
        
        private CanvasGroup canvasGroup;
        private RectTransform rt;
        private RectTransform iconRt;
        
        private Vector3 center;
        /// <summary>
        /// Gaps in pixels between cells, horizontal and vertical, used by Init.
        /// </summary>
        private static readonly int aisleH = 20;
        private static readonly int aisleV = 18;
        
        private enum Icon{
            Player, Hatena, Shop, Boss, Goal, Hp, Gun, Skill, Event, Gold
        }
        
        private void Awake(){
            rt = GetComponent<RectTransform>();
            iconRt = icon.GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Init()
        {
            // Each column adds one cell width plus one fewer aisle than its index; e.g. width 60
            // and x = 2 give 2*60 + 1*20 = 140, while x = 0 gives -20. Rows grow downward, so y is
            // negated.
            rt.anchoredPosition = new Vector2(RoomData.x * rt.GetWidth() + (RoomData.x - 1) * aisleH,
                -(RoomData.y * rt.GetHeight() + (RoomData.y - 1) * aisleV));
            // Center of the cell in anchored coordinates; Y is subtracted because rows extend
            // downward.
            center = rt.anchoredPosition + new Vector2(rt.GetWidth()/2f, -rt.GetHeight()/2f);
        }
        
        public void Refresh()
        {
            icon.enabled = true;
            background.color = Color.black;
            // Checks are ordered by priority: current room, boss, unentered, shop, event, then
            // items. Only the first match sets the icon.
            if (IsCurrentRoom()){
                icon.sprite = iconSprites[(int)Icon.Player];
            }else if (RoomData.type == RoomType.Boss){
                // The boss counts as beaten once any boss room on the whole map has been entered;
                // after that this cell shows the goal icon.
                if (!IsBossBeated()){
                    background.color = hatenaColor;
                    icon.sprite = iconSprites[(int)Icon.Boss];
                }
                else{
                    icon.sprite = iconSprites[(int)Icon.Goal];
                }
            }else if (IsHatena()){
                icon.sprite = iconSprites[(int)Icon.Hatena];
                background.color = hatenaColor;
            }
            else if (RoomData.type == RoomType.Shop){
                if (StageStatus.Current.isShopChanDead){
                    icon.sprite = deadShopSprite;
                }else{
                    icon.sprite = iconSprites[(int)Icon.Shop];
                }
            }
            else if (RoomData.type == RoomType.Event){
                if (StageStatus.Current.isEventRobokoDead){
                    icon.sprite = deadEventSprite;
                }else{
                    icon.sprite = iconSprites[(int)Icon.Event];
                }
            }
            else{
                // Ordinary rooms show an icon only while they still hold an item with a known
                // icon; otherwise the icon is hidden.
                if (RoomData.instance.IsRemainItem()){
                    int n = GetItemSpriteIndex();
                    if (n != -1){
                        icon.sprite = iconSprites[n];
                    }
                    else{
                        icon.enabled = false;
                    }
                }
                else{
                    icon.enabled = false;
                }
            }

            if (icon.enabled){
                // Resized to the sprite's native size, because sprites of different sizes share
                // this one Image.
                icon.SetNativeSize();
            }
            
            // A room stays invisible until RoomData reports a neighbour as entered.
            canvasGroup.alpha = RoomData.IsNeighborEntered() ? 1 : 0;

            // Each cell draws only its east and south aisles, so every link between cells is drawn
            // once. An aisle appears when either end has been entered.
            aisle.H = RoomData.neighbors[(int)DirCross.E] != null && (RoomData.isEntered || RoomData.neighbors[(int)DirCross.E].isEntered);
            aisle.V = RoomData.neighbors[(int)DirCross.S] != null && (RoomData.isEntered || RoomData.neighbors[(int)DirCross.S].isEntered);
            
            SetCurrentRoomHover();
        }
        
        private int GetItemSpriteIndex()
        {
            // Dropped items come first, and the first gun, skill or HP drop in the list decides
            // the icon.
            var items = RoomData.instance.GetDropItems();
            if (items != null){
                foreach (var drop in items){
                    switch (drop)
                    {
                        case DropGun:
                            return (int)Icon.Gun;
                        case DropSkill:
                            return (int)Icon.Skill;
                        case DropHp:
                            return (int)Icon.Hp;
                    }
                }
            }

            // Without such a drop, an unopened treasure's type picks the icon; all HP treasure
            // sizes share the HP icon.
            if (RoomData.instance.IsExistNotOpenedTreasure){
                var ts = RoomData.instance.ExistTreasureType;
                switch (ts){
                    case TreasureType.Money: return (int)Icon.Gold;
                    case TreasureType.Gun: return (int)Icon.Gun;
                    case TreasureType.Skill: return (int)Icon.Skill;
                    case TreasureType.Hp1:
                    case TreasureType.Hp2:
                    case TreasureType.Hp3:
                    case TreasureType.Hp5:
                        return (int)Icon.Hp;
                }
            }

            // -1 means no known item, and Refresh then hides the icon.
            return -1;
        }
        
        private bool IsHatena()
        {
            return !RoomData.isEntered;
        }
        
        public IEnumerator OutLineAnim()
        {
            // Six blink cycles of 0.04 s on and 0.04 s off take 0.48 s of real time. At the end
            // the outline is left in the hover colour.
            var wait = new WaitForSecondsRealtime(0.04f);
            blur.color = Color.clear;
            for (int i = 0; i < 6; i++){
                outline.color = blur.color = blinkColor;
                yield return wait;
                outline.color = blur.color = hoverColor;
                yield return wait;
            }
        }
        
        private bool IsBossBeated()
        {
            var rooms = PlayingManager.Inst.MapData.rooms;
            // Upper and lower bounds are read per dimension, so the scan covers the whole 2D array
            // whatever its bounds are.
            int lastX = rooms.GetUpperBound(0);
            int lastY = rooms.GetUpperBound(1);
            for (int dx = rooms.GetLowerBound(0); dx <= lastX; dx++) {
                for (int dy = rooms.GetLowerBound(1); dy <= lastY; dy++){
                    RoomData r = rooms[dx, dy];
                    if (r != null && r.type == RoomType.Boss && r.isEntered){
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsCurrentRoom()
        {
            return PlayingManager.Inst.CurrentRoomData == RoomData;
        }
        public Vector2 GetPos()
        {
            return center;
        }

        public void SetCurrentRoomHover()
        {
            ToggleHover(IsCurrentRoom());
        }

        public void ToggleHover(bool toggle)
        {
            if (toggle){
                blur.color = hoverColor;
                outline.color = hoverColor;
                // Hover draws a 3-pixel outline; the normal state uses 2 pixels.
                outline.lineWidth = 3;
            }
            else{
                blur.color = Color.clear;
                outline.lineWidth = 2;
                // Rooms not yet entered have no visible outline when not hovered.
                if (IsHatena()){
                    outline.color = Color.clear;
                }
                else{
                    outline.color = Color.white;
                }
            }
        }
        
        /// <summary>
        /// Reused by IsInside so hit-tests do not allocate a new array each call.
        /// </summary>
        private Vector3[] corners = new Vector3[4];

        public float GetDistance(Vector2 center)
        {
            // Measures from the icon's world position, not the stored anchored center.
            return Vector2.Distance(center, iconRt.position);
        }

        public bool IsVisible()
        {
            return canvasGroup.alpha > 0;
        }

        public bool IsInside(Vector2 p)
        {
            rt.GetWorldCorners(corners);
            // GetWorldCorners returns bottom-left at index 0 and top-right at index 2, so this is
            // an inclusive bounds test in world space.
            return corners[0].x <= p.x && corners[0].y <= p.y 
                                       && corners[2].x >= p.x && corners[2].y >= p.y;
        }
    }
}
