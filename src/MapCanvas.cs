/*
 * Runs the in-game minimap. Init builds one RoomUI per room from the playing manager's map data
 * and centers the view on the current room. Update then lets the player expand the map to full
 * screen, scroll it, and pick an entered room either to close on or to jump to. Three flags gate
 * input: isInputEnabled, which battles, death, hiding and jumps clear; isExpanding, set while a
 * resize animation runs; and isExpand, set while the map is full screen. System events received
 * through OnTrigger while the component is enabled refresh rooms, recenter the view, fade the map
 * around battles and spawn a help prompt once.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Alvimex
{
    public class MapCanvas : MonoBehaviour, IObserver<SystemEventData>
    {
        [SerializeField] RoomUI roomUIPRefab;
        [SerializeField] RectTransform content;
        [SerializeField] RectTransform mask;
        [SerializeField] Image maskImage;
        [SerializeField] float maskAlpha;
        [SerializeField] float expandMaskAlpha;
        [SerializeField] GameObject mapCursor;
        [SerializeField] float cursorSpeed = 800;
        [SerializeField] float expandDuration;
        [SerializeField] GameObject keyTextPrefab;
        [SerializeField] GameObject explainPrefab;

        RoomUI[] roomUIs;

        [Header("Jump")]
        [SerializeField] UISquareInline inline;
        [SerializeField] AudioClip submitClip;
        [SerializeField] AudioClip[] footstepCilps;
        [SerializeField] Waiter footstepWait;
        [SerializeField] float jumpExpandDuration;
        [SerializeField] float fadeInDuration;
        [SerializeField] float fadeOutDuration;

        Canvas canvas;
        CanvasGroup canvasGroup;
        /// <summary>
        /// Target size of both mask and content when expanded: the full reference screen.
        /// </summary>
        readonly Vector2 expandSize = new Vector2(Consts.screenWidth, Consts.screenHeight);
        Vector2 defaultMaskSize;
        Tweener centering;
        Tweener fadeIn;
        Tweener fadeOut;

        bool isExpand;
        bool isExpanding;
        bool isInputEnabled;
        /// <summary>
        /// Captured at expand time and read by IsMapButtonPressed.
        /// </summary>
        bool isMapAndDpadSame;

        GameObject keyText;
        RectTransform explainTextRect;

        /// <summary>
        /// Counts finished battles; the help prompt is spawned only when this reaches exactly 2.
        /// </summary>
        int battleCount;

        /// <summary>
        /// Sorting order used while expanded; Awake saves the canvas's own order, and EndExpand
        /// restores it.
        /// </summary>
        const int expandSortOrder = 17;
        int defaultSortOrder;

        void Awake()
        {
            canvas = GetComponent<Canvas>();
            defaultSortOrder = canvas.sortingOrder;
            // Hidden until Init builds the rooms, since Update does nothing while the canvas is
            // disabled.
            canvas.enabled = false;
            canvasGroup = GetComponent<CanvasGroup>();
            defaultMaskSize = mask.sizeDelta;
        }

        public void Init()
        {
            isInputEnabled = true;
            canvas.enabled = true;

            // Both fades are built once, paused and never auto-killed, so OnTrigger can Restart
            // them on every battle. SetUpdate(true) runs them on unscaled time, and SetLink ends
            // them with this object.
            fadeIn = canvasGroup.DOFade(1f, 0.2f).SetUpdate(true).SetLink(gameObject).SetAutoKill(false).Pause();
            fadeOut = canvasGroup.DOFade(0f, 0.2f).SetUpdate(true).SetLink(gameObject).SetAutoKill(false).Pause();

            var data = SingletonMonoBehaviour<PlayingManager>.Inst.MapData;
            // One slot is filled per non-null cell, scanning row by row, so roomNum must equal the
            // number of non-null cells.
            roomUIs = new RoomUI[data.roomNum];
            var index = 0;
            for (int i = 0; i < data.rooms.GetLength(0); i++)
            {
                for (int j = 0; j < data.rooms.GetLength(1); j++)
                {
                    var roomData = data.rooms[i, j];
                    if (roomData != null)
                    {
                        var obj = Instantiate(roomUIPRefab, content);
                        roomUIs[index++] = obj;
                        obj.RoomData = roomData;
                        obj.Init();
                    }
                }
            }

            RefreshRooms();
            Centerlize(false);
        }

        void Update()
        {
            // Nothing reacts while the map is hidden, input is blocked, a scene transition is
            // running or the mask is still resizing.
            if (!canvas.enabled || !isInputEnabled || SingletonMonoBehaviour<TransitionManager>.Inst.IsTransition || isExpanding)
                return;

            if (SingletonMonoBehaviour<InputManager>.Inst.Map.WasPressedThisFrameAndEnabled() && !isExpand)
            {
                StartCoroutine(StartExpand());
            }
            else if (isExpand)
            {
                Scroll();
                var selectedRoom = SelectRoomUI();
                // Only rooms already entered can be confirmed. Confirming the current room just
                // closes the map, and any other entered room triggers a jump.
                if (selectedRoom != null && selectedRoom.RoomData.isEntered)
                {
                    if (SingletonMonoBehaviour<InputManager>.Inst.Select.WasPressedThisFrameAndEnabled() || SingletonMonoBehaviour<InputManager>.Inst.Click.WasReleasedThisFrameAndEnabled())
                    {
                        if (selectedRoom.RoomData == SingletonMonoBehaviour<PlayingManager>.Inst.CurrentRoomData)
                        {
                            StartCoroutine(EndExpand());
                        }
                        else
                        {
                            StartCoroutine(Jump(selectedRoom));
                        }
                    }
                    else if (SingletonMonoBehaviour<InputManager>.Inst.Cancel.WasPressedThisFrameAndEnabled() || IsMapButtonPressed())
                    {
                        StartCoroutine(EndExpand());
                    }
                }
                else if (SingletonMonoBehaviour<InputManager>.Inst.Cancel.WasPressedThisFrameAndEnabled() || IsMapButtonPressed())
                {
                    StartCoroutine(EndExpand());
                }
            }
        }

        bool IsMapButtonPressed()
        {
            // When a controller is in use and Map is bound to the D-pad, Map presses are ignored
            // here, so a D-pad press does not also close the expanded map.
            if (SingletonMonoBehaviour<InputManager>.Inst.UsingController && isMapAndDpadSame) { return false; }

            return SingletonMonoBehaviour<InputManager>.Inst.Map.WasPressedThisFrameAndEnabled();
        }

        IEnumerator Jump(RoomUI targetRoom)
        {
            isInputEnabled = false;

            SingletonMonoBehaviour<PlayingManager>.Inst.Player.Movement.StopMovementNoInertia();
            SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(submitClip);

            // Read before Move changes the current room, so the view can start from the old room
            // and scroll to the new one at the end.
            Vector2 tmpPos = GetCurrentRoomUI().GetPos();

            StartCoroutine(targetRoom.OutLineAnim());

            // Once set, OnTrigger never spawns the help prompt.
            SaveManager.Inst.Game.hasJumpedMap = true;

            yield return SingletonMonoBehaviour<ScreenEffect>.Inst.FadeOut(fadeInDuration, null);
            StartCoroutine(PlayFootStep());
            KdSubject.Trigger(new SystemEventData(SystemEventTypes.MapJump));

            SingletonMonoBehaviour<PlayingManager>.Inst.Move(targetRoom.RoomData, true);
            // Swaps in the jump duration only for this collapse and restores the configured value
            // afterwards.
            var tmp = expandDuration;
            expandDuration = jumpExpandDuration;
            yield return StartCoroutine(EndExpand());
            expandDuration = tmp;

            DestroyKetTexts();

            SingletonMonoBehaviour<ScreenEffect>.Inst.FadeReset(fadeOutDuration, null);
            // Snaps content to the old room using the same formula as Centerlize, then
            // Centerlize(true) animates to the new current room over 1 s.
            content.anchoredPosition = -tmpPos + new Vector2(content.GetWidth() / 2f, -content.GetHeight() / 2f);
            Centerlize(true);

            isInputEnabled = true;
        }

        IEnumerator PlayFootStep()
        {
            for (int i = 0; i < 3; i++)
            {
                SingletonMonoBehaviour<SoundManager>.Inst.PlayOneShot(footstepCilps.PickRandom());
                // Each of the three clips is followed by the same real-time wait.
                yield return footstepWait.RealWait;
            }
        }

        void Scroll()
        {
            Vector2 tmpPos = content.anchoredPosition;
            Vector2 nav = SingletonMonoBehaviour<InputManager>.Inst.Navigate.ReadValue<Vector2>();
            // Content moves against the input, so the view pans in the input direction. With input
            // x of 1, speed 800 and a 0.016 s frame, content shifts 12.8 units left.
            tmpPos.x -= nav.x * cursorSpeed * Time.unscaledDeltaTime;
            tmpPos.y -= nav.y * cursorSpeed * Time.unscaledDeltaTime;
            content.anchoredPosition = tmpPos;
        }

        RoomUI SelectRoomUI()
        {
            RoomUI selectedRoom = null;
            // With a controller, the fixed screen center acts as the pointer, matching the map
            // cursor shown in StartExpand; otherwise the pointer's screen position is used.
            Vector2 point = SingletonMonoBehaviour<InputManager>.Inst.UsingController ? 
                new Vector2(Screen.width, Screen.height) / 2f : SingletonMonoBehaviour<InputManager>.Inst.Point.ReadValue<Vector2>();
            foreach (var roomUI in roomUIs)
            {
                // Every hover is cleared first. If several entered rooms contain the point, the
                // last one in array order stays hovered and is returned.
                roomUI.ToggleHover(false);
                if (roomUI.RoomData.isEntered && roomUI.IsInside(point))
                {
                    roomUI.ToggleHover(true);
                    selectedRoom = roomUI;
                }
            }
            return selectedRoom;
        }

        void RefreshRooms()
        {
            foreach (var roomUI in roomUIs)
            {
                roomUI.Refresh();
            }
        }

        void Centerlize(bool needScrollAnim)
        {
            // Kills any running scroll tween so a new centering never fights an older one.
            if (centering != null)
            {
                centering.Kill();
                centering = null;
            }
            var targetRoomUI = GetCurrentRoomUI();
            if (needScrollAnim)
            {
                // Places the room's position at the content's center. With content 400 by 300 and
                // room position (100,-50), the target is (-100,50)+(200,-150) = (100,-100).
                centering = content.DOAnchorPos(-targetRoomUI.GetPos()
                                   + new Vector2(content.GetWidth() / 2f, -content.GetHeight() / 2f), 1f).SetLink(gameObject);
            }
            else
            {
                content.anchoredPosition = -targetRoomUI.GetPos()
                                   + new Vector2(content.GetWidth() / 2f, -content.GetHeight() / 2f);
            }
        }

        RoomUI GetCurrentRoomUI()
        {
            // Compares each RoomData with the current room using ==, and returns null if none
            // matches.
            foreach (var roomUI in roomUIs)
            {
                if (roomUI.RoomData == SingletonMonoBehaviour<PlayingManager>.Inst.CurrentRoomData)
                {
                    return roomUI;
                }
            }
            return null;
        }

        IEnumerator StartExpand()
        {
            KdSubject.Trigger<SystemEventData>(new SystemEventData(SystemEventTypes.MapExpandStart));
            // Sampled once per expand, so a binding change while the map is open takes effect on
            // the next expand.
            isMapAndDpadSame = SingletonMonoBehaviour<InputManager>.Inst.Map.IsDpadBinding();
            isExpand = true;
            canvas.sortingOrder = expandSortOrder;
            SingletonMonoBehaviour<InputManager>.Inst.ActivateMenu(canvasGroup);
            yield return StartCoroutine(ToggleExpand(true));
            // The help text exists only after the second battle without any jump; it is placed
            // just above the first visible room.
            if (explainTextRect != null)
            {
                explainTextRect.gameObject.SetActive(true);
                explainTextRect.SetAnchoredPositionY(GetTopRoomY());
            }
            inline.enabled = false;
            // The cursor is shown only for controllers, and OnTrigger updates it if the device
            // changes while expanded.
            mapCursor.SetActive(SingletonMonoBehaviour<InputManager>.Inst.UsingController);
        }

        IEnumerator EndExpand()
        {
            isExpand = false;
            canvas.sortingOrder = defaultSortOrder;
            mapCursor.SetActive(false);
            if (explainTextRect != null)
            {
                explainTextRect.gameObject.SetActive(false);
            }
            foreach (var roomUI in roomUIs)
            {
                // Hover state is reset before shrinking, so the small map marks the current room
                // again.
                roomUI.SetCurrentRoomHover();
            }
            inline.enabled = true;
            yield return StartCoroutine(ToggleExpand(false));

            // Menu input is released only after the shrink animation completes.
            SingletonMonoBehaviour<InputManager>.Inst.DeactivateMenu();
            KdSubject.Trigger<SystemEventData>(new SystemEventData(SystemEventTypes.MapExpandEnd));
        }

        IEnumerator ToggleExpand(bool toggle)
        {
            // Blocks Update for the whole animation, so no expand, close or jump can start
            // mid-resize.
            isExpanding = true;
            float tmpTime = 0f;
            // Starts from the content size; both sizes are set to the same value every frame, so
            // mask and content stay matched.
            var startMaskSize = content.sizeDelta;
            var endMaskSize = toggle ? expandSize : defaultMaskSize;
            var startMaskPos = mask.anchoredPosition;
            var endMaskPos = toggle ? Vector2.zero : new Vector2(-20f, -20f);

            var startAlpha = toggle ? maskAlpha : expandMaskAlpha;
            var endAlpha = toggle ? expandMaskAlpha : maskAlpha;

            // With an expandDuration of 0 the body never runs, and size, position and alpha stay
            // unchanged.
            while (tmpTime < expandDuration)
            {
                tmpTime += Time.unscaledDeltaTime;
                var r = tmpTime / expandDuration;
                mask.sizeDelta = content.sizeDelta = Easings.Ease(startMaskSize, endMaskSize, r, Ease.OutCubic);
                // Recentering each frame keeps the current room in the middle while the content
                // resizes.
                Centerlize(false);
                mask.anchoredPosition = Easings.Ease(startMaskPos, endMaskPos, r, Ease.OutCubic);
                var c = Color.black;
                // Mathf.Lerp clamps r, so alpha ends exactly at endAlpha even when the last frame
                // overshoots.
                c.a = Mathf.Lerp(startAlpha, endAlpha, r);
                maskImage.color = c;
                yield return null;
            }

            isExpanding = false;
        }

        float GetTopRoomY()
        {
            foreach (var r in roomUIs)
            {
                if (r != null && r.IsVisible())
                {
                    // Uses the first visible room in array order. For example, a room at y -200
                    // with content at y 50 gives -70, which is clamped to the maximum of -80.
                    return Mathf.Clamp(r.GetComponent<RectTransform>().anchoredPosition.y + content.anchoredPosition.y + 80f, -1000f, -80f);
                }
            }
            return -80f;
        }

        void DestroyKetTexts()
        {
            if (explainTextRect != null) { Destroy(explainTextRect.gameObject); explainTextRect = null; }
            if (keyText != null) { Destroy(keyText.gameObject); keyText = null; }
        }

        public void OnTrigger(SystemEventData eventData)
        {
            switch (eventData.eventType)
            {
                case SystemEventTypes.BattleRoomStart:
                    // The map is faded out and locked during battle rooms.
                    isInputEnabled = false;
                    fadeOut.Restart();
                    break;
                case SystemEventTypes.BattleRoomEnd:
                    isInputEnabled = true;
                    fadeIn.Restart();
                    // Counted after every battle end, so the prompt below is created at most once,
                    // on the second.
                    battleCount++;
                    if (!SaveManager.Inst.Game.hasJumpedMap && battleCount == 2)
                    {
                        explainTextRect = Instantiate(explainPrefab, transform).GetComponent<RectTransform>();
                        keyText = Instantiate(keyTextPrefab, transform);
                    }
                    break;
                case SystemEventTypes.EnterRoom:
                    RefreshRooms();
                    Centerlize(true);
                    break;
                case SystemEventTypes.MapRefresh:
                    RefreshRooms();
                    break;
                case SystemEventTypes.PlayerDead:
                    isInputEnabled = false;
                    // Hidden instantly rather than faded; input stays off until a later
                    // BattleRoomEnd re-enables it and fades the map back in.
                    canvasGroup.alpha = 0f;
                    break;
                case SystemEventTypes.MapHide:
                    isInputEnabled = false;
                    canvasGroup.alpha = 0f;
                    break;
                case SystemEventTypes.ControllerChange:
                    if (isExpand) mapCursor.SetActive(SingletonMonoBehaviour<InputManager>.Inst.UsingController);
                    break;
            }
        }

        protected virtual void OnEnable()
        {
            // Receives system events only while enabled.
            KdSubject.AddListener(this);
        }

        protected virtual void OnDisable()
        {
            KdSubject.RemoveListener(this);
        }
    }
}
