/*
 * Runs the level-selection map: it pans an orthographic camera sideways across one active stage at
 * a time, turns single-touch input into drags, slides and taps, and starts matches through
 * GameManager. Stages come from MapStageManager and are addressed by _currentStage, which the
 * stage-switch and jump-to-level routines change while _transitioning blocks input and most public
 * calls. Start hides every stage container and resets the camera. One frame later afterStart
 * creates the level unlocker and routes the player to the tutorial, the hopeless boss or the saved
 * map level. BackToMap handles the return from a match: camera restore, offers, level-up panel and
 * unlock animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so Instance returns whichever MapManager woke last.
    /// </summary>
    private static MapManager _instance;
    public static MapManager Instance {
        get {
            return _instance;
        }
    }

    [SerializeField] private GameObject _menuWindow;
    [SerializeField] private MapInfoDisplayer _mapInfoDisplayer;
    [SerializeField] private LevelUpPanel _levelUpPanel;
    [SerializeField] private Canvas _mapCanvas;
    /// <summary>
    /// Fetched only when _mapCanvas is set, and every use below checks _mapCanvas first.
    /// </summary>
    private GraphicRaycaster _mapCanvasRaycaster;

    [SerializeField] private Vector3 _initialCameraPosition;
    [SerializeField] private Quaternion _initialCameraRotation;
    /// <summary>
    /// Filled by SaveCameraPosition before a match starts, and put back onto the camera by
    /// BackToMap when displayLevelUp is true.
    /// </summary>
    private Vector3 _lastCameraPosition;
    private Quaternion _lastCameraRotation;
    /// <summary>
    /// Set by MoveCamera to the absolute world distance moved in that frame.
    /// </summary>
    private float _cameraVelocity;

    private MapPoint.MapPointInfo _selectedLevel;
    public MapPoint.MapPointInfo SelectedLevel {
        get {
            return _selectedLevel;
        }
    }
    
    [SerializeField] private LayerMask _mapPointMask;

    [SerializeField] private float _transitionDuration = .6f;
    /// <summary>
    /// Index into MapStageManager.Instance.Stages. MoveToStage's range guards keep StageSwitch's
    /// plus or minus one inside the array.
    /// </summary>
    [SerializeField] private int _currentStage = 0;
    public MapStageManager.Stage CurrentStage {
        get {
            return MapStageManager.Instance.Stages[_currentStage];
        }
    }
    /// <summary>
    /// Null at the last index, for example index 2 of 3 stages.
    /// </summary>
    public MapStageManager.Stage NextStage {
        get {
            MapStageManager.Stage nextStage = null;
            if (_currentStage < MapStageManager.Instance.Stages.Length - 1) {
                nextStage = MapStageManager.Instance.Stages[_currentStage + 1];
            }
            return nextStage;
        }
    }
    public MapStageManager.Stage PreviousStage {
        get {
            MapStageManager.Stage previousStage = null;
            if (_currentStage > 0) {
                previousStage = MapStageManager.Instance.Stages[_currentStage - 1];
            }
            return previousStage;
        }
    }
    /// <summary>
    /// LeftLimit is the upper x bound and RightLimit the lower one. With the container at x=0,
    /// offsets of 20 and a view width of 10, MoveCamera keeps the camera x between -15 and 15.
    /// </summary>
    public float LeftLimit {
        get {
            return CurrentStage.Container.transform.position.x + CurrentStage.LeftLimit;
        }
    }
    public float RightLimit {
        get {
            return CurrentStage.Container.transform.position.x - CurrentStage.RightLimit;
        }
    }
    public LevelUpPanel LevelUpPanel {
        get {
            return _levelUpPanel;
        }
    }

    /// <summary>
    /// Its "Show" bool is true whenever the saved level's point is not Visible. It is refreshed on
    /// every camera move.
    /// </summary>
    [SerializeField] private Animator _lastLevelButton;
    /// <summary>
    /// Finds the map point whose LevelId matches the saved MapLevel, searching stages in order.
    /// With no match it falls back to the last point of the last stage scanned, because lastScanned
    /// is overwritten on every iteration. Returns null only when no stage has points.
    /// </summary>
    public MapPoint LastLevel {
        get {
            MapPoint lastLevel = null;
            MapPoint lastScanned = null;
            int levelId = SaveManager.Instance.GameData.MapLevel;
            for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++)
            {
                if (lastLevel) break;
                MapStageManager.Stage stage = MapStageManager.Instance.Stages[q];
                for (int level = 0; level < stage.MapPoints.Count; level++)
                {
                    MapPoint mapPoint = stage.MapPoints[level];
                    lastScanned = mapPoint;
                    if (mapPoint.Info.LevelId == levelId)
                    {
                        lastLevel = mapPoint;
                        break;
                    }
                }
            }
            if (!lastLevel && lastScanned) {
                lastLevel = lastScanned;
            }
            return lastLevel;
        }
    }

    /// <summary>
    /// Null until afterStart runs one frame after Start. SelectLevel, StartInfiniteMode and
    /// BackToMap dereference it, so they expect that frame to have passed.
    /// </summary>
    private LevelUnlocker _levelUnlocker;
    public LevelUnlocker LevelUnlocker {
        get {
            return _levelUnlocker;
        }
    }
    private OfferPanel _offerPanel;
    /// <summary>
    /// Counts IncreaseOfferFrequency calls since the offer panel last opened.
    /// </summary>
    private int _currentOfferFrequency;

    void Awake()
    {
        _instance = this;

        // Visible world height is twice the orthographic size, and the width follows from the
        // aspect ratio. Size 5 at 16:9 gives a height of 10 and a width of about 17.8, which
        // MoveCamera halves for clamping.
        height = 2f * GameManager.Instance.Camera.orthographicSize;
        width = height * GameManager.Instance.Camera.aspect;

        if (_mapCanvas) {
            _mapCanvasRaycaster = _mapCanvas.GetComponent<GraphicRaycaster>();
        }

        // The first OfferPanel found in the scene. DisplayOffer calls it without a null check.
        _offerPanel = FindObjectOfType<OfferPanel>();
    }

	// Use this for initialization
	void Start () {
        // Every stage starts hidden, and only the stage a transition later picks is shown. In the
        // tutorial and boss branches no stage is activated here.
        for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++) {
            MapStageManager.Instance.Stages[q].Container.SetActive(false);
        }
        GameManager.Instance.Camera.transform.SetPositionAndRotation(_initialCameraPosition, _initialCameraRotation);
        // The reset pose also becomes the pose BackToMap can restore.
        SaveCameraPosition();

        _levelUpPanel.Hide();

        StartCoroutine(afterStart());
	}
    
    /// <summary>
    /// Runs one frame after Start. From the save flags it picks exactly one of three routes, and
    /// each route stores its history phase and saves before acting.
    /// </summary>
    private IEnumerator afterStart() {
        yield return new WaitForEndOfFrame();

        if (_lastLevelButton) {
            _lastLevelButton.SetBool("Show", !LastLevel.Visible);
        }

        //Instantiate level unlocker
        _levelUnlocker = Instantiate(GameManager.Instance.GameSetup.LevelUnlocker);
        LevelUnlocker.gameObject.SetActive(false);

        //Check if player has passed the tutorial, hopeless boss and normaly
        if (!SaveManager.Instance.GlobalData.TutorialPassed) {
            print("Tutorial not passed");
            SaveManager.Instance.GameData.HistoryPhase = GameManager.historyPhase.Tutorial;
            SaveManager.Instance.Save(false);
            GameManager.Instance.CustomEquipment = SaveManager.Instance.GameData.ClassData.TutorialEquipment;
            // Selecting also saves the camera, hides the unlocker and begins the match after 0.5
            // s.
            SelectLevel(SaveManager.Instance.Setup.TutorialLevel.Info, true, .5f, false);
        }
        else if (!SaveManager.Instance.GlobalData.HopelessBossPassed) {
            print("Hopeless Boss not passed");
            SaveManager.Instance.GameData.HistoryPhase = GameManager.historyPhase.HopelessBoss;
            SaveManager.Instance.Save(false);
            SelectLevel(SaveManager.Instance.Setup.HopelessBoss.Info, true, .5f, false);
        }
        else {
            SaveManager.Instance.GameData.HistoryPhase = GameManager.historyPhase.Map;
            SaveManager.Instance.Save(false);
            print("Everything passed");
            
            // Waits one more end of frame. It then jumps instantly to the saved level with forced
            // set, so a running transition cannot block it.
            StartCoroutine(initialLevel());
        }
    }
    private IEnumerator initialLevel() {
        yield return new WaitForEndOfFrame();
        MoveToLastLevel(true);
    }

    /// <summary>
    /// Uses the same stage-by-stage search as LastLevel, but for any id. An id not present yields
    /// the final point of the final stage, and null comes back only when no stage holds points.
    /// </summary>
    public MapPoint GetMapPoint(int levelId) {
        MapPoint mapPoint = null;
        MapPoint lastScanned = null;
        for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++)
        {
            if (mapPoint) break;
            MapStageManager.Stage stage = MapStageManager.Instance.Stages[q];
            for (int level = 0; level < stage.MapPoints.Count; level++)
            {
                MapPoint point = stage.MapPoints[level];
                lastScanned = point;
                if (point.Info.LevelId == levelId)
                {
                    mapPoint = point;
                    break;
                }
            }
        }
        if (!mapPoint && lastScanned) { //Not found, falls back to the last point scanned
            mapPoint = lastScanned;
        }
        return mapPoint;

    }

    public void ShowMenuWindow(bool open) {
        _menuWindow.SetActive(open);
    }

    /// <summary>
    /// Ignored during stage transitions. The info is always displayed at Vector2.zero.
    /// </summary>
    public void ShowMapPointInfo(MapPoint.MapPointInfo mapPoint) {
        if (_transitioning) return;

        _mapInfoDisplayer.DisplayMapInfo(mapPoint, Vector2.zero);
    }

    /// <summary>
    /// Map canvas raycasts are turned off so map UI no longer takes clicks while the infinite mode
    /// runs. BackToMap turns them back on.
    /// </summary>
    public void StartInfiniteMode() {
        if (_mapCanvas) {
            _mapCanvasRaycaster.enabled = false;
        }
        SaveCameraPosition();
        LevelUnlocker.gameObject.SetActive(false);
        GameManager.Instance.SetupInfiniteMode(false);
    }

    /// <summary>
    /// Ignored while transitioning. _selectedLevel is the base SelectNextLevel counts from.
    /// </summary>
    public void SelectLevel(MapPoint.MapPointInfo level, bool saveCamera = true, float delay = 0f, bool continuing = false) {
        if (_transitioning) return;

        _selectedLevel = level;
        print("Select level: " + level.Name);

        // SelectNextLevel passes false, so a chained match keeps the pose saved before the first
        // match rather than overwriting it.
        if (saveCamera) {
            SaveCameraPosition();
        }
        if (_mapCanvas) {
            _mapCanvasRaycaster.enabled = false;
        }
        LevelUnlocker.gameObject.SetActive(false);
        // Match setup must come before BeginGame, which receives the delay and the continuing
        // flag.
        GameManager.Instance.SetupMatch(level, SaveManager.Instance.GameData.Class, true);

        GameManager.Instance.BeginGame(delay, continuing);
    }

    /// <summary>
    /// Looks for the point whose id is exactly one above the selected level's id, searching stages
    /// in order. Unlike GetMapPoint it has no fallback, so a missing id returns false and starts
    /// nothing.
    /// </summary>
    public bool SelectNextLevel() {
        int nextLevelID = _selectedLevel.LevelId + 1;
        MapPoint point = null;

        for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++) {
            if (point) break;
            MapStageManager.Stage stage = MapStageManager.Instance.Stages[q];
            foreach (var mapPoint in stage.MapPoints)
            {
                if (mapPoint.Info.LevelId == nextLevelID)
                {
                    point = mapPoint;
                    break;
                }
            }
        }
       
        if (point) {
            // Chained as a continuing match after 0.5 s, without saving the camera.
            SelectLevel(point.Info, false, .5f, true);
            return true;
        }
        
        return false;
    }

    public void SaveCameraPosition() {
        _lastCameraPosition = GameManager.Instance.Camera.transform.position;
        _lastCameraRotation = GameManager.Instance.Camera.transform.rotation;
    }

    public void MoveToNextStage() {
        MoveToStage(Extras.direction.Next, transitionType.Fade);
    }
    public void MoveToPreviousStage() {
        MoveToStage(Extras.direction.Previous, transitionType.Fade);
    }
    /// <summary>
    /// Out-of-range requests are dropped. With 4 stages, Next at index 3 or Previous at index 0
    /// does nothing.
    /// </summary>
    public void MoveToStage(Extras.direction direction, transitionType transition) {
        if (_transitioning) return;

        if (_currentStage <= 0 && direction == Extras.direction.Previous) return;
        if (_currentStage >= MapStageManager.Instance.Stages.Length - 1 && direction == Extras.direction.Next) return;
               
        StartCoroutine(transitionAnim(direction, transition));
    }

    /// <summary>
    /// Animated fade, and ignored while a transition runs.
    /// </summary>
    public void MoveToLastLevel(){
        int currentLevel = SaveManager.Instance.GameData.MapLevel;
        MoveToLevel(currentLevel, false);
    }

    /// <summary>
    /// Instant jump that bypasses the transitioning guard, as used at startup and after an unlock.
    /// </summary>
    public void MoveToLastLevel(bool forced)
    {
        int currentLevel = SaveManager.Instance.GameData.MapLevel;
        MoveToLevel(currentLevel, true, forced);
    }

    public void MoveToLevel(int level, bool forced) {
        MoveToLevel(level, false, forced);
    }
    /// <summary>
    /// forced skips the _transitioning check. A level with no matching map point does nothing at
    /// all.
    /// </summary>
    public void MoveToLevel(int level, bool instant, bool forced) {
        if (!forced && _transitioning) return;

        // Clamped to the last database index. With 30 levels, a request for 35 becomes 29.
        if (level > GameManager.Instance.GameSetup.Database.Levels.Length - 1) {
            level = GameManager.Instance.GameSetup.Database.Levels.Length - 1;
        }

        MapStageManager.Stage targetStage = null;
        MapPoint targetPoint = null;
        int stageIndex = -1;
        for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++)
        {
            if (targetPoint) break;
            MapStageManager.Stage stage = MapStageManager.Instance.Stages[q];
            foreach (var mapPoint in stage.MapPoints)
            {
                if (mapPoint.Info.LevelId == level)
                {
                    targetPoint = mapPoint;
                    targetStage = stage;
                    stageIndex = q;
                    break;
                }
            }
        }
        if (targetPoint) {
            if (instant) {
                TransitionToLevel(targetStage, stageIndex, targetPoint);
            }
            else {
                StartCoroutine(transitionToLevelAnim(targetStage, stageIndex, targetPoint));
            }
        }
    }

    /// <summary>
    /// For Fade, half the duration fades the screen out and the stage switches while it is covered.
    /// The other half then passes before the fade back in starts, followed by a 0.1 s wait. With
    /// 0.6 s that gives 0.3 s, the switch, 0.3 s, then the fade-in and 0.1 s.
    /// </summary>
    private IEnumerator transitionAnim(Extras.direction direction, transitionType transition) {
        _transitioning = true;

        yield return new WaitForEndOfFrame();
        if (transition == transitionType.Fade) {
            float delayDuration = _transitionDuration / 2f;

            CameraFade.StartAlphaFade(UFE.config.gameGUI.screenFadeColor, false, delayDuration);
            yield return new WaitForSeconds(delayDuration);

            StageSwitch(direction);

            yield return new WaitForSeconds(delayDuration);
            CameraFade.StartAlphaFade(UFE.config.gameGUI.screenFadeColor, true, delayDuration);
            yield return new WaitForSeconds(0.1f);
        }
        else if (transition == transitionType.Move) {
            Transform camera = GameManager.Instance.Camera.transform;

            Vector3 target = camera.position;
            Vector3 start = camera.position;

            float time = 0;
            while (camera.position.x != target.x) {
                time += Time.deltaTime * 2;
                camera.position = Vector3.Lerp(start, target, time);

                yield return null;
            }
            StageSwitch(direction);
        }

        // Cleared before the UI refresh, so Update resumes handling input on the next frame.
        _transitioning = false;

        UIManager.Instance.RefreshMapUI();
    }
    /// <summary>
    /// Hides the stage shown and activates the new one at once, with no fade.
    /// </summary>
    private void TransitionToLevel(MapStageManager.Stage stage, int stageId, MapPoint point) {
        // CurrentStage still reads the old _currentStage here, so the old container must be hidden
        // before the index changes below.
        CurrentStage.Container.SetActive(false);
        stage.Container.SetActive(true);

        Transform camera = GameManager.Instance.Camera.transform;
        Vector3 cameraPos = camera.position;
        // Only x moves to the point, and y and z are kept.
        cameraPos.x = point.transform.position.x;
        camera.position = cameraPos;

        _currentStage = stageId;

        // A zero drag with override still runs MoveCamera. That clamps the camera to the new
        // stage's limits, because _currentStage was already updated, and refreshes the last-level
        // button.
        Drag(Vector2.zero, true);

        // Set after Drag, which zeroed the momentum. DragSlide decays this at 10 per second,
        // giving about 0.05 s of small leftward slide.
        _inputDragDelta = -.5f;

        UIManager.Instance.RefreshMapUI();
    }
    /// <summary>
    /// Same fade timing as transitionAnim. The containers swap while the screen is covered, but
    /// _currentStage changes only after the fade-in, and Update stays blocked until then.
    /// </summary>
    private IEnumerator transitionToLevelAnim(MapStageManager.Stage stage, int stageId, MapPoint point) {
        _transitioning = true;

        yield return new WaitForEndOfFrame();

        float delayDuration = _transitionDuration / 2f;

        CameraFade.StartAlphaFade(UFE.config.gameGUI.screenFadeColor, false, delayDuration);
        yield return new WaitForSeconds(delayDuration);

        //Desactiva stage anterior y activa el actual
        CurrentStage.Container.SetActive(false);
        stage.Container.SetActive(true);

        Transform camera = GameManager.Instance.Camera.transform;
        Vector3 cameraPos = camera.position;
        cameraPos.x = point.transform.position.x;
        camera.position = cameraPos;
        
        yield return new WaitForSeconds(delayDuration);
        CameraFade.StartAlphaFade(UFE.config.gameGUI.screenFadeColor, true, delayDuration);
        yield return new WaitForSeconds(0.1f);

        // Must precede Drag so the clamp below uses the new stage's limits.
        _currentStage = stageId;

        _transitioning = false;

        Drag(Vector2.zero, true);

        // Input starts over, so the old press point is not taken for a tap on the new stage.
        _input = inputState.None;

        UIManager.Instance.RefreshMapUI();
    }

    /// <summary>
    /// Every container is hidden before the index moves by one, so exactly one stage ends up
    /// active.
    /// </summary>
    private void StageSwitch(Extras.direction direction) {
        //Desactiva stage anterior
        for (int q = 0; q < MapStageManager.Instance.Stages.Length; q++) {
            MapStageManager.Instance.Stages[q].Container.SetActive(false);
        }

        if (direction == Extras.direction.Previous) {
            _currentStage--;
        }
        else if (direction == Extras.direction.Next) {
            _currentStage++;
        }

        CurrentStage.Container.SetActive(true);

        // Zero drag with override clamps the camera into the new stage's limits.
        Drag(Vector2.zero, true);

        UIManager.Instance.RefreshMapUI();
    }

    #region Offer and LevelUp
    public delegate void d_backMap();
    /// <summary>
    /// Invoked at the end of each BackToMap call, when any handler is attached.
    /// </summary>
    public d_backMap OnBackToMap;
    /// <summary>
    /// With displayLevelUp false it only re-enables raycasts, refreshes stages, adds a small slide,
    /// notifies listeners and fades in. With it true it also restores the pre-match camera and
    /// tries an offer. It then either plays a pending unlock after an instant forced jump to the
    /// saved level, or shows the level-up panel.
    /// </summary>
    public void BackToMap(bool displayLevelUp = false) {
        if (_mapCanvas) {
            _mapCanvasRaycaster.enabled = true;
        }
        if (displayLevelUp) {
            GameManager.Instance.Camera.transform.SetPositionAndRotation(_lastCameraPosition, _lastCameraRotation);
        }

        MapStageManager.Instance.Refresh();

        if (displayLevelUp) {
            DisplayOffer();
        }

        // A pending unlock wins over the level-up panel.
        if (LevelUnlocker.UnlockPending && displayLevelUp) {
            MoveToLastLevel(true);
            LevelUnlocker.AnimateUnlock();
        }
        else if(displayLevelUp){
            DisplayLevelUp();
        }
        else {
            _inputDragDelta = -.5f;
        }

        if (OnBackToMap != null) {
            OnBackToMap();
        }

        CameraFade.StartAlphaFade(UFE.config.gameGUI.screenFadeColor, true, .3f, .3f);
    }

    /// <summary>
    /// An offer needs no pending unlock, no level-up reward and the counter at or above the setup
    /// frequency. With a frequency of 3, the third IncreaseOfferFrequency call allows the next
    /// check to show it, and the counter resets to 0.
    /// </summary>
    public void DisplayOffer() {
        if (!LevelUnlocker) return;

        if (!LevelUnlocker.UnlockPending && !LevelUpPanel.HasReward && _currentOfferFrequency >= GameManager.Instance.GameSetup.DisplayOfferFrequency) {
            _currentOfferFrequency = 0;
            _offerPanel.ShowOffer();
        }
    }

    public void IncreaseOfferFrequency() {
        _currentOfferFrequency++;
    }

    /// <summary>
    /// A reward panel takes priority. Otherwise an offer is tried, which after BackToMap is the
    /// second DisplayOffer call on that return.
    /// </summary>
    public void DisplayLevelUp() {
        if (LevelUpPanel.HasReward) {
            LevelUpPanel.Show();
        } else {
            DisplayOffer();
        }
    }
    #endregion

    #region Input   
    [Header("Input")]
    [SerializeField] private float _dragSpeed;
    /// <summary>
    /// Moves from None to Press on touch begin, to Drag once a frame's movement exceeds
    /// _dragThreshold, to Release on touch end, and back to None once the release is handled.
    /// </summary>
    private inputState _input;
    public enum inputState {None, Press, Release, Drag}
    public enum transitionType { Fade, Move}
    /// <summary>
    /// In screen pixels of movement per frame.
    /// </summary>
    const float _dragThreshold = 1;
    private Vector3 _pressPoint = new Vector3();
    private Vector3 _lastPosition = new Vector3();
    /// <summary>
    /// Horizontal momentum that DragSlide keeps applying and decaying after the finger lifts.
    /// </summary>
    private float _inputDragDelta;
    private bool _transitioning;

    /// <summary>
    /// Visible world size computed in Awake. Only width is used, for clamping.
    /// </summary>
    private float height;
    private float width;
    
    /// <summary>
    /// Input is processed only when no transition, inventory or UI panel is open, and touch state
    /// only changes with exactly one finger down.
    /// </summary>
    void Update()
    {
        if (_transitioning) return;

        if (Inventory.Instance.Opened) return;
        if (UIManager.Instance.PanelOpen) return;

        //Launches a ray towards where the player is touching/clicking in perspective or ortographic
        Vector2 drag = new Vector2();

        if (Input.touchCount == 1) {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began) {
                _input = inputState.Press;
                _pressPoint = touch.position;
                _lastPosition = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended) {
                if (_input == inputState.Press || _input == inputState.Drag) {
                    _input = inputState.Release;
                    _lastPosition = touch.position;
                }
            }
        }

        if (_input == inputState.Press || _input == inputState.Drag) {
            // Delta of Input.mousePosition since _lastPosition, which is reset at the end of every
            // single-touch frame, so drags move the camera per frame.
            drag = Input.mousePosition - _lastPosition;
            if (drag.magnitude > _dragThreshold) {
                _input = inputState.Drag;
            }
        }

        // drag stays zero in the Release state, because the branch above skips it. A release
        // therefore always ends here and counts as a tap only if it lies within 5 pixels of the
        // press point.
        if (_input == inputState.Release && drag == Vector2.zero) {
            _input = inputState.None;
            if ((Input.mousePosition - _pressPoint).magnitude < 5) {
                CastRay(_pressPoint);
            }
        }
        else if (_input == inputState.Drag) {
            Drag(drag);
        }

        if (Input.touchCount == 1) {
            _lastPosition = Input.touches[0].position;
        }

        // Runs every unblocked frame, so momentum keeps moving the camera after release.
        DragSlide();
    }
    /// <summary>
    /// Momentum is the world step of this frame. With dragSpeed 2, a 30-pixel delta and a 0.016 s
    /// frame it gives about 0.96, which DragSlide spends in roughly 0.1 s.
    /// </summary>
    private void Drag(Vector2 direction, bool overrideInput = false) {
        if (!overrideInput && _transitioning) return;

        MoveCamera(direction);

        _inputDragDelta = direction.x * Time.deltaTime * _dragSpeed;
    }

    private void MoveCamera(Vector2 direction) {
        Transform camera = GameManager.Instance.Camera.transform;
        _cameraVelocity = Mathf.Abs(direction.x) * Time.deltaTime * _dragSpeed;
        // The move is scaled by frame time and _dragSpeed, along world x only.
        camera.Translate(new Vector3(direction.x, 0, 0) * Time.deltaTime * _dragSpeed, Space.World);

        //Checks if camera is still inside limits, clamps it if it's not
        float halfWidth = width * 0.5f;

        // The camera's right edge may not pass LeftLimit, and its left edge may not pass
        // RightLimit below.
        if (camera.position.x + halfWidth > LeftLimit) {
            camera.position = new Vector3(LeftLimit - halfWidth, camera.position.y, camera.position.z);
        }
        if (camera.position.x - halfWidth < RightLimit) {
            camera.position = new Vector3(RightLimit + halfWidth, camera.position.y, camera.position.z);
        }

        if (_lastLevelButton) {
            _lastLevelButton.SetBool("Show", !LastLevel.Visible);
        }

    }
    /// <summary>
    /// Momentum shrinks toward zero at 10 units per second and is clamped at zero so it never flips
    /// sign. Each remaining value goes through MoveCamera, which scales it again by frame time and
    /// _dragSpeed.
    /// </summary>
    private void DragSlide() {
        if (_inputDragDelta != 0) {
            if (_inputDragDelta > 0) {
                _inputDragDelta -= Time.deltaTime * 10;
                if (_inputDragDelta < 0) {
                    _inputDragDelta = 0;
                }
            } else if(_inputDragDelta < 0) {
                _inputDragDelta += Time.deltaTime * 10;
                if (_inputDragDelta > 0) {
                    _inputDragDelta = 0;
                }
            }
            MoveCamera(new Vector2(_inputDragDelta, 0));
        }
    }

    /// <summary>
    /// Ignored during transitions. The ray comes from Camera.main, reaches at most 100 units, hits
    /// only _mapPointMask layers and ignores triggers. The hit collider's IInteractable, if any,
    /// gets Interact.
    /// </summary>
    private void CastRay(Vector3 from) {
        if (_transitioning) return;
        
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(from);
        if (Physics.Raycast(ray, out hit, 100, _mapPointMask, QueryTriggerInteraction.Ignore)) {
            IInteractable clicked = hit.collider.GetComponent<IInteractable>();
            if (clicked != null) {
                clicked.Interact();
            }
        }
    }
    #endregion
}
