/*
 * Shows a trade screen whose offers come from a per-player data object cached in
 * PlayerManager.rydianData, and asks the server for that object when it is missing or reports
 * IsExpired. Opening the screen goes through SetContent and LoadRydianData, which either reuses
 * the cache and calls Refresh or sends a request. The answer arrives in OnGetRydianDataCallback,
 * which passes it to SetRydianData; that method filters the offer definitions and then calls
 * Refresh, which rebuilds one CmpRydianTrade row per offer. Tick keeps the countdown label current
 * and, once the countdown is past zero, clears the cache and reloads. Awake must run first because
 * it binds every UI reference and creates both lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALNEVEL.Utils;
using UnityEngine;

namespace CALNEVEL
{
    public class SubScreenRydian : UIBase
    {
        /// <summary>
        /// None of these component fields are set in the Inspector; Awake fills each one by name
        /// from the lookup dictionary.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D Chat_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D ScrollBar_FG_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D ExitButton_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D BGDim_BoxCollider2D;

        [NonSerialized]
        public SubScreenRydian SubScreenRydian_SubScreenRydian;

        [NonSerialized]
        public TinyButton Chat_TinyButton;

        [NonSerialized]
        public TinyButton ExitButton_TinyButton;

        [NonSerialized]
        public TinyButton BGDim_TinyButton;

        [NonSerialized]
        public TinyLabel Title_TinyLabel;

        [NonSerialized]
        public TinyLabel ExitButtonLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel RefreshTime_TinyLabel;

        [NonSerialized]
        public TinyUIAnim Chat_TinyUIAnim;

        [NonSerialized]
        public TinyUIAnim Spinner_TinyUIAnim;

        [NonSerialized]
        public Transform SubScreenRydian_T;

        [NonSerialized]
        public Transform Content_T;

        [NonSerialized]
        public Transform Chat_T;

        [NonSerialized]
        public Transform RydianParent_T;

        [NonSerialized]
        public Transform Rydian_T;

        [NonSerialized]
        public Transform BG_T;

        [NonSerialized]
        public Transform Title_T;

        [NonSerialized]
        public Transform Spinner_T;

        [NonSerialized]
        public Transform ScrollBar_T;

        [NonSerialized]
        public Transform FrameFadeTop_T;

        [NonSerialized]
        public Transform FrameFadeBottom_T;

        [NonSerialized]
        public Transform ScrollBar_BG_T;

        [NonSerialized]
        public Transform ScrollBar_FG_T;

        [NonSerialized]
        public Transform Scroll_T;

        [NonSerialized]
        public Transform ScrollGrid_T;

        [NonSerialized]
        public Transform ExitButton_T;

        [NonSerialized]
        public Transform ExitButtonLabel_T;

        [NonSerialized]
        public Transform RefreshTime_T;

        [NonSerialized]
        public Transform BGDim_T;

        [NonSerialized]
        public UIGrid ScrollGrid_UIGrid;

        [NonSerialized]
        public UILabel Title_UILabel;

        [NonSerialized]
        public UILabel ExitButtonLabel_UILabel;

        [NonSerialized]
        public UILabel RefreshTime_UILabel;

        [NonSerialized]
        public UIPanel SubScreenRydian_UIPanel;

        [NonSerialized]
        public UIPanel ScrollBar_UIPanel;

        [NonSerialized]
        public UIPanel Scroll_UIPanel;

        [NonSerialized]
        public UIScrollBar ScrollBar_UIScrollBar;

        [NonSerialized]
        public UIScrollView Scroll_UIScrollView;

        [NonSerialized]
        public UISprite Chat_UISprite;

        [NonSerialized]
        public UISprite Rydian_UISprite;

        [NonSerialized]
        public UISprite BG_UISprite;

        [NonSerialized]
        public UISprite Spinner_UISprite;

        [NonSerialized]
        public UISprite FrameFadeTop_UISprite;

        [NonSerialized]
        public UISprite FrameFadeBottom_UISprite;

        [NonSerialized]
        public UISprite ScrollBar_BG_UISprite;

        [NonSerialized]
        public UISprite ScrollBar_FG_UISprite;

        [NonSerialized]
        public UISprite ExitButton_UISprite;

        [NonSerialized]
        public UISprite BGDim_UISprite;

        [NonSerialized]
        public UITinyAnimator Rydian_UITinyAnimator;

        /// <summary>
        /// Awake assigns this, so it holds whichever instance of the screen awoke most recently.
        /// </summary>
        public static SubScreenRydian instance;

        /// <summary>
        /// Set outside this class and read by Refresh; a null value hides the chat button and
        /// leaves it without a click handler.
        /// </summary>
        public static DialogueTree currentDialogTree;

        /// <summary>
        /// Holds the rows spawned by the latest Refresh; the next Refresh hands them to
        /// CleanupTinyCmpList before it spawns new rows.
        /// </summary>
        private List<CmpRydianTrade> _tradeComponents;

        /// <summary>
        /// Only SetRydianData fills this list. Refresh re-sorts it in place and shows whatever it
        /// holds at that moment.
        /// </summary>
        private List<RydianTradeDef> _availableTradeDefs;

        /// <summary>
        /// True from the moment a load request is sent until its callback runs; LoadRydianData and
        /// Tick both check it so that requests never overlap.
        /// </summary>
        private bool _fetchingData;

        public void Awake()
        {
            Dictionary<string, Component> dictionary;
            // DicAll builds one dictionary from this GameObject, and each SetField call below
            // takes one entry from it under the field name it is given.
            InstaFinderUtils.DicAll(base.gameObject, out dictionary);
            Chat_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRydian", "Chat_BoxCollider2D", dictionary);
            ScrollBar_FG_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRydian", "ScrollBar_FG_BoxCollider2D", dictionary);
            ExitButton_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRydian", "ExitButton_BoxCollider2D", dictionary);
            BGDim_BoxCollider2D = InstaFinderUtils.SetField<BoxCollider2D>("SubScreenRydian", "BGDim_BoxCollider2D", dictionary);
            SubScreenRydian_SubScreenRydian = InstaFinderUtils.SetField<SubScreenRydian>("SubScreenRydian", "SubScreenRydian_SubScreenRydian", dictionary);
            Chat_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRydian", "Chat_TinyButton", dictionary);
            ExitButton_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRydian", "ExitButton_TinyButton", dictionary);
            BGDim_TinyButton = InstaFinderUtils.SetField<TinyButton>("SubScreenRydian", "BGDim_TinyButton", dictionary);
            Title_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRydian", "Title_TinyLabel", dictionary);
            ExitButtonLabel_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRydian", "ExitButtonLabel_TinyLabel", dictionary);
            RefreshTime_TinyLabel = InstaFinderUtils.SetField<TinyLabel>("SubScreenRydian", "RefreshTime_TinyLabel", dictionary);
            Chat_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenRydian", "Chat_TinyUIAnim", dictionary);
            Spinner_TinyUIAnim = InstaFinderUtils.SetField<TinyUIAnim>("SubScreenRydian", "Spinner_TinyUIAnim", dictionary);
            SubScreenRydian_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "SubScreenRydian_T", dictionary);
            Content_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Content_T", dictionary);
            Chat_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Chat_T", dictionary);
            RydianParent_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "RydianParent_T", dictionary);
            Rydian_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Rydian_T", dictionary);
            BG_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "BG_T", dictionary);
            Title_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Title_T", dictionary);
            Spinner_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Spinner_T", dictionary);
            ScrollBar_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ScrollBar_T", dictionary);
            FrameFadeTop_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "FrameFadeTop_T", dictionary);
            FrameFadeBottom_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "FrameFadeBottom_T", dictionary);
            ScrollBar_BG_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ScrollBar_BG_T", dictionary);
            ScrollBar_FG_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ScrollBar_FG_T", dictionary);
            Scroll_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "Scroll_T", dictionary);
            ScrollGrid_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ScrollGrid_T", dictionary);
            ExitButton_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ExitButton_T", dictionary);
            ExitButtonLabel_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "ExitButtonLabel_T", dictionary);
            RefreshTime_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "RefreshTime_T", dictionary);
            BGDim_T = InstaFinderUtils.SetField<Transform>("SubScreenRydian", "BGDim_T", dictionary);
            ScrollGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("SubScreenRydian", "ScrollGrid_UIGrid", dictionary);
            Title_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRydian", "Title_UILabel", dictionary);
            ExitButtonLabel_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRydian", "ExitButtonLabel_UILabel", dictionary);
            RefreshTime_UILabel = InstaFinderUtils.SetField<UILabel>("SubScreenRydian", "RefreshTime_UILabel", dictionary);
            SubScreenRydian_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenRydian", "SubScreenRydian_UIPanel", dictionary);
            ScrollBar_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenRydian", "ScrollBar_UIPanel", dictionary);
            Scroll_UIPanel = InstaFinderUtils.SetField<UIPanel>("SubScreenRydian", "Scroll_UIPanel", dictionary);
            ScrollBar_UIScrollBar = InstaFinderUtils.SetField<UIScrollBar>("SubScreenRydian", "ScrollBar_UIScrollBar", dictionary);
            Scroll_UIScrollView = InstaFinderUtils.SetField<UIScrollView>("SubScreenRydian", "Scroll_UIScrollView", dictionary);
            Chat_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "Chat_UISprite", dictionary);
            Rydian_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "Rydian_UISprite", dictionary);
            BG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "BG_UISprite", dictionary);
            Spinner_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "Spinner_UISprite", dictionary);
            FrameFadeTop_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "FrameFadeTop_UISprite", dictionary);
            FrameFadeBottom_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "FrameFadeBottom_UISprite", dictionary);
            ScrollBar_BG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "ScrollBar_BG_UISprite", dictionary);
            ScrollBar_FG_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "ScrollBar_FG_UISprite", dictionary);
            ExitButton_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "ExitButton_UISprite", dictionary);
            BGDim_UISprite = InstaFinderUtils.SetField<UISprite>("SubScreenRydian", "BGDim_UISprite", dictionary);
            Rydian_UITinyAnimator = InstaFinderUtils.SetField<UITinyAnimator>("SubScreenRydian", "Rydian_UITinyAnimator", dictionary);
            // The exit handler can only be wired here, after the lookup above has set
            // ExitButton_TinyButton.
            ExitButton_TinyButton.clickCallback = Close;
            // Both lists are created here, so SetRydianData and Refresh assume Awake has already
            // run.
            _tradeComponents = new List<CmpRydianTrade>();
            _availableTradeDefs = new List<RydianTradeDef>();
            // Neither value is UIPosition.None, so TransInCR and TransOutCR both run their
            // fade-and-slide animation.
            transInPos = UIPosition.BottomCenter;
            transOutPos = UIPosition.BottomCenter;
            instance = this;
        }

        /// <summary>
        /// The request argument is ignored; every time the screen opens it goes through the cache
        /// check in LoadRydianData.
        /// </summary>
        public override void SetContent(UIRequest request)
        {
            LoadRydianData();
        }

        private void LoadRydianData()
        {
            // Valid cached data is shown at once through Refresh, with no server call, and uses
            // the filtered list from the last SetRydianData.
            if (PlayerManager.rydianData != null && !PlayerManager.rydianData.IsExpired)
            {
                Refresh();
            }
            else if (!_fetchingData)
            {
                // The flag is set before the request goes out, so a Tick or SetContent call made
                // while waiting does nothing here.
                _fetchingData = true;
                UIComponents.ShowSpinner(Spinner_TinyUIAnim);
                // The list and scroll bar stay hidden while loading and are shown again only after
                // a successful response.
                ScrollBar_T.gameObject.SetActive(false);
                Scroll_T.gameObject.SetActive(false);
                var obj = new LoadRydianDataRequest
                {
                    function = "RydianService.LoadData"
                };
                // The server answers with a JSON string that OnGetRydianDataCallback parses.
                ServerManager.SendRequest(obj, OnGetRydianDataCallback, null);
            }
        }

        private void OnGetRydianDataCallback(string jsonData)
        {
            var loadRydianDataResponse = JsonUtility.FromJson<LoadRydianDataResponse>(jsonData);
            // The flag is cleared whether or not the load succeeded, so a later LoadRydianData
            // call can send the request again.
            _fetchingData = false;
            UIComponents.HideSpinner(Spinner_TinyUIAnim);
            // When success is false the spinner is hidden but the scroll areas stay hidden, and
            // the cached data is left unchanged.
            if (loadRydianDataResponse.success)
            {
                ScrollBar_T.gameObject.SetActive(true);
                Scroll_T.gameObject.SetActive(true);
                SetRydianData(loadRydianDataResponse.rydianData);
            }
        }

        /// <summary>
        /// Refresh also hands this method to every row as a callback, so new data passed back from
        /// a row replaces the cache and rebuilds the whole list.
        /// </summary>
        private void SetRydianData(RydianInstData rydianData)
        {
            // Initialize is called before the data is stored in the shared cache, so everything
            // that reads PlayerManager.rydianData sees the initialized object.
            rydianData.Initialize();
            PlayerManager.rydianData = rydianData;
            _availableTradeDefs.Clear();
            // Example: ids [3, 7, 9], where 7 has no definition and 9 needs area 12, which has not
            // been visited, leaves only definition 3 in the list.
            for (var i = 0; i < rydianData.availableTradeDefIds.Length; i++)
            {
                var defId = rydianData.availableTradeDefIds[i];
                var tradeDef = DefManager.rydianDefFile.GetTradeDef(defId);
                if (tradeDef == null)
                {
                    continue;
                }

                // A required area of -1 means the offer has no visit requirement.
                if (tradeDef.requiredVisitedAreaId != -1)
                {
                    if (!PlayerManager.areaData.HasVisitedArea(tradeDef.requiredVisitedAreaId))
                    {
                        continue;
                    }
                }

                _availableTradeDefs.Add(tradeDef);
            }

            Refresh();
        }

        public void Refresh()
        {
            // The old rows are cleaned up first; without this step every Refresh would add a
            // second copy of each offer under the grid.
            UIComponents.CleanupTinyCmpList(_tradeComponents);
            // OrderBy is a stable sort, so sortOrder values 2, 1, 2 come out as 1 then both 2s,
            // and the two 2s keep their earlier order.
            _availableTradeDefs = _availableTradeDefs.OrderBy(t => t.sortOrder).ToList();
            for (var i = 0; i < _availableTradeDefs.Count; i++)
            {
                var def = _availableTradeDefs[i];
                // Each row is created under ScrollGrid_T, so the grid lays it out in the following
                // Reposition call.
                var offer = CmpRydianTrade.Spawn(ScrollGrid_T);
                offer.SetContent(def, SetRydianData);
                _tradeComponents.Add(offer);
            }

            // The grid is laid out once, after all rows exist, and the scroll view is then reset
            // and clamped so that its bounds match the new content.
            ScrollGrid_UIGrid.Reposition();
            Scroll_UIScrollView.ResetPosition();
            Scroll_UIScrollView.RestrictWithinBounds(true);
            Chat_T.gameObject.SetActive(currentDialogTree != null);
            // The old handler is cleared before a new one is assigned, so a tree that has since
            // become null can no longer be started.
            Chat_TinyButton.clickCallback = null;
            if (currentDialogTree != null)
            {
                // The lambda reads the static field when the button is clicked, not when this line
                // runs.
                Chat_TinyButton.clickCallback = () => DialogueTreeManager.BeginNewDialogueTree(currentDialogTree, null);
            }

            // Both calls run on every Refresh, including the rebuilds after a trade and after a
            // timed reload, not only when the screen first opens.
            TipManager.Check(TipType.RydianIntro, false, null);
            QuestManager.AddQuestProgress(TaskType.TalkToNPC, 4, 1, true);
        }

        public override void Init()
        {
            base.Init();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (PlayerManager.rydianData != null)
            {
                // The countdown target is the refresh timestamp in the cached data, measured
                // against server time.
                var timeSpanUntil = ServerManager.GetTimeSpanUntil(PlayerManager.rydianData.refreshTimestampUnix);
                // Zero seconds still shows the label. Example: with 90 seconds left the label
                // shows that time span, and once the time span turns negative the else branch
                // reloads the data.
                if (timeSpanUntil.TotalSeconds >= 0.0)
                {
                    RefreshTime_UILabel.text = LocalizationManager.GetText("ui_rydian_offers_refresh").Replace("{TIMESPAN}", timeSpanUntil.ToHMSTimeLeftString());
                }
                else if (!_fetchingData)
                {
                    // Clearing the cache makes LoadRydianData skip its reuse branch and request
                    // fresh data. While the cache is null, this check in Tick stops running.
                    PlayerManager.rydianData = null;
                    LoadRydianData();
                }
            }
        }

        public override IEnumerator TransInCR()
        {
            if (transInPos != UIPosition.None)
            {
                // The dim fade is started without waiting for it, so it runs in parallel with the
                // slide; the coroutine waits only for the slide.
                StartCoroutine(Coroutines.Fade(BGDim_UISprite, 0f, 0.75f, UIBase.windowTransSpeed));
                yield return StartCoroutine(Coroutines.Move(Content_T, TransInPos(), Vector3.zero, UIBase.windowTransSpeed, Game.Def.curves.transIn));
            }

            yield return null;
        }

        public override IEnumerator TransOutCR()
        {
            if (transOutPos != UIPosition.None)
            {
                StartCoroutine(Coroutines.Fade(BGDim_UISprite, 0.75f, 0f, UIBase.windowTransSpeed));
                // The slide-out starts from wherever Content_T is now, so the exit looks smooth
                // even if the slide-in was cut short.
                yield return StartCoroutine(Coroutines.Move(Content_T, Content_T.localPosition, TransOutPos(), UIBase.windowTransSpeed, transOutCurve));
            }

            yield return null;
        }
    }
}
