/*
 * Runs the map screen where the player picks a level. Awake publishes the static instance and
 * registers InputHandler. Start builds the HUD, the level presentation screen and the camera, then
 * walks the marker folders to give each node its road and marker materials and to place the flag.
 * Update drives the camera, the pulsing next-level highlight, the HUD and the Escape key, and
 * InputHandler turns touches into camera drags or marker taps. A tap opens the presentation
 * screen, whose close callback either loads a level or brings the HUD back; the exit dialog field
 * is shared by input, Update and the dialog callbacks.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityUtils;

public class JapanMap : LevelBase
{
    //
    // Constants
    //
    private const float CameraMinimumX = -9.0f;
    /// <summary>
    /// Passed together with CameraMinimumX (-9) as the first two ScrollDetails arguments in
    /// InitialiseCamera.
    /// </summary>
    private const float CameraMaximumX = 8.5f;
    /// <summary>
    /// Also caps the frame time in Update, so a 0.5 s stall advances the camera, RealTime and the
    /// marker pulse by only 0.1 s.
    /// </summary>
    private const float CameraFrictionDelay = 0.1f;
    private const float CameraMaxVelocity = 15.0f;
    private const float CameraVelocityScalar = 0.7f;
    private const float CameraFriction = 0.5f;
    private const float CameraDragScale = 0.005f;

    //
    // Static publics
    //
    public static JapanMap TheJapanMap;

    //
    // Public senses
    //
    public AudioClip ShowAchievementSound;
    /// <summary>
    /// Each clip is paired with a volume; the volumes default to full and are passed along with the
    /// clip wherever it is played.
    /// </summary>
    public float ShowAchievementSoundVolume = 1.0f;

    public AudioClip SelectLevelButtonSound;
    public float SelectLevelButtonSoundVolume = 1.0f;

    public AudioClip BackToMainMenuButtonSound;
    public float BackToMainMenuButtonSoundVolume = 1.0f;

    public AudioClip BackToMainMenuAcceptButtonSound;
    public float BackToMainMenuAcceptButtonSoundVolume = 1.0f;

    public AudioClip BackToMainMenuCancelButtonSound;
    public float BackToMainMenuCancelButtonSoundVolume = 1.0f;

    // upgrades schticks
    public AudioClip StoreScreenButtonSound;
    public float StoreScreenButtonSoundVolume = 1.0f;

    public AudioClip StoreScreenBuyButtonSound;
    public float StoreScreenBuyButtonSoundVolume = 1.0f;

    public AudioClip UpgradesScreenButtonSound;
    public float UpgradesScreenButtonSoundVolume = 1.0f;

    public AudioClip UpgradesScreenGetUpgradeButtonSound;
    public float UpgradesScreenGetUpgradeButtonSoundVolume = 1.0f;

    public AudioClip UpgradesScreenCategoryButtonSound;
    public float UpgradesScreenCategoryButtonSoundVolume = 1.0f;

    public AudioClip UpgradesScreenUpgradeButtonSound;
    public float UpgradesScreenUpgradeButtonSoundVolume = 1.0f;

    //game flow text skip sound
    public AudioClip SkipGameFlowTextButtonSound;
    public float SkipGameFlowTextButtonSoundVolume = 1.0f;

    public AudioClip SkipRestOfCutsceneButtonSound;
    public float SkipRestOfCutsceneButtonSoundVolume = 1.0f;

    public AudioClip PopupDialogAcceptSound;
    public float PopupDialogAcceptSoundVolume = 1.0f;
    public AudioClip PopupDialogRejectSound;
    public float PopupDialogRejectSoundVolume = 1.0f;
    public AudioClip PopupDialogShowSound;
    public float PopupDialogShowSoundVolume = 1.0f;

    /// <summary>
    /// MarkerMaterialForNode picks from these; normal and experience levels share the two completed
    /// materials.
    /// </summary>
    public Material MarkerNormalLevelUnavailable;
    public Material MarkerExpLevelUnavailable;
    public Material MarkerNormalLevelUncompleted;
    public Material MarkerExpLevelUncompleted;
    public Material MarkerNormalLevelUncompletedHilite;
    public Material MarkerLevelCompleted;
    public Material MarkerLevelCompletedPerfect;
    /// <summary>
    /// Instantiated once in Start; the single instance is moved to the last completed level's
    /// marker and to each clicked marker.
    /// </summary>
    public Transform FlagPrefab;
    /// <summary>
    /// Chosen per node: available only when the preceding folder's level is completed.
    /// </summary>
    public Material RoadAvailableMaterial;
    public Material RoadUnavailableMaterial;

    public string _ = "_";

    //
    // Public properties with private getters
    //
    public bool HandleInput { private get; set; }
    /// <summary>
    /// Gates only the FingerUp marker tap, not dragging.
    /// </summary>
    public bool CanSelectLevels { private get; set; }

    //
    // Methods
    //
    public void ShowFakeStorePurchaseOption(InGameProduct product)
    {
    }
    /// <summary>
    /// Reached through MyUpgradesHUDInterface after its base call; within this class only Start and
    /// the interface's HandleInput setter turn input back on.
    /// </summary>
    private void UpgradesMenuOpened()
    {
        HandleInput = false;
    }

    /// <summary>
    /// Shows the confirmation dialog for leaving to the main menu; reached from the Escape key in
    /// Update and from the HUD through MyUpgradesHUDInterface.Exit.
    /// </summary>
    private void Exit()
    {
        JapanMapHUD.Enabled = false;
        // An existing dialog is destroyed before being replaced, so two never stack.
        if (m_backToMainDialog != null) {
            m_backToMainDialog.Destroy();
        };
        // The reject handler goes in as onDismiss and the back-to-main handler as onAccept; the
        // dialog spans the full UI width at the HUD's height.
        m_backToMainDialog = new JapanmapModalDialog(
            new Vector2(-UIManager.UIWindowRect.x, -UIManager.UIWindowRect.y),
            new Vector2(UIManager.UIScreenWidth, JapanMapHUD.Height),
            ManagedTextureID.UpgradeActionbar,
            ManagedTextureID.mapAccept,
            ManagedTextureID.mapCancel,
            LanguageManager.GetLocalizedString(LocalizedStringID.ExitToMainFromJapan),
            OnButtonClickReject,
            OnButtonClickBackToMainMenu,
            BackToMainMenuAcceptButtonSound,
            BackToMainMenuAcceptButtonSoundVolume,
            BackToMainMenuCancelButtonSound,
            BackToMainMenuCancelButtonSoundVolume,
            null, 0
        );
        // Group 32 stays disabled while the dialog is up; OnButtonClickReject re-enables it, while
        // leaving to the main menu does not need to.
        UIManager.EnableUIGroup(32u, false);
    }

    /// <summary>
    /// Failures are recorded with SaveException and rethrown, the same pattern Start and Update
    /// use.
    /// </summary>
    protected override void Awake() {
        try {
            HighlightMarkers = true;
            // Set before base.Awake so the static instance exists for anything that runs during
            // it.
            TheJapanMap = this;
            base.Awake();
            InGamePurchasingInterface.RequestProducts();
            // From here on, input events reach InputHandler.
            m_inputCollector.AddHandler(InputHandler, 0);
        }
        catch (System.Exception e) {
            SaveException(e);
            throw;
        }
    }

    /// <summary>
    /// Static, so the value survives across scenes; Awake resets it to true. When false, the
    /// next-level highlight is held at opaque white instead of pulsing.
    /// </summary>
    public static bool HighlightMarkers {
        get;
        set;
    }

    protected override void Start() {
        try {
            // True only with an active profile that has neither finished the map tutorial nor
            // bought an upgrade or experience; a null profile short-circuits to false.
            m_runGameFlowCommands = (ProfileManager.ActivePlayerProfile != null ) && (!ProfileManager.ActivePlayerProfile.CompletedJapanMapTutorial) && (!ProfileManager.ActivePlayerProfile.HasPurchasedUpgradeOrExp());

            //game flow text skip sound
            m_skipGameFlowTextButtonSound = SkipGameFlowTextButtonSound;
            m_skipGameFlowTextButtonSoundVolume = SkipGameFlowTextButtonSoundVolume;

            m_skipRestOfCutsceneButtonSound = SkipRestOfCutsceneButtonSound;
            m_skipRestOfCutsceneButtonSoundVolume = SkipRestOfCutsceneButtonSoundVolume;

            m_showAchievementSound = ShowAchievementSound;
            m_showAchievementSoundVolume = ShowAchievementSoundVolume;

            base.Start();
            // Applied after base.Start so these values are the ones in force.
            MasterVolume = 1.0f;
            CanSelectLevels = true;
            Paused = false;
            HandleInput = true;

            // The clouds object is optional; it is switched off only when found.
            if (RunningOniPad1) {
                GameObject cGo = GameObject.Find("map_clouds");
                if (cGo != null) {
                    cGo.active = false;
                }
            }

            // In letterbox mode CreateUIRectangle sizes the camera; otherwise the HUD strip is
            // removed from the top of the view. Example: Screen.height 768, HUD height 64 and
            // UIScale 1.5 give a 96-pixel strip and a 672-pixel-high rect starting at the bottom.
            if (LetterBoxMode) {
                CreateBorders();
            }

            var mauh = new MyUpgradesHUDInterface(this);
            JapanMapHUD = new JapanMapHUD(mauh, -UIManager.UIWindowRect.y) { Enabled = true };
            if (!LetterBoxMode) {
                Camera.pixelRect = new Rect(0, 0, Screen.width, Screen.height - Mathf.FloorToInt(JapanMapHUD.Height * UIManager.UIScale));
            }

            m_levelPresentationScreen = new LevelPresentationScreen(
                JapanMapHUD.Height,
                UIManager,
                LanguageManager,
                OnLevelPresentationClosed,
                LoadLevelPresentationTuningValues()
            );

            // The map must exist under this name. Render queues rise from map 1990 through roads
            // 1991 and markers 1992 to the highlight clone 1993, so each layer draws over the one
            // before.
            var mapPrefab = GameObject.Find("map_prefab").transform;
            foreach (var material in mapPrefab.renderer.materials) {
                material.renderQueue = 1990;
            }
            // The flag and the camera must exist before CreateMarkers, which moves the flag and
            // sets the camera's unzoomed X.
            m_flagDisplay = (Transform)Instantiate(FlagPrefab);
            InitialiseCamera();
            CreateMarkers();
        }
        catch (System.Exception e) {
            SaveException(e);
            throw;
        }
    }

    protected override void OnGUI()
    {
        base.OnGUI();
        if (m_backToMainDialog != null) {
            // The dialog is told whether this OnGUI pass is the repaint pass.
            var di = (Event.current.type == EventType.Repaint);
            m_backToMainDialog.OnGUI(di);
        }

        // Drawn last so the cursor appears over the dialog.
        if (m_showSoftwareCursor) {
            DrawSoftwareCursor();
        }
    }

    protected override void Update() {
        try {
            base.Update();

            // Recreates the camera controller if it is missing.
            if (m_cameraController == null) {
                InitialiseCamera();
            }

            var constrainedFrameTime = Mathf.Min(GetFrameTime(), CameraFrictionDelay);
            // Pausing zeroes game time only; the camera still receives the capped real frame time
            // as its third argument.
            var deltaGameTime = Paused ? 0.0f : constrainedFrameTime * m_timeMultiplier;
            UpdateWavePanItems();
            m_cameraController.Update(RealTime, deltaGameTime, constrainedFrameTime);

            // Uses game time, so the highlight pulse freezes while paused.
            UpdateNextMarkerBlending(deltaGameTime);
            if (JapanMapHUD != null) {
                JapanMapHUD.Update();
            }

            m_levelPresentationScreen.Update();

            if (m_ambientAudioSource != null) {
                m_ambientAudioSource.volume = AmbientVolume;
            }

            // RealTime advances after this frame's updates, which therefore see the previous
            // frame's value.
            RealTime += constrainedFrameTime;
            // Escape is ignored on iPhone, during a pending purchase and while game flow commands
            // run. It closes the innermost layer first: store or upgrades, then the presentation
            // screen, then an open dialog, and otherwise opens the dialog.
            if ((Application.platform != RuntimePlatform.IPhonePlayer) && Input.GetKeyDown(KeyCode.Escape) && !InGamePurchasingInterface.HasPendingTransaction && m_gameFlowController == null) {
                if (JapanMapHUD.StoreMenu().Enabled || JapanMapHUD.IsUpgradesScreenEnabled) {
                    JapanMapHUD.HardwareBackButtonClicked();
                }
                else if (m_levelPresentationScreen.IsOpen()) {
                    m_levelPresentationScreen.HardwareBackButtonClicked();
                }
                else if (m_backToMainDialog != null) {
                    // On Android a second back press confirms leaving; elsewhere it cancels the
                    // dialog.
                    if (Application.platform == RuntimePlatform.Android) {
                        OnButtonClickBackToMainMenu();
                    }
                    else {
                        OnButtonClickReject();
                    }
                }
                else {
                    Exit();
                }
            }
        }
        catch (System.Exception e) {
            SaveException(e);
            throw;
        }
    }

    protected override void CreateUIRectangle() {
        // The required width/height is an estimate - we know the bounds of our content, so work out a scale to fit it onto the screen.
        // In practice the width/height are the correct aspect ratio (roughly 16/9) - except when we run on an empty level the same as
        // the main menu, which is 4/3 - so iPad aspect ratio
        if (LetterBoxMode) {
            // We've already set pixel rect size 
            var wantedRatio = WantedSceneAspectRatio;
            // Only a screen narrower than the wanted ratio is changed; wider screens keep their
            // rect.
            var currentRatio = ((float)Screen.width) / ((float)Screen.height);
            if (currentRatio < wantedRatio) {
                // Shrink pixel rect in Y
                var offy = Mathf.Round(0.5f * Screen.height * (1.0f - currentRatio / wantedRatio));
                Camera.pixelRect = new Rect(0.0f, offy, Screen.width, Screen.height - 2.0f * offy);
            }
            m_uiScale = GetUIScale();
            // Half of the unused height, 96 pixels in the example above.
            BorderHeight = Mathf.RoundToInt(0.5f * (Screen.height - Camera.pixelRect.height));
            CreateLetterBoxUIRectangle();
        }
        else
        {
            base.CreateUIRectangle();
        }
    }

    /// <summary>
    /// Pulses the alpha of the next-level highlight clone, if one was made. The blend value moves
    /// by 2 per second and bounces between 0 and 1, giving a 1-second cycle.
    /// </summary>
    private void UpdateNextMarkerBlending(float deltaGameTime)
    {
        if (m_nextLevelMarkerHiliteMaterial != null)
        {
            Color markerColour = Color.white;
            if (HighlightMarkers)
            {
                if (m_nextLevelMarkerBlendIncrease)
                {
                    m_nextLevelMarkerBlendValue += 2.0f * deltaGameTime;
                    if (m_nextLevelMarkerBlendValue >= 1.0f)
                    {
                        // Overshoot is clamped before reversing, so the value stays within 0..1.
                        m_nextLevelMarkerBlendValue = 1.0f;
                        m_nextLevelMarkerBlendIncrease = false;
                    }
                }
                else
                {
                    m_nextLevelMarkerBlendValue -= 2.0f * deltaGameTime;
                    if (m_nextLevelMarkerBlendValue <= 0.0f)
                    {
                        m_nextLevelMarkerBlendValue = 0.0f;
                        m_nextLevelMarkerBlendIncrease = true;
                    }
                }

                // The sine eases both ends: a blend of 0, 0.5 and 1 gives alpha 0, 0.5 and 1.
                markerColour = new Color(1.0f, 1.0f, 1.0f, 0.5f + 0.5f * Mathf.Sin(Mathf.PI * (m_nextLevelMarkerBlendValue - 0.5f)));
            }
            m_nextLevelMarkerHiliteMaterial.SetColor("_Color", markerColour);
        }
    }

    /// <summary>
    /// Zoom settings come from the tuning values and scroll settings from the constants above. A
    /// new controller does not carry over an earlier controller's UnzoomedPositionX.
    /// </summary>
    private void InitialiseCamera()
    {
        var zoomDetails = new CameraController.ZoomDetails(
                                GameTuningValues.CameraZoomScaleFactor,
                                GameTuningValues.CameraZoomTargetZOffset,
                                GameTuningValues.CameraZoomRotationFactor,
                                GameTuningValues.CameraZoomMoveBackFactor1,
                                GameTuningValues.CameraZoomMoveBackFactor2);
        var scrollDetails = new CameraController.ScrollDetails(CameraMinimumX, CameraMaximumX, CameraDragScale, CameraVelocityScalar, CameraMaxVelocity, CameraFriction, CameraFrictionDelay, Camera);

        m_cameraController = new CameraController(Camera, scrollDetails, zoomDetails)
        {
            LeftScrollAllowed = true,
            RightScrollAllowed = true,
        };
    }

    /// <summary>
    /// Returns true when it consumes the event. Scroll events are handled whatever the dialog,
    /// finger or HandleInput state; finger events are handled only for Finger0 with no dialog open.
    /// </summary>
    private bool InputHandler(InputEvent inputEvent, FingerID finger)
    {
        if (m_cameraController != null)
        {
            if (inputEvent.Type == InputEvent.EventType.ScrollLeft)
            {
                // Shifts the scroll target in proportion to frame time and pressure. Example:
                // m_deltaTime 0.02 and pressure 1 move it 0.2 units left.
                m_cameraController.ForceScroll(0.01f, Camera.transform.position.x - 10.0f * m_deltaTime * inputEvent.Pressure);
                return true;
            }
            else if (inputEvent.Type == InputEvent.EventType.ScrollRight)
            {
                m_cameraController.ForceScroll(0.01f, Camera.transform.position.x + 10.0f * m_deltaTime * inputEvent.Pressure);
                return true;
            }
            else if ((m_backToMainDialog == null) && (finger == FingerID.Finger0))
            {
                // Blocked states return false, so the event is left unconsumed.
                if (!HandleInput || InGamePurchasingInterface.HasPendingTransaction || m_levelPresentationScreen.IsOpen())
                {
                    return false;
                }

                var inputPos = new Vector2(inputEvent.FingerX, inputEvent.FingerY);
                // The ray is kept in a field and reused by the down and up branches.
                m_ray = Camera.ScreenPointToRay(inputPos);
                if (inputEvent.Type == InputEvent.EventType.FingerDown)
                {
                    // A touch on the UI ends any drag instead of starting one.
                    if (UIManager.PositionOverUIElements(inputPos))
                    {
                        if (m_cameraController.CameraDragging)
                        {
                            m_cameraController.StopDrag(RealTime);
                        }
                    }
                    else
                    {
                        JapanMapHUD.CloseStoreMenu();
                        // Touching a marker starts nothing here; a marker is selected on FingerUp.
                        // Markers renamed "unavailable" no longer contain "marker", so touching
                        // one starts a drag instead.
                        if (!Physics.Raycast(m_ray.origin, m_ray.direction, out m_hit) ||
                            !m_hit.collider.transform.name.Contains("marker")) {
                            m_cameraController.BeginDrag();
                            if (m_backToMainDialog != null) {
                                m_backToMainDialog.Destroy();
                                m_backToMainDialog = null;
                            }
                            JapanMapHUD.Enabled = true;
                        }
                    }
                }
                else if (inputEvent.Type == InputEvent.EventType.FingerUp)
                {
                    // A tap is a FingerUp with no drag in progress, over a marker, while selection
                    // is allowed; otherwise any drag is ended.
                    if (!m_cameraController.CameraDragging && Physics.Raycast(m_ray.origin, m_ray.direction, out m_hit) && m_hit.collider.transform.name.Contains("marker") && CanSelectLevels) {
                        MarkerClicked(m_hit.collider.transform);
                    }
                    else if (m_cameraController.CameraDragging) {
                        m_cameraController.StopDrag(RealTime);
                    }
                }
                else if (inputEvent.Type == InputEvent.EventType.FingerMove)
                {
                    if (m_cameraController.CameraDragging)
                    {
                        m_cameraController.UpdateDrag(inputPos, m_previousFingerPosition, GetUIScale());
                    }
                }
                // Updated after down, move and up alike, so the first move's delta is measured
                // from the touch-down point.
                m_previousFingerPosition = inputPos;
                return true;
            }
        }

        return false;
    }

    protected override void LoadState(TextReader reader)
    {
        // Nothing to load
    }

    /// <summary>
    /// Returns the direct children of "markers" sorted by name with string.CompareTo, which
    /// compares character by character, so "node_10" sorts before "node_2". This order decides each
    /// folder's predecessor and so which levels unlock.
    /// </summary>
    private static IEnumerable<Transform> OrderFolders() {
        var folderList = new List<Transform>();

        var markers = GameObject.Find("markers");
        for (var i = 0 ; i != markers.transform.childCount ; ++i) {
            var childFolder = markers.transform.GetChild(i);
            folderList.Add(childFolder);
        }

        folderList.Sort((t1, t2) => t1.name.CompareTo(t2.name));
        return folderList;
    }

    /// <summary>
    /// Each top-level folder gets the folder sorted before it as its predecessor; the first has
    /// none, so its road and marker count as locked unless its own level is done.
    /// </summary>
    private void CreateMarkers() {
        var orderedFolders = OrderFolders();
        Transform previousFolder = null;
        foreach (var folder in orderedFolders)
        {
            previousFolder = InitialiseFolderItems(folder, previousFolder);
        }
    }

    /// <summary>
    /// Styles one node and returns it so the caller can use it as the next predecessor. Folders
    /// without "node_" in their name are returned untouched.
    /// </summary>
    private Transform InitialiseFolderItems(Transform markerFolder, Transform previousFolder)
    {
        if (markerFolder.name.Contains("node_"))
        {
            // Child nodes are handled first, each with this folder as its predecessor; their
            // return values are ignored, so a branch does not change the top-level chain.
            for (var i = 0; i < markerFolder.transform.childCount; ++i)
            {
                var childFolder = markerFolder.GetChild(i);
                if (childFolder.name.Contains("node_"))
                {
                    InitialiseFolderItems(childFolder, markerFolder);
                }
            }
            // Either "marker" or "marker_exp" must exist, because its renderer is used
            // unconditionally below.
            var marker = markerFolder.Find("marker");
            if (null == marker)
            {
                marker = markerFolder.Find("marker_exp");
            }
            Transform road = null;

            // The road is optional; the first child whose name contains "Road" is used.
            for (var i = 0; i < markerFolder.transform.childCount; ++i)
            {
                var child = markerFolder.GetChild(i);
                if (child.name.Contains("Road"))
                {
                    road = child;
                    break;
                }
            }

            // Initialise materials
            string levelName = LevelFromMarkerGroup(markerFolder.name);
            // The first tutorial name is replaced by the last, so tutorial progress is judged by
            // completing the final tutorial level.
            if (levelName == Main.TutorialLevelNames[0]) 
                levelName = Main.TutorialLevelNames[Main.TutorialLevelNames.Length - 1];
            string previousLevelName = ((null == previousFolder) ? string.Empty : LevelFromMarkerGroup(previousFolder.name));
            if (previousLevelName == Main.TutorialLevelNames[0])
                previousLevelName = Main.TutorialLevelNames[Main.TutorialLevelNames.Length - 1];
            bool levelCompleted = ProfileManager.IsCompletedLevel(levelName);
            // An empty previous name means no predecessor and skips the profile lookup.
            bool previousLevelCompleted = previousLevelName.Length > 0 && ProfileManager.IsCompletedLevel(previousLevelName);
            Material roadMaterial = previousLevelCompleted ? RoadAvailableMaterial : RoadUnavailableMaterial;
            // May also create the pulsing highlight clone as a side effect.
            Material markerMaterial = MarkerMaterialForNode(marker, levelName, levelCompleted, previousLevelCompleted);

            if (road != null)
            {
                road.renderer.material = roadMaterial;
                road.renderer.material.renderQueue = 1991;
            }

            marker.renderer.material = markerMaterial;
            marker.renderer.material.renderQueue = 1992;

            // The flag goes to the node of the last completed level, with any tutorial level
            // counted as the last tutorial.
            var protagonistLevelName = ProfileManager.LastCompletedLevel();
            if (Main.IsTutorialLevelName(protagonistLevelName))
                protagonistLevelName = Main.TutorialLevelNames[Main.TutorialLevelNames.Length - 1];
            if (protagonistLevelName == levelName)
            {
                var startMarker = markerFolder;
                // Nodes whose name contains "_SD" hand the flag to their nearest ancestor without
                // "_SD". That ancestor's own marker is renamed only after its children are
                // processed, so Find("marker") still finds it here.
                while (startMarker.name.Contains("_SD"))
                {
                    startMarker = startMarker.parent;
                }

                var nonSDMarker = startMarker.Find("marker");

                m_flagDisplay.position = nonSDMarker.position;
                if (m_cameraController != null)
                {
                    // Keeps the camera's unzoomed X on the flag, as long as the controller already
                    // exists.
                    m_cameraController.UnzoomedPositionX = m_flagDisplay.position.x;
                }
            }

            // Renaming hides the marker from the "marker" name checks in InputHandler, so a locked
            // level cannot be tapped.
            if (!levelCompleted && !previousLevelCompleted)
            {
                marker.name = "unavailable";
            }
        }
        return markerFolder;
    }

    /// <summary>
    /// Completed levels show the perfect or plain completed material. Unlocked but unfinished
    /// levels show the uncompleted material, and locked ones the unavailable material.
    /// </summary>
    private Material MarkerMaterialForNode(Transform marker, string levelName, bool completed, bool previousCompleted)
    {
        Material markerMaterial;
        PlayerProfile profile = ProfileManager.ActivePlayerProfile;
        if (IsExperienceLevel(levelName))
        {
            if (completed)
            {
                markerMaterial = IsPerfectCompletedLevel(levelName, profile) ? MarkerLevelCompletedPerfect : MarkerLevelCompleted;
            }
            else if (previousCompleted)
            {
                markerMaterial = MarkerExpLevelUncompleted;
            }
            else
            {
                markerMaterial = MarkerExpLevelUnavailable;
            }
        }
        else
        {
            if (completed)
            {
                markerMaterial = IsPerfectCompletedLevel(levelName, profile) ? MarkerLevelCompletedPerfect : MarkerLevelCompleted;
            }
            else if (previousCompleted)
            {
                markerMaterial = MarkerNormalLevelUncompleted;
                // Only a normal next-available level gets a highlight clone over its marker;
                // experience levels never do.
                var marker1 = (Transform)Instantiate(marker, marker.position, marker.rotation);
                marker1.parent = marker.parent;
                marker1.renderer.material = MarkerNormalLevelUncompletedHilite;
                marker1.renderer.material.renderQueue = 1993;
                // Renderer.material gives the clone its own material instance, so pulsing it
                // leaves the shared asset alone. A later clone replaces this field, so only the
                // last one pulses.
                m_nextLevelMarkerHiliteMaterial = marker1.renderer.material;
                m_nextLevelMarkerBlendValue = 0;
            }
            else
            {
                markerMaterial = MarkerNormalLevelUnavailable;
            }
        }
        return markerMaterial;
    }

    /// <summary>
    /// Drops the first five characters without checking the prefix: "node_Chap1_30_GP" gives
    /// "Chap1_30_GP", and a name shorter than five characters throws.
    /// </summary>
    private static string LevelFromMarkerGroup(string groupName)
    {
        return groupName.Substring("node_".Length,
            groupName.Length - "node_".Length);
    }

    private void MarkerClicked(Transform marker)
    {
        // The tapped transform is the marker, so its parent folder names the level.
        m_levelToLoad = LevelFromMarkerGroup(marker.parent.name);
        // Any level containing "1_10_GP" stays locked until "Chap1_30_GP" is completed; the tap is
        // ignored with no sound or flag move.
        if (m_levelToLoad.Contains("1_10_GP") && !ProfileManager.IsCompletedLevel("Chap1_30_GP"))
        {
            return;
        }

        m_flagDisplay.position = marker.position;
        JapanMapHUD.Enabled = false;
        PlayUISound(SelectLevelButtonSound,
                    SelectLevelButtonSoundVolume);

        // A second tap while the presentation screen is open moves the flag but does not reopen
        // the screen.
        if (!m_levelPresentationScreen.IsOpen())
        {
            m_levelPresentationScreen.Open(m_levelToLoad);
        }
    }

    /// <summary>
    /// A null name means the presentation was closed without choosing, so the map HUD returns;
    /// otherwise the level name is shown and the level loads.
    /// </summary>
    private void OnLevelPresentationClosed(string levelNameToLoad)
    {
        if (levelNameToLoad != null)
        {
            CreateLevelNamePresentation(LevelBase.LocalizedLevelName(LanguageManager, levelNameToLoad), true);
            LoadLevel(levelNameToLoad, true);
        }
        else
        {
            JapanMapHUD.Enabled = true;
        }
    }

    private void OnButtonClickReject()
    {
        // Assumes the dialog exists, which holds when it is called from the dialog or from
        // Update's Escape branch.
        m_backToMainDialog.Destroy();
        m_backToMainDialog = null;
        // Restores the UI group that Exit disabled.
        UIManager.EnableUIGroup(32u, true);
        JapanMapHUD.Enabled = true;
    }

    private void OnButtonClickBackToMainMenu()
    {
        m_backToMainDialog.Destroy();
        m_backToMainDialog = null;
        JapanMapHUD.Enabled = false;
        CreateLevelNamePresentation(LevelBase.LocalizedLevelName(LanguageManager, "title_menu"), true);
        LoadLevel("title_menu", true);
    }

    //
    // Private senses
    //
    private JapanMapHUD JapanMapHUD {
        get;
        set;
    }

    /// <summary>
    /// Set on every tap, even one rejected by the lock check.
    /// </summary>
    private string m_levelToLoad;

    /// <summary>
    /// Non-null exactly while the confirmation dialog is shown; InputHandler ignores finger input
    /// then.
    /// </summary>
    private JapanmapModalDialog m_backToMainDialog;
    private Transform m_flagDisplay;

    private Material m_nextLevelMarkerHiliteMaterial;
    /// <summary>
    /// Both start at 0 and false, so the first update clamps at 0 and flips to increasing.
    /// </summary>
    private float m_nextLevelMarkerBlendValue;
    private bool m_nextLevelMarkerBlendIncrease;

    /// <summary>
    /// Kept as fields and reused between input events.
    /// </summary>
    private RaycastHit m_hit;
    private Ray m_ray;

    private Vector2 m_previousFingerPosition;

    private LevelPresentationScreen m_levelPresentationScreen;

    /// <summary>
    /// Gives the HUD access to the map's input switch, its Exit dialog, its UIManager and its
    /// inspector sounds. ForceAlpha is always false.
    /// </summary>
    private class MyUpgradesHUDInterface : UpgradesHUDAbstractInterface {
        private readonly JapanMap m_japanMap;

        public MyUpgradesHUDInterface(JapanMap japanMap) {
            m_japanMap = japanMap;
        }

        #region Implementation of UpgradesHUDInterface

        public override bool ForceAlpha {
            get{ return false; }
        }

        public override bool HandleInput {
            set { m_japanMap.HandleInput = value; }
        }

        public override void Exit() {
            m_japanMap.Exit();
        }

        public override UpgradesScreenAbstractInterface UpgradesScreenInterface() {
            // A new screen interface is created on each call; it holds only the map reference.
            return new MyUpgradesScreenInterface(m_japanMap);
        }

        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed,
                                          UIDialogs.DialogResponse onAccepted,
                                          string additionalInfo) {
            // Opens the dialog directly through the shared DialogDisplay rather than through the
            // map.
            UIDialogs.DialogDisplay.Instance().OpenDialog(dialogType, onDismissed, onAccepted, additionalInfo);
        }

        public override void UpgradesMenuOpened() {
            base.UpgradesMenuOpened();
            m_japanMap.UpgradesMenuOpened();
        }

        public override UIManager UIManager {
            get { return m_japanMap.UIManager; }
        }

        public override AudioClip StoreScreenButtonSound {
            get { return m_japanMap.StoreScreenButtonSound; }
        }

        public override float StoreScreenButtonSoundVolume {
            get { return m_japanMap.StoreScreenButtonSoundVolume; }
        }

        public override AudioClip UpgradesScreenButtonSound {
            get { return m_japanMap.UpgradesScreenButtonSound; }
        }

        public override float UpgradesScreenButtonSoundVolume {
            get { return m_japanMap.UpgradesScreenButtonSoundVolume; }
        }
        public override AudioClip BackToMainMenuButtonSound {
            get { return m_japanMap.BackToMainMenuButtonSound; }
        }

        public override float BackToMainMenuButtonSoundVolume {
            get { return m_japanMap.BackToMainMenuButtonSoundVolume; }
        }
        public override AudioClip StoreScreenBuyButtonSound {
            get { return m_japanMap.StoreScreenBuyButtonSound; }
        }

        public override float StoreScreenBuyButtonSoundVolume {
            get { return m_japanMap.StoreScreenBuyButtonSoundVolume; }
        }
        #endregion
    }

    /// <summary>
    /// Forwards upgrades-screen requests to the map's HUD and supplies its sounds. The
    /// three-argument ShowInformationDialog goes through the HUD, while the four-argument one opens
    /// DialogDisplay directly.
    /// </summary>
    private class MyUpgradesScreenInterface : UpgradesScreenAbstractInterface {
        private readonly JapanMap m_japanMap;
        public MyUpgradesScreenInterface(JapanMap japanMap) {
            m_japanMap = japanMap;
        }

        #region Implementation of UpgradesScreenInterface

        public override int UpgradesDisplayAreaY() {
            return m_japanMap.JapanMapHUD.UpgradesDisplayAreaY();
        }

        public override void TransactionResultReport(TransactionResult result,
                                                     UIDialogs.DialogResponse onAccepted,
                                                     string additionalInfo) {
            m_japanMap.JapanMapHUD.TransactionResultReport(result, onAccepted, additionalInfo);
        }

        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onAccepted,
                                          string additionalInfo) {
            m_japanMap.JapanMapHUD.ShowInformationDialog(dialogType, onAccepted, additionalInfo);
        }

        public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed,
                                          UIDialogs.DialogResponse onAccepted,
                                          string additionalInfo) {
            UIDialogs.DialogDisplay.Instance().OpenDialog(dialogType, onDismissed, onAccepted, additionalInfo);
        }

        public override void RefreshExperience() {
            m_japanMap.JapanMapHUD.RefreshExperience();
        }

        public override StoreMenu StoreMenu() {
            return m_japanMap.JapanMapHUD.StoreMenu();
        }

        public override void OnUpgradesScreenExited() {
            m_japanMap.JapanMapHUD.OnUpgradesScreenExited();
        }

        public override UIManager UIManager {
            get { return m_japanMap.UIManager; }
        }

        public override AudioClip UpgradesScreenGetUpgradeButtonSound {
            get { return m_japanMap.UpgradesScreenGetUpgradeButtonSound; }
        }

        public override float UpgradesScreenGetUpgradeButtonSoundVolume {
            get { return m_japanMap.UpgradesScreenGetUpgradeButtonSoundVolume; }
        }

        public override AudioClip UpgradesScreenUpgradeButtonSound {
            get { return m_japanMap.UpgradesScreenUpgradeButtonSound; }
        }

        public override float UpgradesScreenUpgradeButtonSoundVolume {
            get { return m_japanMap.UpgradesScreenUpgradeButtonSoundVolume; }
        }

        public override AudioClip UpgradesScreenCategoryButtonSound {
            get { return m_japanMap.UpgradesScreenCategoryButtonSound; }
        }

        public override float UpgradesScreenCategoryButtonSoundVolume {
            get { return m_japanMap.UpgradesScreenCategoryButtonSoundVolume; }
        }

        #endregion
    }

    /// <summary>
    /// Maps its arguments onto the base dialog, which takes the text before the textures, and
    /// styles the label as white, centred text. The sound arguments are accepted but not passed on.
    /// </summary>
    private class JapanmapModalDialog : UIDialogs.ModalDialog {
        public JapanmapModalDialog(
            Vector2 position,
            Vector2 size,
            ManagedTextureID background,
            ManagedTextureID accept,
            ManagedTextureID decline,
            string text,
            UIDialogs.DialogResponse onDismiss,
            UIDialogs.DialogResponse onAccept,
            AudioClip acceptClickedSound,
            float acceptClickedSoundVolume,
            AudioClip cancelClickedSound,
            float cancelClickedSoundVolume,
            AudioClip onShowSound,
            float onShowSoundVolume
        )
        : base(
            position, 
            size, 
            text,
            background,
            accept,
            decline,
            onDismiss,
            onAccept,
            false,
            false
        )
        {
            m_label.TextSkin = UISkins.ChineseRocksBigger;
            m_label.TextColour = Color.white;
            
            m_label.TextAnchor = TextAnchor.MiddleCenter;
        }

        /// <summary>
        /// Pins accept to the bottom-right and reject to the bottom-left corner with no offset; the
        /// reject button is optional.
        /// </summary>
        protected override void PositionButtons()
        {
            m_buttonAccept.Origin = OriginType.BottomRight;
            m_buttonAccept.Position = Vector2.zero;
            if (m_buttonReject != null)
            {
                m_buttonReject.Origin = OriginType.BottomLeft;
                m_buttonReject.Position = Vector2.zero;
            }
        }
    }
}
