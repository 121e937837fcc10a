/*
 * Runs a queue-driven UI layer. Init builds the root object, an orthographic UI camera and the
 * per-kind caches and queues, and after that Tick must be called every frame. Show helpers wrap a
 * subtype and its data in a request and enqueue it on the popup, subscreen or screen queue. Tick
 * dequeues at most one request per frame, popups first, and only once the current object of that
 * kind has finished closing. Shown objects are loaded from resources once, cached by subtype and
 * reused, while the remaining helpers supply camera geometry, anchoring, atlas extraction, effects
 * and coroutine movement.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PRIDALIN;
using CALNEVEL;

namespace CALNEVEL
{
	/// <summary>
	/// The root of the UI objects. Use Request Screen and RequestSubscreen and RequestPopup to
	/// activate a screen.
	/// 
	/// High Level:
	/// 
	/// The way this works is that, for simplicities sake I have Queue for screen requests, sub screen requests
	/// and finally popup requests, This was done do make the changing of one screen to another one work, because
	/// functions directly can violate the universal queue system.
	/// 
	/// Use a request for a page that you want to show, then the screen is initialized and manipulated 
	/// from another script. And drawn.
	/// 
	/// I had to make it simple to manupulate each item, because there is so much that can happen with UI hence
	/// the virtual nature of the UI base class. 
	/// </summary>
	public static class UI
	{
		/// <summary>
		/// Both read from Game.Def on every access, so a change of the current style there shows up
		/// without running Init again.
		/// </summary>
		public static Curves curves { get { return Game.Def.curves; } }
		public static UIStyle Style { get { return Game.Def.CurrentUIStyle; } }
		/// <summary>
		/// Script folder paths kept as plain strings; GetGenericUI builds its load paths from
		/// prefabsPath and the folder-name constants instead of from these properties.
		/// </summary>
		public static string PopupsScripts {get {return "/Scripts/UI/Popups";}}
		public static string ScreensScripts {get {return "/Scripts/UI/Screens";}}
		public static string SubScreensScripts { get {return "/Scripts/UI/SubScreens";}}

		public static string ScreensPath {get {return "UI/Screens";}}
		public static string SubScreeensPath {get {return "UI/SubScreens";}}
		public static string PopupsPath {get {return "UI/Popups";}}
        public static string InnerScreensPath {get {return "UI/InnerScreens";}}


        /// <summary>
        /// Asset paths rooted at the project's Assets folder, unlike the Resources-relative folder
        /// paths above.
        /// </summary>
        public static string SettingsPath { get { return "Assets/Resources/UISettings.asset"; } }
		public static string StylePath { get { return "Assets/Resources/UIStyle.asset";} }
		public static string CurvesPath { get { return "Assets/Resources/Curves.asset"; } }

		public static UISettings CurrentSettings { get 
			{
				return currentSettings; 
			} 
		}
		/// <summary>
		/// Lazily resolves the UI camera. Init normally sets the field, but while it is null the
		/// object named by cameraName is searched first and then any Camera in the scene; the
		/// result is reused for as long as it still exists.
		/// </summary>
		public static Camera Camera { 
			get 
			{
				if (camera == null)
				{
					GameObject camObj =  GameObject.Find(cameraName);
					if (camObj) 
					{
						camera = camObj.GetComponent<Camera> ();
					} 
					else 
					{
						camera = GameObject.FindObjectOfType<Camera> ();
					}
				}
				return camera; 
			}
		}
		/// <summary>
		/// Scale of the UIRoot transform as a 2D vector, looked up by rootName on first use. It is
		/// Vector2.zero when no UIRoot component is set, so the RootScaled helpers then return 0.
		/// </summary>
		public static Vector2 RootScale 
		{ 
			get 
			{ 
				if (uiRoot == null) 
				{ 
					uiRoot = GameObject.Find (rootName).GetComponent<UIRoot> (); 
				} 
				return uiRoot ? uiRoot.transform.localScale.Vec2 () : Vector2.zero; 
			}
		}

		/// <summary>
		/// Mouse position in UI-camera world space. Pixels are divided by the screen size and
		/// clamped to 0..1 to form a viewport point: on a 1080-pixel-wide screen x = 540 gives 0.5,
		/// and x = 1200 is pinned to 1, so positions outside the window land on its edge.
		/// </summary>
		public static Vector2 MousePosWorld
        {
            get
            {
                Vector3 screenMousePos = Input.mousePosition;
                screenMousePos.x = Mathf.Clamp01(screenMousePos.x / Screen.width);
                screenMousePos.y = Mathf.Clamp01(screenMousePos.y / Screen.height);
                var mousePosition = (Vector2) Camera.ViewportToWorldPoint(screenMousePos);
                return mousePosition;
            }
        }


		/// <summary>
		/// The same point expressed relative to the camera transform, so it does not depend on
		/// where the UI root sits in the world.
		/// </summary>
		public static Vector2 MousePosLocal
        {
            get
            {
                var mousePosition = (Vector2) Camera.transform.InverseTransformPoint(MousePosWorld);
                return mousePosition;
            }
        }


        /// <summary>
        /// True only after Init, because the three queues are created there and nothing else
        /// assigns them; Tick and every Show helper need them to exist.
        /// </summary>
        public static bool IsInitialized { get { return ScreenRequests != null && SubScreenRequests != null && PopupRequests != null; } }

        /// <summary>
        /// Forwards to the overlay label's depth, so it needs labelOverlay, which Init sets.
        /// </summary>
        public static int OverlayTextDepth
        {
            get { return labelOverlay.ScreenLabelOverlay_LBL_UILabel.depth; }
            set { labelOverlay.ScreenLabelOverlay_LBL_UILabel.depth = value; }
        }

		public static Dictionary<UISubType, UIBase> screenPrefabs;
		public static Dictionary<UISubType, UIBase> popupsPrefabs;
		public static Dictionary<UISubType, UIBase> subScreensPrefabs;
		/// <summary>
		/// Caches of instantiated UI, one per kind, filled by GetGenericUI and keyed by subtype. An
		/// entry stays for the rest of the session and is reused on every later request for that
		/// subtype.
		/// </summary>
		public static Dictionary<UISubType, UIBase> ScreensCache;
		public static Dictionary<UISubType, UIBase> SubScreensCache;
		public static Dictionary<UISubType, UIBase> PopupsCache;
        private static Dictionary<UISubType, List<CmpEventContent>> _queuedScreenEvents; // queued events to initialize a new screen with
		/// <summary>
		/// Pending requests per kind; Tick takes at most one request from one of these queues each
		/// frame.
		/// </summary>
		public static Queue<UIRequest> ScreenRequests;
		public static Queue<UIRequest> SubScreenRequests;
		public static Queue<UIRequest> PopupRequests;
		/// <summary>
		/// Names given by Init to the root and camera objects and searched for by the Camera and
		/// RootScale lookups.
		/// </summary>
		public const string rootName = "UIRoot";
		public const string cameraName = "UICamera";
		/// <summary>
		/// GetGenericUI joins prefabsPath, one of the folder names and the subtype, e.g.
		/// "UI/Screens/ScreenHUD".
		/// </summary>
		public const string prefabsPath = "UI/";
		public const string scriptsPath = "/Scripts/UI/";
		public const string screensName = "Screens";
        public const string innerScreensName = "InnerScreens";
		public const string subScreensName = "SubScreens";
		public const string popupsName = "Popups";
		public const string uiDataPath = "Assets/Resources/";

        /// <summary>
        /// Single-bit mask of the UI layer computed in Init, used as the camera's culling mask and
        /// the event receiver mask.
        /// </summary>
        public static LayerMask mask;
		/// <summary>
		/// Transform of the UI camera object; NewUI parents every instantiated screen, subscreen
		/// and popup under it.
		/// </summary>
		public static Transform main_T;
		public static UIRoot uiRoot;
		public static UIPanel uiPanel;
		public static Camera camera;
		public static UICamera uiCamera;
		public static bool isShowingDebug = false;
		/// <summary>
		/// The object of each kind currently shown or closing. HandleUIExecution assigns these, and
		/// StillActive clears one once its state reaches NotActive.
		/// </summary>
		public static UIBase activeScreen;
		public static UIBase activeSubscreen;
		public static UIBase activePopup;
		public static ScreenLabelOverlay labelOverlay;
		/// <summary>
		/// Set by CanShowScreen each time a screen request is considered, and read by
		/// ShowPreviousScreen.
		/// </summary>
		public static UIBase previousScreen;
		public static Stack<UIBase> backStack;
        public static Stack<UIBase> fullStack;
		/// <summary>
		/// UI size in root units from FinalSize, captured once in Init; topY and botY are half its
		/// height above and below zero, e.g. a height of 1280 gives 640 and -640.
		/// </summary>
		public static Vector2 cachedSize;
		public static float topY;
		public static float botY;
		public static CmpOverlay blackOverlay; // full screen black screen
        public static UIGuideHand guideHand;
        public static bool showingFullOverlayCmp;

        // is there a screen of any kind showing, this is used to determine whether or not to play animations/sfx/etc for an event onscreen
        public static bool hasActiveScreen = false, hasActiveSubScreen = false, hasActivePopup = false, activePopupOrSubscreen = false;
        public static UISettings currentSettings;
        /// <summary>
        /// Particles spawned through ShowAnimationAt; Tick destroys each one whose object has gone
        /// inactive.
        /// </summary>
        public static List<CmpParticle> particleAnimations = new List<CmpParticle>();

		/// <summary>
		/// Recomputed by Tick while a screen is active: the screen must allow scene clicks and no
		/// popup, subscreen or debug screen may be showing. Otherwise it keeps its last value.
		/// </summary>
		public static bool sceneStuffCanBeClicked = true;

		/// <summary>
		/// Must run before Tick or any Show helper, and its order matters. The root and camera are
		/// created before SetSettings writes to them, FinalSize is measured once the root's size
		/// settings are applied, and the label overlay and guide hand must exist because Tick uses
		/// both every frame.
		/// </summary>
		public static void Init(UISettings _settings)
		{
			Colors.Init ();

			backStack = new Stack<UIBase> ();
            fullStack = new Stack<UIBase>();
            ScreensCache = new Dictionary<UISubType, UIBase>(new UISubTypeComparer());
			SubScreensCache = new Dictionary<UISubType, UIBase> (new UISubTypeComparer ());
			PopupsCache = new Dictionary<UISubType, UIBase> (new UISubTypeComparer ());
            _queuedScreenEvents = new Dictionary<UISubType, List<CmpEventContent>>();

			ScreenRequests = new Queue<UIRequest> ();
			SubScreenRequests = new Queue<UIRequest> ();
			PopupRequests = new Queue<UIRequest> ();

			// The root is placed at the configured default position and the camera sits at its
			// origin, so UI world coordinates follow the root.
			GameObject rootObj = new GameObject (rootName);
			Transform rootObjT = rootObj.transform;
			rootObjT.transform.position = _settings.defaultPos;

			uiRoot = rootObj.AddComponent<UIRoot> ();

			GameObject camObj = new GameObject (cameraName);
			main_T = camObj.transform;
			main_T.SetParent (rootObjT);
			main_T.localPosition = Vector3.zero;

			camera = camObj.AddComponent<Camera> ();
			uiCamera = camObj.AddComponent<UICamera> ();
			// The mask is one bit for the named layer, e.g. layer index 5 gives 1 << 5 = 32; both
			// new objects are moved onto that layer so the camera, culling by this mask, renders
			// them.
			int l = LayerMask.NameToLayer ("UI");
			mask = 1 << l;
			rootObj.layer = l; camObj.layer = l;

            SetSettings(_settings);

            // Measured after SetSettings so the root already has the configured size settings when
            // its active height is read.
            cachedSize = FinalSize();
            topY = cachedSize.y / 2f;
            botY = -topY;

            // for safe area of iPhonex we need to reduce the top and bottom bar
            UI.TOP_BAR_OFFSET = 0;
            UI.BOTTOM_BAR_OFFSET = 0;

            // On the device matched by IsIphoneX the bar offsets become -15 and 12; everywhere
            // else both stay 0.
            if (UI.IsIphoneX())
            {                
                UI.TOP_BAR_OFFSET = -15;
                UI.BOTTOM_BAR_OFFSET = 12;
            }

            // Spawned under the camera object so it moves with the UI.
            blackOverlay = CmpOverlay.Spawn (camObj.transform);

			// The label overlay is fetched through the screen cache but never becomes
			// activeScreen; it stays in ScreensCache and Tick ticks it directly.
			labelOverlay = GetScreen(UISubType.ScreenLabelOverlay) as ScreenLabelOverlay;
            labelOverlay.Init();


			// The guide hand is instantiated from its prefab under the camera, wrapped and hidden
			// until something activates it; Tick only ticks it while IsActive is true.
			GameObject prefabHand = UIComponents.GetPrefabOfName("CmpGuideHand");
			Transform trnsHand = GameObject.Instantiate(prefabHand, camObj.transform).transform;
            guideHand = new UIGuideHand();
			guideHand.Init(trnsHand);
			guideHand.Hide();
		}

		/// <summary>
		/// Applies settings to the root, camera and input handler. It can be called again later,
		/// but it relies on uiRoot, camera and uiCamera already existing and on mask already being
		/// computed, as Init arranges.
		/// </summary>
		public static void SetSettings(UISettings settings)
		{
            currentSettings = settings;
            // Constrained scaling fits the manual width and height to the screen, as FitWidth and
            // FitHeight select.
            uiRoot.scalingStyle = UIRoot.Scaling.Constrained;
            uiRoot.manualHeight = settings.Height;
            uiRoot.manualWidth = settings.Width;
            uiRoot.fitHeight = settings.FitHeight;
            uiRoot.fitWidth = settings.FitWidth;                   
			
			// Depth-only clearing lets this camera draw the UI over whatever the main camera
			// rendered, and the culling mask keeps it to the UI layer.
			camera.clearFlags = CameraClearFlags.Depth;
			camera.backgroundColor = Color.black;
			camera.orthographic = true;
			// An orthographic size of 1 makes the view two world units tall, which Height and
			// Width read back.
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 10f;				
			camera.cullingMask = mask;
			camera.useOcclusionCulling = true;
			camera.fieldOfView = 60f;
			camera.depth = 0f;

			// Input events are raycast in 2D against colliders on the UI layer and processed in
			// Update.
			uiCamera.eventType = UICamera.EventType.UI_2D;
			uiCamera.eventReceiverMask = mask;
			uiCamera.eventsGoToColliders = true;
			uiCamera.processEventsIn = UICamera.ProcessEventsIn.Update;
		
			// Only single touch input is handled; mouse, keyboard and controller input are off,
			// and the click and drag thresholds come from the settings.
			uiCamera.allowMultiTouch = false;
			uiCamera.mouseClickThreshold = settings.mouseClickThreshold;
			uiCamera.mouseDragThreshold = settings.mouseDragThreshold;
			uiCamera.touchClickThreshold = settings.touchClickThreshold;
			uiCamera.touchDragThreshold = settings.touchDragThreshold;
			uiCamera.useMouse = false;
			uiCamera.useTouch = true;
			uiCamera.useKeyboard = false;
			uiCamera.useController = false;

		}

		/// <summary>
		/// Converts a value by multiplying it with the root's scale on that axis, e.g. a scale of
		/// 0.0025 turns 400 into 1.
		/// </summary>
		public static float RootScaledY(float WorldY)
		{
			float scaled = RootScale.y * WorldY;
			return scaled;
		}
		public static float RootScaledX(float WorldX)
		{
			float scaled =  RootScale.x * WorldX;
			return scaled;
		}
		/// <summary>
		/// Per-frame driver. The popup, subscreen and screen queues are checked in that order, and
		/// the chain stops at the first queue that has a request and whose CanShow check passes, so
		/// at most one request is executed per frame. Because a CanShow check only runs when its
		/// queue is non-empty, the current object of a kind is asked to close only once something
		/// is waiting to replace it.
		/// </summary>
		public static void Tick(float dt)
		{
			if (PopupRequests.Count > 0 && CanShowPopup())
			{
				UIRequest request = PopupRequests.Dequeue ();
				HandleUIExecution (request.type, request.subType, request);
			}

			else if (SubScreenRequests.Count > 0 && CanShowSubScreen())
			{
				UIRequest request = SubScreenRequests.Dequeue ();
				HandleUIExecution (request.type, request.subType, request);
			}

			else if (ScreenRequests.Count > 0 && CanShowScreen()) 
			{
				UIRequest request = ScreenRequests.Dequeue ();
				HandleUIExecution (request.type, request.subType, request);
			}
            
            // These flags are taken before StillActive runs below, so an object that finished
            // closing this frame still counts as present until the next Tick.
            hasActiveScreen = activeScreen != null;
            hasActiveSubScreen = activeSubscreen != null;
            hasActivePopup = activePopup != null;

            // The debug screen counts as an overlay here, which takes focus away from the active
            // screen.
            activePopupOrSubscreen = hasActiveSubScreen || hasActivePopup || isShowingDebug;


            // The active screen keeps focus only when nothing is layered above it.
            if (hasActiveScreen && StillActive(ref activeScreen))
			{
				activeScreen.Tick(dt);
				activeScreen.SetFocus(activePopupOrSubscreen == false);
				sceneStuffCanBeClicked = activeScreen.SceneCanBeClicked() && activePopupOrSubscreen == false;
            }
			// A subscreen loses focus while a popup is present; a popup always takes focus.
			if(hasActiveSubScreen && StillActive(ref activeSubscreen))
			{
				activeSubscreen.Tick(dt);
				activeSubscreen.SetFocus(hasActivePopup == false);
				activePopupOrSubscreen = true;
			}
			if(hasActivePopup && StillActive(ref activePopup))
			{
				activePopup.Tick(dt);
				activePopup.SetFocus(true);
				activePopupOrSubscreen = true;
			}
            
            labelOverlay.Tick(dt);

            // Each particle whose object is no longer active in the hierarchy is destroyed here.
            for (int i = 0; i < particleAnimations.Count; i++)
            {
                CmpParticle particle = particleAnimations[i];
                if(particle.gameObject.activeInHierarchy == false)
                {
                    particle.Destroy();
                }
            }

            if(guideHand.IsActive)
            {
                guideHand.Tick(dt);
            }

            TickTapFX();
        }

        /// <summary>
        /// Spawns a tap effect for every touch that began this frame, only while Game.def has tap
        /// settings and the player's settings enable them. Random.Range with integer bounds
        /// excludes the upper one, so one of the clips tap_1, tap_2 or tap_3 is loaded, and each
        /// effect is drawn under the label overlay at depth 1000 with the configured speed and
        /// scale.
        /// </summary>
        private static void TickTapFX()
        {
            if (Game.def != null && Game.def.tapFX != null && Game.gameSettings != null && Game.gameSettings.enableTapFX)
            {
                foreach (Touch touch in GameInput.GetTouches())
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        // Touch positions are screen pixels, converted through the UI camera so
                        // the effect appears under the finger.
                        Vector3 position = camera.ScreenToWorldPoint(touch.position);
                        int anim = UnityEngine.Random.Range(1, 4);
                        UITinyAnimClip clip = Game.LoadRes<UITinyAnimClip>("Animations/Effects/tap_effects/tap_" + anim.ToString());
                        CmpUIAnim.Spawn(labelOverlay.transform, position, clip, 1000, Game.def.tapFX.speed, Game.def.tapFX.scale);
                    }
                }
            }
        }

        /// <summary>
        /// Picks a transition from the current settings: a negative index asks for a random entry,
        /// any other index goes through ClampedElement. Missing settings, a missing list or a null
        /// result all fall back to TransitionDef.Default.
        /// </summary>
        public static TransitionDef GetTransition(int Index)
        {
		    TransitionDef transition = null;

			if (CurrentSettings != null && CurrentSettings.Transitions!=null)
			{
				if (Index < 0)
				{
					Index = CurrentSettings.Transitions.RandomIndex();
				}
				transition = CurrentSettings.Transitions.ClampedElement(Index);
			}
			if (transition == null)
			{
				transition = TransitionDef.Default;
			}

			return transition;
		}

        public static bool IsInHud()
        {
            bool result = IsScreenActive(UISubType.ScreenHUD);
            return result;
        }

		/// <summary>
		/// UISubType.None acts as a wildcard: with it the method reports whether any screen is
		/// active, otherwise whether the active one has that subtype. The subscreen and popup
		/// versions below follow the same rule.
		/// </summary>
		public static bool IsScreenActive(UISubType subtype = UISubType.None)
		{
			bool result = false;
			if (activeScreen)
			{
				if (subtype == UISubType.None)
				{
					result = true;
				}
				else
				{
					result = subtype == activeScreen.subType;
				}
			}
			return result;
		}
		public static bool IsSubscreenActive(UISubType subtype = UISubType.None)
		{
			bool result = false;
			if (activeSubscreen)
			{
				if (subtype == UISubType.None)
				{
					result = true;
				}
				else
				{
					result = subtype == activeSubscreen.subType;
				}
			}
			return result;
		}
		public static bool IsPopupActive(UISubType subtype = UISubType.None)
		{
			bool result = false;
			if (activePopup)
			{
				if (subtype == UISubType.None)
				{
					result = true;
				}
				else
				{
					result = subtype == activePopup.subType;
				}
			}
			return result;
		}
		/// <summary>
		/// Each of these coroutines polls once per frame until its condition holds. For the closing
		/// waits the default None means any object of that kind, so they end only when nothing of
		/// that kind is shown.
		/// </summary>
		public static IEnumerator WaitUntilPopupIsActive(UISubType subtype)
		{
			while(!IsPopupActive(subtype)) yield return null;
		}
		public static IEnumerator WaitUntilSubscreenIsActive(UISubType subtype)
		{
			while(!IsSubscreenActive(subtype)) yield return null;
		}
		public static IEnumerator WaitUntilSubscreenIsClosed(UISubType subtype = UISubType.None)
		{
			while(IsSubscreenActive(subtype)) yield return null;
		} 
		public static IEnumerator WaitUntilPopupIsClosed(UISubType subtype = UISubType.None)
		{
			while(IsPopupActive(subtype))	yield return null;
		}

		public static IEnumerator WaitUntilSubAndPopAreClosed()
		{
			while (IsSubscreenActive(UISubType.None) || IsPopupActive(UISubType.None))
				yield return null;
		}
		/// <summary>
		/// Ends once all three queues are empty, which means every request has been dequeued, not
		/// that its UI has finished opening.
		/// </summary>
		public static IEnumerator WaitUntilQueuesAreClear()
		{
			while (ScreenRequests.Count > 0 || SubScreenRequests.Count > 0 || PopupRequests.Count > 0) 
				yield return null;
		}

        /// <summary>
        /// Asks both overlays to close through their own Close; a later Tick clears them from the
        /// active fields once they report NotActive.
        /// </summary>
        public static void CloseActiveSubscreenOrPopup()
        {
            if (activeSubscreen) activeSubscreen.Close();
            if (activePopup) activePopup.Close();
        }

        /// <summary>
        /// Both text helpers forward to the label overlay, so they need Init to have run.
        /// </summary>
        public static void ShowText(string text, Vector3 pos, UILabelColorType color = UILabelColorType.White, Transform parent = null, int? depth = null)
        {
            labelOverlay.ShowText(text, pos, color, parent, depth);
        }

        public static void ShowTextSlamFade(string text, Vector3 pos, UILabelColorType color = UILabelColorType.White, Transform parent = null, int? depth = null)
        {
            labelOverlay.ShowTextSlamFade(text, pos, color, parent, depth);
        }

        /// <summary>
        /// Every cached screen, subscreen and popup is told about the new language, including ones
        /// not currently shown, so they are up to date when reused.
        /// </summary>
        public static void LocalizationChanged(LocalizedLanguage newLanguage)
        {
            LocalizationChangedForCachedUi(ScreensCache, newLanguage);
            LocalizationChangedForCachedUi(SubScreensCache, newLanguage);
            LocalizationChangedForCachedUi(PopupsCache, newLanguage);
        }

        private static void LocalizationChangedForCachedUi(Dictionary<UISubType, UIBase> uiCache, LocalizedLanguage newLanguage)
        {
            foreach (UIBase screen in uiCache.Values)
            {
                screen.LocalizationChanged(newLanguage);
            }
        }

        /// <summary>
        /// Renders one camera into the given texture with temporary clear flags, then restores its
        /// previous target texture and clear flags so its normal rendering is unchanged.
        /// </summary>
        private static void RenderCameraToTexture(Camera camera, RenderTexture texture, CameraClearFlags clearFlags)
        {
            RenderTexture tempTexture = camera.targetTexture;
            CameraClearFlags tempClearFlags = camera.clearFlags;
            camera.targetTexture = texture; // give our requested texture
            camera.clearFlags = clearFlags;
            camera.Render();
            camera.targetTexture = tempTexture;
            camera.clearFlags = tempClearFlags;
        }

        /// <summary>
        /// Captures the frame before the share popup is queued. The order matters: the main camera
        /// clears the texture and draws the scene, then the UI camera draws without clearing so the
        /// interface lands on top of that image.
        /// </summary>
        public static void ShowSocialScreenSharePopup(Action closeCallback = null)
        {
            RenderTexture screenTex = Game.Def.uiSettings.screenshotTexture;

            // render everything the main camera sees
            RenderCameraToTexture(Game.mainCamera, screenTex, CameraClearFlags.SolidColor);

            // render everything that the ui camera see
            RenderCameraToTexture(UI.camera, screenTex, CameraClearFlags.Nothing);

            var request = new UISocialScreenShareRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupSocialScreenShare,
                closeCallback = closeCallback
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Forces the request's kind and subtype to the confirm popup before queueing, so callers
        /// only fill in text and callbacks; the OkRequest helpers below rely on this.
        /// </summary>
        public static void ShowConfirmation(ConfirmRequest request)
        {
            request.type = UIType.Popup;
            request.subType = UISubType.PopupConfirm;
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Shows or hides the debug screen directly, outside the queues and without changing
        /// activeScreen; isShowingDebug then makes Tick treat it as an overlay.
        /// </summary>
        public static void ShowDebugScreen(bool active)
        {
            UIBase debugScreen = GetScreen(UISubType.ScreenDebug);
            debugScreen.transform.localPosition = Vector3.zero;
            debugScreen.gameObject.SetActive(active);
            isShowingDebug = active;
        }

        public static void ShowLeaderboardPopup(LeaderboardType type, int defId, LeaderboardTimeframe timeframe = LeaderboardTimeframe.Overall)
        {
            var request = new UIShowLeaderboardRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupLeaderboard,
                leaderboardType = type,
                defId = defId,
                timeframe = timeframe
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Builds a throwaway chest from a definition for display. Without an explicit class the
        /// current character class is used, and the popup opens without open buttons.
        /// </summary>
        public static void ShowChestDefDetailsPopup(int chestDefId, int level = 1, int area = -1, Action buyCallback = null, string cost = "", CurrencyType currencyType = CurrencyType.None, CharacterClass classDefId = CharacterClass.None)
        {
            ChestInst chest = new ChestInst();
            chest.defId = chestDefId;
            chest.level = level;
            chest.areaId = area;
            if (classDefId == CharacterClass.None) classDefId = PlayerManager.CurrentCharacterClass;
            chest.classDefId = (int)classDefId;
            chest.Initialize();
            ShowChestDetailsPopup(chest, false, buyCallback, cost, currencyType);
        }

        public static void ShowChestDetailsPopup(ChestInst chest, bool showOpenButtons = true, Action buyCallback = null, string cost = "", CurrencyType currencyType = CurrencyType.None)
        {
            var request = new UIChestDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupChestDetails,
                chest = chest,
                showButtons = showOpenButtons,
                buyCallback = buyCallback,
                buyCost = cost,
                costType = currencyType
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowRecycleGearPopup(GearInstance gear, Action refreshCallback)
        {
            var request = new UIRecycleGearRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupRecycleGear,
                gear = gear,                
                refreshCallback = refreshCallback
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowGearDetailsPopup(GearInstance gear, CharacterClassInst classInst, bool showSell = true,
            bool showReroll = true, bool showUpgrade = true, bool showBuyButton = false, Action onBuyCallback = null)
        {
            var request = new UIGearDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupGearDetails,
                gear = gear,
                classInst = classInst,
                showSell = showSell,
                showReroll = showReroll,
                showUpgrade = showUpgrade,
                showBuy = showBuyButton,
                buyCallback = onBuyCallback
                
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowGuildDetailsPopup(int guildId)
        {
            var request = new UIGuildDetailsPopupRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupGuildDetails,
                guildId = guildId
            };
            PopupRequests.Enqueue(request);
        }



        public static void ShowGuildApplicantsPopup(int guildId)
        {
            var request = new UIGuildApplicantsPopupRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupGuildApplicants,
                guildId = guildId
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowMemberDetailsPopup(GuildMemberData memberToView, UIRequest returnTo = null)
        {
            var request = new UIMemberDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupMemberDetails,
                member = memberToView,
                returnTo = returnTo
            };
            PopupRequests.Enqueue(request);
        }


        /// <summary>
        /// Does nothing when there are no stats or no area definition. SetFinalAmounts runs before
        /// the values are copied, so the request holds the values as they stand after that step.
        /// </summary>
        public static void ShowSubScreenGrades(AreaStats stats)
        {
            if (stats == null || stats.def == null)
            {
                return;
            }

            stats.SetFinalAmounts();

            var request = new SubscreenGradesRequest()
            {
                type = UIType.SubScreen,
                subType = UISubType.SubScreenGrades,
                kills = stats.kills,
                area = stats.def,
                bonusGold = stats.bonusGold,
                rank = stats.rank,
                time = stats.time
            };
            SubScreenRequests.Enqueue(request);
        }

        public static void ShowTextReaderPopup(string title, string assetToRead, UIRequest returnTo = null)
        {
            var request = new UITextReaderRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupTextReader,
                title = title,
                textAssetName = assetToRead,
                returnTo = returnTo
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowRaidsPopup()
        {
            var request = new UIRaidDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupRaids,
            };
            PopupRequests.Enqueue(request);
        }
        
        public static void ShowBannerSelectPopup(UIRequest returnToRequest)
        {
            var request = new UIBannerSelectRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupBannerSelect,
                returnRequest = returnToRequest
            };
            PopupRequests.Enqueue(request);
            
        }

        /// <summary>
        /// Unlike ShowNewThingPopup, this hands the request to PopupNewThing's own queue together
        /// with the subtype it is queued for, instead of enqueueing it here.
        /// </summary>
        public static void QueueNewThingPopup(PopupNewThingRequest request, UISubType showOn = UISubType.None)
        {
            request.type = UIType.Popup;
            request.subType = UISubType.PopupNewThing;
            request.queuedFor = showOn;
            PopupNewThing.QueueNewThing(request);
        }

        public static void ShowNewThingPopup(PopupNewThingRequest request)
        {
            request.type = UIType.Popup;
            request.subType = UISubType.PopupNewThing;
            PopupRequests.Enqueue(request);
        }

        public static void ShowMinigameRules(PopupMinigameRulesRequest request)
        {
            request.type = UIType.Popup;
            request.subType = UISubType.PopupMinigameRules;
            PopupRequests.Enqueue(request);
        }

        public static void ShowMinigamePrizes(PopupPrizesRequest request)
        {
            request.type = UIType.Popup;
            request.subType = UISubType.PopupPrizes;
            PopupRequests.Enqueue(request);
        }

        public static void ShowIconSelectPopup(UIRequest returnToRequest)
        {
            var request = new UIGuildIconRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupGuildIconSelector,
                returnRequest = returnToRequest
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Builds a preview gear item from a definition. The level is clamped into the definition's
        /// range: with minLevel 1 and maxLevel 10, a request for 15 shows level 10 and 0 shows
        /// level 1. Nothing is shown when the definition is missing, and the sell, reroll and
        /// upgrade buttons are hidden.
        /// </summary>
        public static void ShowGearDefDetailsPopup(int gearDefId, int level)
        {
            GearInstance gear = new GearInstance();
            GearDef gearDef = DefManager.GetGearDef(gearDefId);
            if (gearDef != null)
            {
                gear.gearDefId = gearDefId;                
                level = Mathf.Max(gearDef.minLevel, Mathf.Min(level, gearDef.maxLevel));
                gear.level = level;                
                
                gear.rarity = gearDef.rarity;
                gear.perk1DefId = gearDef.perkType1;
                gear.perk2DefId = gearDef.perkType2;
                gear.perk3DefId = gearDef.perkType3;                
                gear.Initialize();
                ShowGearDetailsPopup(gear, PlayerManager.CurrentClassInst, false, false, false);
            }
        }

        // use for anything not currency; all cas, gear, items, tools (not current shop)
        public static void ShowItemDefDetailsPopup(int itemDefId, System.Action buyCallback = null, string cost = "", CurrencyType currencyType = CurrencyType.None, string quantity = "")
        {
            // A fresh instance is built from the definition; only the count of an owned instance,
            // if any, is copied into it, and sell and use are hidden.
            ItemInst item = new ItemInst();
            item.itemDefId = itemDefId;
            ItemInst inst = PlayerManager.GetItemInstance(itemDefId);
            if(inst != null)
            {
                item.count = inst.count;
            }
            item.Initialize();
            ShowItemDetailsPopup(PlayerManager.CurrentClassInst, item, false, false, null, buyCallback, cost, currencyType, quantity);
        }

        /// <summary>
        /// Nothing is queued for a null definition; the key item version below behaves the same.
        /// </summary>
        public static void ShowBlessingDetailsPopup(IAPShopBlessingDef def)
        {
            if(def != null)
            {
                var request = new PopupBlessingDetailsRequest()
                {
                    type = UIType.Popup,
                    subType = UISubType.PopupBlessingDetails,
                    def = def
                };
                PopupRequests.Enqueue(request);
            }

        }

        public static void ShowKeyItemDetailsPopup(IAPShopKeyItemDef def)
        {
            if (def != null)
            {
                var request = new PopupKeyItemDetailsRequest()
                {
                    type = UIType.Popup,
                    subType = UISubType.PopupKeyItemDetails,
                    def = def
                };
                PopupRequests.Enqueue(request);
            }
        }

        public static void ShowItemDetailsPopup(CharacterClassInst characterClass, ItemInst item, bool showSell = true,
            bool showUse = true, CmpInventoryItem inventoryItem = null, System.Action buyCallback = null, string cost = "", CurrencyType currencyType = CurrencyType.None, 
            string quantity = "")
        {
            var request = new UIItemDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupItemDetails,
                characterClass = characterClass,
                item = item,
                showSell = showSell,
                showUse = showUse,
                inventoryItem = inventoryItem,
                buyCallback = buyCallback,
                cost = cost,
                currencyType = currencyType,
                quantity = quantity
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowBonusFoundPopup(RewardData rewardData, Action bonusPopupClosedCallback = null,
            Action itemTransferShowCallback = null, Action onRewardSequenceFinish = null, UITinyAnimClip chestOpenClip = null, bool showLevelUpEffect = false)
        {
            var request = new UIBonusCollectedRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupBonusCollected,
                rewardData = rewardData,
                bonusPopupClosedCallback = bonusPopupClosedCallback,
                itemTransferShowCallback = itemTransferShowCallback,
                onRewardSequenceFinish = onRewardSequenceFinish,
                chestOpenClip = chestOpenClip,
                showLevelUpEffect = showLevelUpEffect
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowAbilityDetails(CmpInventoryItem item)
        {
            var request = new AbilityDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupAbilityDetails,
                item = item
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowClassDetails(CmpInventoryItem item)
        {
            var request = new ClassDetailsRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupClassDetails,
                item = item
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowMonsterPrevPopup(MonsterDef def)
        {
            var request = new PopupMonsterRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupMonsterPrev,
                monsterDef = def
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowDialogPopup(DialogueData dialogueData)
        {
            var request = new PopupDialogRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupDialog,
                data = dialogueData
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Queues the dialog popup with all messages in one request, unlike ShowDialogPopupCR,
        /// which feeds messages one at a time.
        /// </summary>
        public static void ShowDialogChainPopup(Character character, string[] messages, Action onFinish = null, DialogMood mood = DialogMood.Normal)
        {
            var request = new PopupDialogChainRequest()
            {
                character = character,
                messages = messages,
                onFinish = onFinish,
                type = UIType.Popup,
                subType = UISubType.PopupDialog,
                mood = mood
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowLocationClosedPopup(int nodeDefId)
        {
            var request = new PopupLocationClosedRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupLocationClosed,
                nodeDefId = nodeDefId
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Single-message form that wraps the text in an array and waits for the array version to
        /// finish.
        /// </summary>
        public static IEnumerator ShowDialogPopupCR(Character character, string message)
        {
            yield return Game.Run(ShowDialogPopupCR(character, new string[] { message }));
        }

        public static void ShowDialogPopup(Character character, string[] messages)
        {
            Game.Run(ShowDialogPopupCR(character, messages));
        }

        /// <summary>
        /// Plays messages in order, waiting for each dialogue's onEnd before the next. The first
        /// message goes through the popup queue and later ones reuse the open PopupDialog instance,
        /// so that popup must still be showing. After the last message the popup is closed; an
        /// empty array shows and closes nothing.
        /// </summary>
        public static IEnumerator ShowDialogPopupCR(Character character, string[] messages)
        {
            for (int i = 0; i < messages.Length; i++)
            {
                // A fresh flag per message, captured by that message's onEnd delegate.
                bool isDone = false;
                DialogueData data = new DialogueData()
                {
                    oneShot = false,
                    speaker = character
                };
                data.preLocalizedText = messages[i];
                data.onEnd = delegate ()
                {
                    isDone = true;
                };

                if (i == 0)
                {
                    ShowDialogPopup(data);
                }
                else
                {
                    PopupDialog.Instance.ShowDialogue(data);
                }

                while (isDone == false)
                {
                    yield return null;
                }
            }

            if(messages.Length > 0)
            {
                PopupDialog.Instance.Close();
            }
        }

        /// <summary>
        /// Page of a slot, counting from zero: with 3 rows of 4 slots a page holds 12, so slot 25
        /// is on page 2. Both counts must be positive.
        /// </summary>
        public static int GetSlotPageIndex(int slotIndex, int rowsPerPage, int slotsPerRow)
        {
            int pageSize = rowsPerPage * slotsPerRow;
            int page = Mathf.FloorToInt(slotIndex / (float)pageSize);
            return page;
        }

        /// <summary>
        /// The particle is registered so that Tick can destroy it once its object goes inactive.
        /// </summary>
        public static void ShowAnimationAt(Transform parent, Vector3 worldPos, UIAnimationType type, int depth = 100)
        {
            CmpParticle particle = CmpParticle.Spawn(parent, depth);
            particle.PlayAnimation(type);
            particle.transform.position = worldPos;
            particleAnimations.Add(particle);
        }

        // shows poof animation and removes sprite.
        public static IEnumerator PoofSpriteCR(UISprite sprite)
        {
            ShowAnimationAt(labelOverlay.cachedTransform, sprite.transform.position, UIAnimationType.TrashPoof, 1000);
            // The sprite is blanked after a short delay so the poof covers its disappearance.
            yield return new WaitForSeconds(.2f);
            sprite.spriteName = string.Empty;
        }

        /// <summary>
        /// As a subscreen this goes through the subscreen queue, which Tick serves only in a frame
        /// where no popup request was shown.
        /// </summary>
        public static void ShowLootTransferScreen(LootTransferMode mode, ILootDrop[] lootToTransfer, Action closeCallback = null)
        {
            var request = new UILootTransferRequest()
            {
                type = UIType.SubScreen,
                subType = UISubType.SubScreenItemTransfer,
                mode = mode,
                lootToTransfer = lootToTransfer,
                closeCallback = closeCallback
            };
            SubScreenRequests.Enqueue(request);
        }

        public static void ShowBlacksmith(int defId)
        {
            var request = new UIShowBlacksmithRequest()
            {
                type = UIType.SubScreen,
                subType = UISubType.SubScreenBlacksmith,
                blacksmithDefId = defId
            };
            SubScreenRequests.Enqueue(request);
        }

        /// <summary>
        /// transition or not, this is a function where you support shopId and transition bool, then we load from the server to get the
        /// shops content, then we navigate
        /// </summary>
        public static void ShowMerchant(int defId, bool transition = true, Action callback = null)
        {
            // the gold of a run reaches the server first, so that the merchant's balance counts it
            Game.SyncCurrrentBattleState(null);
            // The request carries the merchant id and the player's current level.
            OpenMerchantRequest req = new OpenMerchantRequest
            {
                function = "MerchantService.OpenMerchantRequest",
                merchantId = defId,
                playerLevel = PlayerManager.CurrentClassInst.level
            };

            // The rest runs when the server replies. A failed response returns early, so the shop
            // is not requested and the callback does not run.
            ServerManager.SendRequest(req, (string json) =>
            {
                SyncMerchantResponse res = JsonUtility.FromJson<SyncMerchantResponse>(json);
                if (!res.success)
                {
                    return;
                }

                var merchDef = DefManager.GetMerchDef(res.merchantData.merchantId);
                // The content, stamped with the sync time, is set before the shop screen is
                // requested so the screen has it when shown.
                ScreenShop.SetContent(new MerchantContent()
                {
                    merchantDef = merchDef,
                    merchantResponse = res,
                    syncTime = Time.realtimeSinceStartup
                });

                // With a transition, the shop request is made from the transition's callback, with
                // a second delegate reporting when the shop screen is active. Either way the
                // callback runs right after this branch, before the queued shop screen has been
                // shown.
                if (transition)
                {
                    CmpTransition.Spawn(0, UI.MousePosWorld,
                        delegate ()
                        {
                            ShowScreen(UISubType.ScreenShop);
                        },
                        delegate (){ return IsScreenActive(UISubType.ScreenShop); });
                }
                else
                {
                    ShowScreen(UISubType.ScreenShop);
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }

        public static void ShowChooseChestRoundOverPopup(int numUnopenedChests, int numHearts, int round, int bonusPoints, Action completeCallback)
        {
            var request = new UIChooseChestRoundOverRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupChooseChestRoundOver,
                numUnopenedChests = numUnopenedChests,
                numHearts = numHearts,
                round = round,
                bonusPoints = bonusPoints,
                closeCallback = completeCallback
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowGemAdOrLeaveNookPopup(GemsAdOrLeaveRequestType requestType, bool forced, float percent = 0f, float gracePeriod = 0f)
        {
            var request = new UIGemsAdOrLeaveRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupGemsAdOrLeave,
                percent = percent,
                requestType = requestType,
                gracePeriod = gracePeriod,
                forced = forced
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowCaughtAFishPopup(FishInstance caught)
        {
            var request = new UICaughtAFishRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupCaughtAFish,
                caught = caught
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// The body text has its {AMOUNT} placeholder replaced with the given number.
        /// </summary>
        public static void ShowNotEnoughGearSpace(int amount)
        {
            ConfirmRequest request = new OkRequest()
            {
                title = LocalizationManager.GetText("ui_gear_max_inv_title"),
                body = LocalizationManager.GetText("ui_gear_max_inv_body").Replace("{AMOUNT}", amount.ToString()),
                confirmCallBack = null,
                noCallBack = null
            };
            ShowConfirmation(request);
        }

        /// <summary>
        /// With redirect allowed, confirming runs the caller's redirect callback and then, if the
        /// game screen exists, centres it on the shop inner screen and scrolls to the gem bundles.
        /// Otherwise a plain OK popup is shown and confirming runs onOkay.
        /// </summary>
        public static void ShowNotEnoughGems(bool allowIAPShopRedirect = true, Action redirectCallback = null, Action onOkay = null)
        {
            if (allowIAPShopRedirect)
            {
                ConfirmRequest request = new ConfirmRequest()
                {
                    title = LocalizationManager.GetText("ui_common_not_enough_gems_title"),
                    body = LocalizationManager.GetText("ui_common_not_enough_gems_redirect_body"),
                    confirmCallBack = delegate ()
                    {
                        redirectCallback.SafeInvoke();
                        if (ScreenGame.instance != null)
                        {
                            ScreenGame.instance.CenterTo(InnerScreenType.InnerScreenShop);
                            if (InnerScreenShop.instance != null)
                            {
                                InnerScreenShop.instance.ScrollToGemBundles();
                            }
                        }
                    },
                    noCallBack = null
                };
                ShowConfirmation(request);
            }
            else
            {
                ConfirmRequest request = new OkRequest()
                {
                    title = LocalizationManager.GetText("ui_common_insufficient_gems_title"),
                    body = LocalizationManager.GetText("ui_common_insufficient_gems_body"),
                    confirmCallBack = onOkay
                };
                ShowConfirmation(request);
            }
        }

        /// <summary>
        /// Shows how much gold is missing, never below zero: with a cost of 500 and 320 gold the
        /// popup asks for 180, and with 600 gold for 0. A null list of missing items becomes an
        /// empty one.
        /// </summary>
        public static void ShowNotEnoughGoldPopup(string fromUi, long totalCost, Action retryPurchaseCallback, Action notEnoughGemsCallback, List<ItemIdCountPair> missingItems = null)
        {
            if (missingItems == null)
                missingItems = new List<ItemIdCountPair>();

            long amountNeeded = (long)Mathf.Max(totalCost - PlayerManager.Gold, 0);
            var request = new UINotEnoughGoldPopupRequest()
            {
                type = UIType.Popup,
                subType = UISubType.PopupNotEnoughGold,
                fromUi = fromUi,
                goldAmount = amountNeeded,
                retryPurchaseCallback = retryPurchaseCallback,
                notEnoughGemsCallback = notEnoughGemsCallback,
                items = missingItems
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowNotEnoughItemStackSpace()
        {
            ConfirmRequest request = new OkRequest()
            {
                title = LocalizationManager.GetText("ui_merchant_insufficient_item_stack_title"),
                body = LocalizationManager.GetText("ui_merchant_insufficient_item_stack_body"),
            };
            ShowConfirmation(request);
        }

        public static void ShowNotEnoughToolModStackSpace()
        {
            ConfirmRequest request = new OkRequest()
            {
                title = LocalizationManager.GetText("ui_merchant_insufficient_toolmod_stack_title"),
                body = LocalizationManager.GetText("ui_merchant_insufficient_toolmod_stack_body"),
            };
            ShowConfirmation(request);
        }

        public static void ShowAlreadyHaveKeyItem()
        {
            ConfirmRequest request = new OkRequest()
            {
                title = LocalizationManager.GetText("ui_merchant_keyitem_exists_title"),
                body = LocalizationManager.GetText("ui_merchant_keyitem_exists_body")
            };
            ShowConfirmation(request);
        }

        /// <summary>
        /// Forces the subtype and kind before queueing, as ShowUpgradeSubscreen does below.
        /// </summary>
        public static void ShowMiniEntrance(UIMiniEntranceRequest request)
        {
            request.type = UIType.SubScreen;
            request.subType = UISubType.SubScreenMiniEntrance;
            SubScreenRequests.Enqueue(request);
        }

        public static void ShowPlayerStatusPopup(PlayerStatusTab startingTab = PlayerStatusTab.Status)
        {
            var request = new UIPlayerStatusPopupRequest
            {
                type = UIType.Popup,
                subType = UISubType.PopupPlayerStatus,
                startingTab = startingTab
            };
            PopupRequests.Enqueue(request);
        }

        public static void ShowUpgradeSubscreen(UpgradeSubScreenRequest request)
        {
            request.type = UIType.SubScreen;
            request.subType = UISubType.SubScreenUpgrade;
            SubScreenRequests.Enqueue(request);
        }

        public static void ShowSubmitErrorPopup(string logMessage, string stackTrace)
        {
            var request = new UIShowErrorReportPopup
            {
                type = UIType.Popup,
                subType = UISubType.PopupErrorReport,
                logMessage = logMessage,
                stackTrace = stackTrace
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// This request goes through the subscreen queue despite the popup-style method name, as
        /// ShowMysteryChestPopup's does.
        /// </summary>
        public static void ShowNewBundlePopup(IAPShopBundleDef newBundle)
        {
            var request = new UIShowNewBundlesRequest
            {
                type = UIType.SubScreen,
                subType = UISubType.SubScreenNewIAPBundle,
                newBundle = newBundle
            };
            SubScreenRequests.Enqueue(request);
        }

        public static void ShowEquipSlotPopup(IInventoryItem itemToEquip, EquipSlotType equipSlotType, Action onEquip)
        {
            var request = new UIShowEquipSlotPopup
            {
                type = UIType.Popup,
                subType = UISubType.PopupEquipSlots,
                itemToEquip = itemToEquip,
                equipSlotType = equipSlotType,
                onEquip = onEquip
            };
            PopupRequests.Enqueue(request);
        }


		public static void ShowToolDetailsPopup(ToolInst toolInst, CmpInventoryItem cmpInventory = null)
		{
            var request = new UIShowToolDetailsRequest
            {
                type = UIType.Popup,
                subType = UISubType.PopupToolDetails,
                toolInst = toolInst,
                cmpInventory = cmpInventory
            };
            PopupRequests.Enqueue(request);
        }

        /// <summary>
        /// Fires count confetti balls from random x positions along the widget's bottom edge.
        /// </summary>
        public static void ShowFireworks(UIWidget widget, int count = 6)
        {
            Bounds rect = widget.GetWorldBounds();
            for (int i = 0; i < count; i++)
            {
                CmpUIAnim.ShootConfettiBall(new Vector2(UnityEngine.Random.Range(rect.min.x, rect.max.x), rect.min.y));
            }
        }

        public static void ShowFireworkLine(UIWidget widget, int count = 6, float shootDelay = 0f, bool goRight = true)
        {
            Bounds rect = widget.GetWorldBounds();
            ShowFireworkLine(rect, count, shootDelay, goRight, null);
        }

        /// <summary>
        /// Spaces count shots evenly along the bottom edge of the bounds, each at the centre of its
        /// slot: for a width of 6 starting at 0 with count 3, space is 2 and x is 1, 3 and 5. Shots
        /// are delayed by 0, shootDelay, 2*shootDelay and so on in firing order, and goRight false
        /// fires from the right end first. onFinished is scheduled one step after the last shot,
        /// e.g. at 0.3 s for three shots 0.1 s apart.
        /// </summary>
        public static void ShowFireworkLine(Bounds b, int count = 6, float shootDelay = 0, bool goRight = true, Action onFinished = null)
        {
            float space = b.size.x / count;
            float adjust = space / 2f;
            int incr = 0;
            for (int i = goRight ? 0 : count - 1; goRight ? i < count : i >= 0; i += goRight ? 1 : -1)
            {
                float bonus = (i + 1) * space;
                float x = b.min.x + bonus - adjust;
                Vector2 pos = new Vector2(x, b.min.y);
                Game.DelayedFunction(() => { CmpUIAnim.ShootConfettiBall(pos); }, (incr) * shootDelay);
                incr++;
            }
            Game.DelayedFunction(onFinished, (incr++) * shootDelay);
        }

        /// <summary>
        /// Caps the coin count at Game.def.maxMiniCoins, so a sell cost of 3 shoots 3 coins and a
        /// cost above the cap shoots the cap.
        /// </summary>
        public static void ShowCoins(UIWidget widget, int sellCost)
        {
            int count = Mathf.Min(sellCost, Game.def.maxMiniCoins);
            ShowCoinCount(widget, count);
            
        }

        public static void ShowCoinCount(UIWidget widget, int count)
        {
            Bounds rect = widget.GetWorldBounds();
            for (int i = 0; i < count; i++)
            {
                CmpUIAnim.ShootCoin(new Vector2(UnityEngine.Random.Range(rect.min.x, rect.max.x), rect.min.y));
            }
        }

        public static void ShowMysteryChestPopup(MysteryChestInst mysteryChest, Action onComplete)
        {
            UIShowMysteryChestPopupRequest request = new UIShowMysteryChestPopupRequest
            {
                type = UIType.SubScreen,
                subType = UISubType.SubScreenMysteryChestBonus,
                mysteryChest = mysteryChest,
                onComplete = onComplete
            };
            SubScreenRequests.Enqueue(request);
        }

        /// <summary>
        /// Check if an active screen is already requested to be shown and if not make a new request;
        /// </summary>
        /// <param name="subType"></param>
        public static void ShowScreen(UISubType subType)
        {
            // A request is added only when no screen request is pending and the subtype differs
            // from the active screen, so further calls in the same frame, or calls for the screen
            // already shown, are dropped.
            if (ScreenRequests.Count == 0)
            {
                if (activeScreen == null || (activeScreen != null && activeScreen.subType != subType))
                {
                    ScreenRequests.Enqueue(MakeRequest(subType, UIType.Screen));
                }
            }
        }

        /// <summary>
        /// Builds and prepares a screen ahead of time without queueing it: the instance is cached,
        /// given a plain request of its subtype and told to Preload, but it does not become
        /// activeScreen.
        /// </summary>
        public static UIBase PreLoadScreen(UISubType subType)
        {
            UIRequest request = new UIRequest(subType, UIType.Screen);
            UIBase screen = GetScreen(subType);
            screen.gameObject.SetActive(true); // active so inawake happens and panels can cache themselves.
            screen.SetContent(request);
            screen.Preload();
            return screen;
        }

        /// <summary>
        /// Requests the screen recorded by CanShowScreen, under the same rules as ShowScreen.
        /// </summary>
        public static void ShowPreviousScreen()
        {
            ShowScreen(previousScreen.subType);
        }

		/// <summary>
		/// Only queues when no subscreen request is pending; unlike popups, extra subscreen
		/// requests are dropped.
		/// </summary>
		public static void ShowSubScreen(UISubType subType)
		{
			if (SubScreenRequests.Count == 0){
				SubScreenRequests.Enqueue(MakeRequest(subType, UIType.SubScreen));
			}
		}

		/// <summary>
		/// Popups are always queued, so several can wait in line and show one after another.
		/// </summary>
		public static void ShowPopup(UISubType subType)
		{
			PopupRequests.Enqueue(MakeRequest(subType, UIType.Popup));
		}

		/// <summary>
		/// Checks if the transitionIn or transitionOut state is happening
		/// </summary>
		public static bool TransitionInProgress()
		{
			bool result = false;
			if ((activeScreen != null &&
				 (activeScreen.state == UIBase.State.TransIn || activeScreen.state == UIBase.State.TransOut)) ||
				(activeSubscreen != null &&
				 (activeSubscreen.state == UIBase.State.TransIn || activeSubscreen.state == UIBase.State.TransOut)) ||
				(activePopup != null &&
				 (activePopup.state == UIBase.State.TransIn || activePopup.state == UIBase.State.TransOut)))
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Projects a position seen by the main camera into local coordinates under the UI camera,
		/// reduced with Vec2, so the returned vector has z = 0.
		/// </summary>
		public static Vector3 WorldToUI(Vector3 pos)
		{
			return  NGUIMath.WorldToLocalPoint(pos, Game.mainCamera, Camera, null).Vec2();
        }

        /// <summary>
        /// The camera's bottom-left corner in world space, from screen pixel (0, 0); the max edges
        /// add Height or Width to it.
        /// </summary>
        public static float MinY()
        {
            return Camera.ScreenToWorldPoint(Vector3.zero).y;
        }

        public static float MaxY()
        {
            return MinY() + Height();
        }

        public static float MinX()
        {
            return Camera.ScreenToWorldPoint(Vector3.zero).x;
        }

        public static float MaxX()
        {
            return MinX() + Width();
        }

		/// <summary>
		/// Twice the orthographic size, which is 2 units with the size set in SetSettings; Width
		/// scales it by the aspect ratio, e.g. 2 * 0.5625 = 1.125 in a 9:16 portrait window.
		/// </summary>
		public static float Height()
		{
			float val = 2f * Camera.orthographicSize;
			return val;
		}

        public static float Width()
        {
			float val = Height() * Camera.aspect;
			return val;
        }

        /// <summary>
        /// Corner and edge-midpoint helpers in UI-camera world space, built from the Min, Max,
        /// Width and Height values above.
        /// </summary>
        public static Vector2 TopLeft()
        {
            return new Vector2(UI.MinX(), UI.MaxY());
		}

		public static Vector2 TopRight()
		{
			return new Vector2(UI.MaxX(), UI.MaxY());
		}

		public static Vector2 BotRight()
		{
			return new Vector2(UI.MaxX(), UI.MinY());
		}

		public static Vector2 BotLeft()
		{
			return new Vector2(UI.MinX(), UI.MinY());
		}

		public static Vector2 MidLeft()
		{
			return new Vector2(UI.MinX(), UI.MinY()+Height()/2);
		}

		public static Vector2 MidRight()
		{
			return new Vector2(UI.MaxX(), UI.MinY()+Height()/2);
		}

        public static Vector2 MidTop()
        {
            return new Vector2(UI.MinX() + Width()/2, UI.MaxY());
        }

        public static Vector2 MidBot()
        {
            return new Vector2(UI.MinX() + Width() / 2, UI.MinY());
        }

		/// <summary>
		/// These Local versions use FinalCamBounds, a box centred at zero with the size of
		/// FinalSize; with a size of 720 by 1280 the top-left is (-360, 640) and the mid-left
		/// (-360, 0).
		/// </summary>
		public static Vector2 LocalTopLeft()
		{
			Bounds cb = FinalCamBounds();
			return new Vector2(cb.min.x, cb.max.y); 
		}

		public static Vector2 LocalTopRight()
		{
			Bounds cb = FinalCamBounds();
			return new Vector2(cb.max.x, cb.max.y); 
		}

		public static Vector2 LocalBotRight()
		{
			Bounds cb = FinalCamBounds();
			return new Vector2(cb.max.x, cb.min.y); 
		}

		public static Vector2 LocalBotLeft()
		{
			Bounds cb = FinalCamBounds();
			return new Vector2(cb.min.x, cb.min.y);
		}

        public static Vector2 LocalMidLeft()
        {
            Bounds cb = FinalCamBounds();
            return new Vector2(cb.min.x, 0);
        }

        public static Vector2 LocalMidRight()
        {
            Bounds cb = FinalCamBounds();
            return new Vector2(cb.max.x, 0);
        }

        public static Vector2 LocalMidTop()
        {
            Bounds cb = FinalCamBounds();
            return new Vector2(0, cb.max.y);
        }

        public static Vector2 LocalMidBot()
        {
            Bounds cb = FinalCamBounds();
            return new Vector2(0, cb.min.y);
        }

		/// <summary>
		/// Camera bounds in world space through ToWorldBounds, or an empty Bounds when no camera is
		/// found.
		/// </summary>
		public static Bounds CamBounds()
		{
            Bounds val = Camera != null ? Camera.ToWorldBounds() : new Bounds();
			return val;
		}

		/// <summary>
		/// World units per design pixel on each axis: the camera bounds divided by the settings'
		/// width and height, e.g. 1.125 units across a design width of 720 gives about 0.0016 per
		/// pixel.
		/// </summary>
		public static Vector2 GetPixelSize()
		{
			var camBounds = CamBounds();
			var desWidth = CurrentSettings.Width;
			var desHeight = CurrentSettings.Height;
			var unitWidth = camBounds.size.x / desWidth;
			var unitHeight = camBounds.size.y / desHeight;
			Vector2 result = new Vector2(unitWidth, unitHeight);
			return result;
		}

		/// <summary>
		/// Centred at the origin, and empty when no camera exists.
		/// </summary>
		public static Bounds FinalCamBounds()
		{
            Bounds val = Camera != null ? new Bounds(Vector3.zero, FinalSize()) : new Bounds();
			return val;
		}

		/// <summary>
		/// Helper function to create an object and anchor it on creation
		/// </summary>
		public static UIWidget GetAnchoredWidget(UIPosition position, GameObject target, bool updateAnchorsOnUpdate)
		{
			UIWidget obj = new GameObject (position.ToString ()).transform.AddComponent<UIWidget> ();
			obj.transform.SetParent (target.transform, false);
			// A Center widget is left unanchored at the target's local origin; every other
			// position is anchored, refreshed every update or only on enable as requested.
			if (position != UIPosition.Center)
			{
				obj.updateAnchors = updateAnchorsOnUpdate ? UIRect.AnchorUpdate.OnUpdate : UIRect.AnchorUpdate.OnEnable;
				SetWidgetAnchors(position, obj, target);
			}
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			return obj;
        }

        /// <summary>
        /// Each case passes relative edge positions and pixel offsets for left, bottom, right and
        /// top, where 0 is the target's left or bottom edge, 0.5 its middle and 1 its right or top
        /// edge. Some cases add offsets of one pixel on either side of the anchor line, others use
        /// zero offsets and pin the widget to a point. Center and any other position set no
        /// anchors.
        /// </summary>
        public static void SetWidgetAnchors(UIPosition position, UIWidget obj, GameObject target)
        {
			switch (position)
			{
				case UIPosition.BottomCenter:
					obj.SetAnchor(target, .5f, -1, 0, -1, .5f, 1, 0, 1);
					break;
				case UIPosition.BottomLeft:
					obj.SetAnchor(target, 0, -1, 0, -1, 0, 1, 0, 1);
					break;
				case UIPosition.BottomRight:
					obj.SetAnchor(target, 1, 00, 0, 0, 1, 0, 0, 0);
					break;
				case UIPosition.MidLeft:
					obj.SetAnchor(target, 0, -1, .5f, -1, 0, 1, .5f, 1);
					break;
				case UIPosition.MidRight:
					obj.SetAnchor(target, 1, 0, .5f, -1, 1, 0, .5f, 1);
					break;
				case UIPosition.TopCenter:
					obj.SetAnchor(target, .5f, 0, 1, 0, .5f, 0, 1, 0);
					break;
				case UIPosition.TopLeft:
					obj.SetAnchor(target, 0, 0, 1, 0, 0, 0, 1, 0);
					break;
				case UIPosition.TopRight:
					obj.SetAnchor(target, 1, 0, 1, 0, 1, 0, 1, 0);
					break;
			}
		}

		/// <summary>
		/// Sizes the widget to the cached UI size plus 10 units on each axis, e.g. 720 by 1280
		/// becomes 730 by 1290, so it slightly overfills the view.
		/// </summary>
		public static void SetMaxDimensions(UIWidget widget)
		{
			if (widget != null)
			{
				widget.SetDimensions ((int)cachedSize.x + 10, (int)cachedSize.y + 10);
			}
		}

		//******************************************************************************
		// TWEENING
		//******************************************************************************
		public static void AddTweenFromTo(GameObject obj, Vector2 from, Vector2 to, AnimationCurve curve, out TweenPosition tweenPos)
		{
			tweenPos = obj.AddComponent<TweenPosition> ();
			tweenPos.from = from;
			tweenPos.to = to;
			tweenPos.animationCurve = curve;
			tweenPos.style = UITweener.Style.Loop;
			
		}

        public static void SetTabSelected(bool selected, UISprite tabSprite)
        {
            tabSprite.spriteName = selected ? "tab_selected" : "tab";
        }

        /// <summary>
        /// A selected tab raises its icon from y = 10 to 12 and runs the tween from its beginning;
        /// a deselected tab disables the tween and resets it.
        /// </summary>
        public static void SetTabSelected(bool selected, UISprite tabSprite, UISprite tabIcon, TweenPosition tween)
        {
            SetTabSelected(selected, tabSprite);
            tabSprite.spriteName = selected ? "tab_selected" : "tab";
            tabIcon.transform.localPosition = new Vector3(0, selected ? 12 : 10);
            tween.enabled = selected;
            tween.ResetToBeginning();
        }

        /// <summary>
        /// Cleans up the page and page-button components and empties the slot list so the pages can
        /// be rebuilt.
        /// </summary>
        public static void ResetPagesAndMiniSelections(List<CmpPage<CmpInventoryRow>> invPages, List<CmpMiniSelection> miniSelections, List<CmpInventorySlot> totalInvSlots)
        {
            UIComponents.CleanupTinyCmpList(invPages);

            // remove our old page buttons
            UIComponents.CleanupTinyCmpList(miniSelections);
            totalInvSlots.Clear();
        }

        /// <summary>
        /// Numbers every slot by its list position and wires its click, and optionally its long
        /// press, to the shared callback with that index.
        /// </summary>
        public static void SetPagesCallBacks(List<CmpInventorySlot> totalInvSlots, Action<int, bool, bool> callback, Action longPushcallback = null)
        {
            for (int i = 0; i < totalInvSlots.Count; i++)
            {
                // The loop variable is copied into a fresh local on each pass; the delegates
                // capture that copy, whereas capturing i directly would give every slot the loop's
                // final value.
                int index = i;
                totalInvSlots[i].index = index;
                // for inventory select, also selects the minimenu.
                totalInvSlots[i].SetClickCallback(delegate ()
                    {
                        callback(index, false, true);
                    });
                if (longPushcallback != null)
                {
                    totalInvSlots[i].SetLongPressCallback(delegate ()
                    {
                        callback(index, false, true);
                        longPushcallback();
                    });
                }
            }
        }

		// queues event on screen when it is activated, set which screen to show it on using the UISubType filter
		public static void QueueEventOnScreen(string title, string body, UIAnimationType iconAnim = UIAnimationType.NONE,
            float showTime = 3, UISubType screen = UISubType.None, Action onDoneShowingEvent = null)
        {
            CmpEventContent content = new CmpEventContent()
            {
                title = title,
                body = body,
                showTime = showTime,
                animType = iconAnim,
                OnDoneShowingEvent = onDoneShowingEvent
            };

            // An event goes straight to the active screen when it matches the filter, with None
            // matching any screen. Otherwise it waits in _queuedScreenEvents under the filter
            // subtype until HandleUIExecution shows a matching screen.
            if (activeScreen != null && (screen == UISubType.None || activeScreen.subType == screen))
            {
                activeScreen.QueueEvent(content);
            }
            else
            {
                // The list for a filter is created on its first event and kept afterwards.
                if (!_queuedScreenEvents.ContainsKey(screen))
                    _queuedScreenEvents.Add(screen, new List<CmpEventContent>());

                _queuedScreenEvents[screen].Add(content);
            }
        }

        /// <summary>
        /// Copies one atlas sprite into its own texture and wraps it in a Sprite covering that
        /// whole texture, pivoted at the centre unless a pivot is given.
        /// </summary>
        public static Sprite ExtractSpriteFromAtlas(UIAtlas atlas, string spriteName, Vector2? pivot = null)
        {
            int width; int height;
            Texture2D tex = ExtractTexFromAtlas(atlas, spriteName, out width, out height);
            tex.anisoLevel = 0;  // these are done in default sprites, i dont trust them tho 
            tex.filterMode = FilterMode.Point;
            tex.wrapMode = TextureWrapMode.Repeat;

            if(pivot == null)
            {
                pivot = new Vector2(0.5f, 0.5f);
            }

            Rect newRect = new Rect(0, 0, width, height); 
            Sprite sp = Sprite.Create(tex, newRect, pivot.Value, 32); // 32 is a guess at the type
            return sp;
        }

        public static Texture2D ExtractTexFromAtlas(UIAtlas atlas, string spriteName)
        {
            int width; int height;
            return ExtractTexFromAtlas(atlas, spriteName, out width, out height);
        }

        /// <summary>
        /// Copies the sprite's rectangle out of the atlas pixels into a new point-filtered texture
        /// and reports its size through the out parameters. It returns null when the clamped width
        /// or height is 0. The atlas texture has to be a readable Texture2D, since GetPixels32
        /// reads it on the CPU.
        /// </summary>
        public static Texture2D ExtractTexFromAtlas(UIAtlas atlas, string spriteName, out int newWidth, out int newHeight)
        {

            UISpriteData newSprite = atlas.GetSprite(spriteName);
            Texture2D atlasTex = atlas.texture as Texture2D;
            Color32[] origTexPixels = atlasTex.GetPixels32();

            int origAtlasWidth = atlasTex.width;
            int origAtlasHeight = atlasTex.height;

            // Bounds are clamped into the atlas, and reads beyond xMax or yMax repeat the last
            // column or row instead of running outside.
            int xMin = Mathf.Clamp(newSprite.x, 0, origAtlasWidth);
            int yMin = Mathf.Clamp(newSprite.y, 0, origAtlasHeight);
            int xMax = Mathf.Min(xMin + newSprite.width, origAtlasWidth - 1);
            int yMax = Mathf.Min(yMin + newSprite.height, origAtlasHeight - 1);

            newWidth = Mathf.Clamp(newSprite.width, 0, origAtlasWidth);
            newHeight = Mathf.Clamp(newSprite.height, 0, origAtlasHeight);
            if (newWidth == 0 || newHeight == 0)
            {
                return null;
            }
            Color32[] newTexPixels = new Color32[newWidth * newHeight];

            for (int y = 0; y < newHeight; y++)
            {
                int localYMin = yMin + y;
                if (localYMin > yMax)
                {
                    localYMin = yMax;
                }

                for (int x = 0; x < newWidth; x++)
                {
                    int localXMin = xMin + x;
                    if (localXMin > xMax)
                    {
                        localXMin = xMax;
                    }

                    // localY is the destination index and localX the source index. Sprite rows
                    // count from the top while GetPixels32 and SetPixels32 count from the bottom,
                    // so both indices are flipped: in a 4 by 4 atlas, a sprite at x 1, y 0 sized 2
                    // by 1 copies its first pixel from source index (4 - 1 - 0) * 4 + 1 = 13 into
                    // destination index (1 - 1 - 0) * 2 + 0 = 0.
                    int localY = (newHeight - 1 - y) * newWidth + x;
                    int localX = (origAtlasHeight - 1 - localYMin) * origAtlasWidth + localXMin;
                    newTexPixels[localY] = origTexPixels[localX];
                }
            }

            Texture2D newTex = new Texture2D(newWidth, newHeight);
            newTex.name = newSprite.name;
            newTex.filterMode = FilterMode.Point;
            newTex.SetPixels32(newTexPixels);
            newTex.Apply();

            return newTex;

        }

        /// <summary>
        /// Each getter passes its kind, cache and folder, e.g. "UI/Popups/" for popups.
        /// </summary>
        private static UIBase GetScreen(UISubType subType)
		{
			return GetGenericUI(UIType.Screen, subType, ScreensCache, prefabsPath + screensName + "/");
		}

		private static UIBase GetSubScreen(UISubType subType)
		{
			return GetGenericUI(UIType.SubScreen, subType, SubScreensCache, prefabsPath + subScreensName + "/");
		}

		private static UIBase GetPopup(UISubType subType)
		{
			return GetGenericUI(UIType.Popup, subType, PopupsCache, prefabsPath + popupsName + "/");
		}

		/// <summary>
		/// Returns the cached instance for the subtype, or on first use loads the prefab at the
		/// folder plus the subtype name, instantiates it under the camera, stamps its kind and
		/// subtype and caches it. The transform is Reset on every call, whether the instance is new
		/// or reused.
		/// </summary>
		private static UIBase GetGenericUI(UIType type, UISubType subType, Dictionary<UISubType, UIBase> objs, string prefabFolder)
		{
            UIBase obj;
            if (objs.TryGetValue(subType, out obj) == false)
            {
                string path = prefabFolder + subType; // get path
                var tempObj = Game.LoadRes<UIBase> (path); // load at path

                if (tempObj) // make UI if prefab loaded
                {
                    obj = NewUI<UIBase>(tempObj, Vector3.zero, Quaternion.identity); // create UI gameObject
                    obj.type = type;
                    obj.subType = subType;
                    objs[subType] = obj; // cache result for later
                }
            }
            obj.transform.Reset ();

			return obj;
		}

        /// <summary>
        /// Instantiates under main_T and copies the prefab's name, which drops the "(Clone)" suffix
        /// Unity adds.
        /// </summary>
        public static T NewUI<T>(Component prefab, Vector3 _pos, Quaternion rot) where T : Component
        {
            T obj = UnityEngine.Object.Instantiate(prefab, _pos, rot, main_T) as T;
            obj.transform.name = prefab.name;
            return obj;
        }

		/// <summary>
		/// Makes one dequeued request live. For a screen it first hands over the queued events
		/// meant for this subtype and then those meant for any screen, clearing both lists so each
		/// event is shown once, and marks the object as activeScreen; a subscreen or popup simply
		/// becomes the active one of its kind. The object is then activated, given its request
		/// before Init, and sorted with the order the settings give its kind.
		/// </summary>
		private static void HandleUIExecution(UIType type, UISubType subType, UIRequest request = null)
		{
			UIBase obj = null;
			int sortOrder = 0;

            switch(type)
            {
                case UIType.Screen:
                    obj = GetScreen(subType);

                    if (_queuedScreenEvents.ContainsKey(subType))
                    {
                        List<CmpEventContent> queuedEvents = _queuedScreenEvents[subType];
                        for (int i = 0; i < queuedEvents.Count; i++)
                        {
                            obj.QueueEvent(queuedEvents[i]);
                        }

                        _queuedScreenEvents[subType].Clear();
                    }

                    if (_queuedScreenEvents.ContainsKey(UISubType.None))
                    {
                        List<CmpEventContent> anyScreenEvents = _queuedScreenEvents[UISubType.None];
                        for (int i = 0; i < anyScreenEvents.Count; i++)
                        {
                            obj.QueueEvent(anyScreenEvents[i]);
                        }

                        anyScreenEvents.Clear();
                    }


                    activeScreen = obj;
                    sortOrder = currentSettings.screenSortOrder;
                    break;
                case UIType.SubScreen:
                    obj = GetSubScreen(subType);                    
                    activeSubscreen = obj;
                    sortOrder = currentSettings.subScreenSortOrder;
                    break;
                case UIType.Popup:
                    obj = GetPopup(subType);
                    activePopup = obj;
                    sortOrder = currentSettings.popupSortOrder;
                    break;
            }

			obj.gameObject.SetActive (true);
			obj.SetContent (request);
			obj.Init ();
			obj.panel.sortingOrder = sortOrder;
			obj.SetAlternateSortOrder();
            obj.SetTopAndBottomAnchors();
		}

		/// <summary>
		/// A function that builds a request
		/// </summary>
		/// <param name="sub">The subtype for all sub item type</param>
		/// <param name="type">Sets the type of request, this is for what kind of queue to go into</param>
		private static UIRequest MakeRequest(UISubType sub, UIType type)
		{
			UIRequest request = new UIRequest (sub, type);
			return request;
		}

		/// The next functions CanShowScreen/SubScreen/Popup exist to backup the current active obj,
		/// close it, then advance to activate the new object. Doing all the manipulation here makes
		/// it allows us to funnel all obj activation to the UIRoot for management.
		private static bool CanShowScreen ()
		{
			// Recorded before the state check, on every call, so ShowPreviousScreen returns to the
			// screen that was current when the latest screen request was considered.
			previousScreen = activeScreen;
			bool result = GenericStateCheck (activeScreen);
			return result;
		}

		private static bool CanShowSubScreen ()
		{
			bool result = GenericStateCheck(activeSubscreen);
			return result;
		}

		private static bool CanShowPopup()
		{
			bool result = true;
			result = GenericStateCheck(activePopup);
			return result;
		}

		public static bool IsShowingPopup()
		{
			return activePopup != null;
		}
		
		/// <summary>
		/// Makes a screen current directly, outside the queue: it is marked Active with focus and
		/// initialised without SetContent or a sort order change.
		/// </summary>
		public static void SetActiveScreen(UIBase screen)
		{
	      activeScreen = screen;  
          screen.state = UIBase.State.Active;
          screen.hasFocus = true;
          screen.Init ();
          screen.SetTopAndBottomAnchors();
		}

		/// <summary>
		/// Decides whether the slot of a kind is free for a new object. An empty slot is free. An
		/// Active object is asked to Close and the answer is no for now, and TransIn or TransOut
		/// also answer no. Once the object reports NotActive its GameObject is deactivated and the
		/// answer is yes, so a swap spans several ticks: close on the first, wait through TransOut,
		/// and show the new object when NotActive is seen.
		/// </summary>
		private static bool GenericStateCheck(UIBase uiObject)
		{
			bool result = false;
			if (uiObject == null)
			{
				result = true;
			}
			else
			{
				switch (uiObject.state)
				{
					case UIBase.State.Active:
                        uiObject.Close ();
						result = false;
						break;
					case UIBase.State.TransIn:
						result = false;
						break;
					case UIBase.State.TransOut:
						result = false;
						break;
					case UIBase.State.NotActive:
						result = true;
						uiObject.gameObject.SetActive (false);
						uiObject = null;
						break;
				}
			}

			return result;
		}

        /// <summary>
        /// A function to test if the object is still active
        /// </summary>
        /// <param name="uiObject">The object being tested</param>
        /// <returns>Returns true if it is still active</returns>
		private static bool StillActive(ref UIBase uiObject)
		{
			if (uiObject.state == UIBase.State.NotActive)
			{
				uiObject.hasFocus = false;
				uiObject.gameObject.SetActive (false);
				uiObject = null;
                return false;
			}
            else
            {
                return true;
            }
		}

        /// <summary>
        /// UI size in root units: the screen is scaled by the root's active height over its pixel
        /// height, each side rounded up. A 1080 by 1920 screen with an active height of 1280 gives
        /// 720 by 1280.
        /// </summary>
        public static Vector2 FinalSize()
        {
            float manual = (float)uiRoot.activeHeight / (float)Screen.height;
            float width = (int)Mathf.Ceil(Screen.width * manual);
            float height = (int)Mathf.Ceil(Screen.height * manual);
            return new Vector2(width, height);
        }

        /// <summary>
        /// Divides the screen size by the ratio of design height to pixel height, each side rounded
        /// up: with a design height of 1280 on a 1080 by 1920 screen the ratio is about 0.667 and
        /// the size about 1620 by 2880, which is passed to Mult with the coordinates.
        /// </summary>
        public static Vector2 ToWorldCoords(Vector2 uiCameraChildCoords)
        {
            float manual = (float)CurrentSettings.Height / (float)Screen.height;
            float width = (int)Mathf.Ceil(Screen.width / manual);
            float height = (int)Mathf.Ceil(Screen.height / manual);
            return uiCameraChildCoords.Mult(new Vector2(width, height));
        }

        /// <summary>
        /// Matches only an iPhone player whose screen reports exactly 1125 by 2436 pixels, so the
        /// same device held in landscape does not match.
        /// </summary>
        public static bool IsIphoneX()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer && Screen.width == 1125 && Screen.height == 2436;
        }

		/// <summary>
		/// Ensures the item has a UIDragScrollView bound to the scroll view, reusing an existing
		/// one, so dragging the item scrolls the view.
		/// </summary>
		public static UIDragScrollView MakeSVItem(GameObject It, UIScrollView SV)
		{
			UIDragScrollView Result = It.GetOrAddComponent<UIDragScrollView> ();
			Result.scrollView = SV;
			return Result;
		}

		public static UIDragScrollView MakeSVItem(Component It, UIScrollView SV)
		{
			UIDragScrollView Result = It.GetOrAddComponent<UIDragScrollView>();
			Result.scrollView = SV;
			return Result;
		}

		/// <summary>
		/// Adds or reuses a UICenterOnChild on the parent and centres on the target; when centring
		/// finishes it runs the callback and destroys the component, so the centring happens once.
		/// </summary>
		public static void OneShotCenterOn(Transform Parent, Transform Target, Action OnFinished = null)
		{
			UICenterOnChild Center = Parent.GetOrAddComponent<UICenterOnChild>();
			Center.CenterOn (Target);
			Center.onFinished = () => 
			{
				OnFinished.SafeInvoke ();
				Game.DestroyIt(Center);
			};
		}

		/// <summary>
		/// Bobs a transform while the condition holds: each cycle moves down by half the amount, up
		/// by the full amount and down by half again, ending where it started. With Amount 10 and
		/// Speed 2 that is 5 units over 0.5 s, 10 over 1 s and 5 over 0.5 s. The condition is only
		/// checked between whole cycles; afterwards the original position is restored if the
		/// transform still exists, then OnDone runs.
		/// </summary>
		public static IEnumerator HoverItWhileCR(Transform It, int Amount, float Speed, Func<bool> Condition = null, Action OnDone = null)
		{
			// Original image is at the top position and we're moving down
			Vector3 OriginalP = It.localPosition;
			float Duration = 1 / Speed;

			if (Condition == null)
			{
				// Without a condition, bobbing lasts while the transform exists and is active in
				// the hierarchy.
				Condition = () =>
				{
					return It != null && It.gameObject.activeInHierarchy;
				};
			}

			while(Condition())
			{
				// Lerp it down
				yield return Game.Run (MoveItLocalCR (It, ToOffsetY (-Amount * 0.5f), Duration));

				// Lerp it up
				yield return Game.Run (MoveItLocalCR (It, ToOffsetY (Amount), Duration * 2));

				// Back down...
				yield return Game.Run (MoveItLocalCR (It, ToOffsetY (-Amount * 0.5f), Duration));
			}

			if (It)
			{
				It.localPosition = OriginalP;
			}

			OnDone.SafeInvoke ();
		}

		/// <summary>
		/// Moves the target from its current local position to the one the displacement gives.
		/// Progress uses unscaled time, so it still runs while the time scale is 0, and a curve may
		/// overshoot because the lerp is unclamped. The exact end position is set at the finish,
		/// and a duration of 0 or less jumps there at once. A target missing at the start does
		/// nothing and skips OnFinished; one destroyed midway stops the loop and OnFinished still
		/// runs.
		/// </summary>
		public static IEnumerator MoveItLocalCR(Transform Target, Displacement D, float Duration, AnimationCurve Curve = null, Action OnFinished = null)
		{
			if (Target)
			{
				Vector3 CurrentPosition = Target.localPosition;
				Vector3 TargetPosition = D.GetValueFrom (CurrentPosition);
				if (Duration > 0)
				{
					var t = 0f;
					while (t < 1f && Target)
					{
						t += Time.unscaledDeltaTime / Duration;
						Target.localPosition = Vector3.LerpUnclamped (CurrentPosition, TargetPosition, Curve == null ? t : Curve.Evaluate (t));
						yield return null;
					}
				}

				if (Target)
				{
					Target.localPosition = TargetPosition;
				}

				OnFinished.SafeInvoke ();
			}
		}

		/// <summary>
		/// These helpers fill only the named fields of a Displacement; unset fields stay null and
		/// GetValueFrom treats them as unchanged.
		/// </summary>
		public static Displacement ToOffset(float X, float Y)
		{
			return new Displacement{ OffsetX = X, OffsetY = Y };
		}

		public static Displacement ToOffset(Vector2 Value)
		{
			return ToOffset (Value.x, Value.y);
		}

		public static Displacement ToOffsetX(float Value)
		{
			return new Displacement{ OffsetX = Value };
		}

		public static Displacement ToOffsetY(float Value)
		{
			return new Displacement{ OffsetY = Value };
		}

		public static Displacement ToPositionY(float Value)
		{
			return new Displacement{ PositionY = Value };
		}

		public static Displacement ToPositionX(float Value)
		{
			return new Displacement{ PositionX = Value };
		}

		public static Displacement ToPosition(Vector2 Position)
		{
			return new Displacement{ PositionX = Position.x, PositionY = Position.y };
		}

		public static Displacement ToPosition(float X, float Y)
		{
			return new Displacement{ PositionX = X, PositionY = Y };
		}

		public static Displacement ToZero()
		{
			return ToPosition (0, 0);
		}

		public static Displacement ToZeroX()
		{
			return ToPositionX (0);
		}

		public static Displacement ToZeroY()
		{
			return ToPositionY (0);
		}

		/// <summary>
		/// Describes a target as absolute coordinates, relative offsets or both; GetValueFrom
		/// decides how they combine.
		/// </summary>
		public struct Displacement
		{
			public float? PositionX;
			public float? PositionY;
			public float? OffsetX;
			public float? OffsetY;

			/// <summary>
			/// Absolute positions win: if either PositionX or PositionY is set, offsets are ignored
			/// and an unset axis keeps its current value. Otherwise the offsets are added, with
			/// unset ones counting as 0, and z always stays as it was. From (3, 4, 1), PositionY 0
			/// gives (3, 0, 1) and OffsetX 2 gives (5, 4, 1).
			/// </summary>
			public Vector3 GetValueFrom(Vector3 Current)
			{
				Vector3 Result = new Vector3();
				if (PositionX != null || PositionY != null)
				{
					Result.x = PositionX != null ? (float)PositionX : Current.x;
					Result.y = PositionY != null ? (float)PositionY : Current.y;
				}
				else
				{
					Result = Current + new Vector3 (OffsetX != null ? (float)OffsetX : 0, OffsetY != null ? (float)OffsetY : 0, 0);
				}

				Result.z = Current.z;

				return Result;
			}
		}

	    /// <summary>
	    /// Set by Init: -15 and 12 on the device IsIphoneX matches, 0 elsewhere.
	    /// </summary>
	    public static int TOP_BAR_OFFSET = 0;
	    public static int BOTTOM_BAR_OFFSET = 0;
    }
}
