/*
 * Runs the welcome screen. It waits for PlayFab login, then shows the selection UI and preselects
 * the last-used save file. When a file is loaded, it holds for two seconds and then loads the game
 * scene additively. Once sceneLoaded reports that scene, Update starts clean, which removes this
 * screen and unloads its scene. The static flags persist across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WelcomeScreen : MonoBehaviour
{
    public static bool Welcomed;

    /// <summary>
    /// When true at Start, the game loads straight away without waiting for input.
    /// </summary>
    public static bool FileChosen;

    public static bool GamePlayed;

    public static bool AutoStartNewGame;

    private Camera _loadingCamera;

    [SerializeField]
    private GameObject _selectionSection;

    [SerializeField]
    private CanvasGroup _continueButton;

    [SerializeField]
    private GameObject _loadingSection;

    [Space]
    [Header("Scenes")]
    [SerializeField]
    private string _fileSelectionScene;

    [SerializeField]
    private string _gameScene;

    [Space]
    [Header("Screen Animations")]
    [SerializeField]
    private ResourceAsset[] _screenAnimations;

    private Object _animatedScreen;

    [SerializeField]
    private float _progressSpeed = 0.2f;

    private float _startProgressTime;

    private readonly string _lastSavedFile = "LastFile";

    private bool _sceneReady;

    /// <summary>
    /// Starts at -1 so that a first reported progress of 0 still counts as an increase.
    /// </summary>
    private float _progress = -1;

    private string _sceneName;

    public static int SetFileIndex = -1;

    private void Awake()
    {

    }

    private void OnDestroy()
    {
        // sceneLoaded is a static event, so the handler is removed to keep it from firing on a
        // destroyed object.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private IEnumerator Start()
    {
        _selectionSection.SetActive(false);

        while (PlayFabManager.Instance.IsLoggingInPlayfab || PlayFabManager.Instance.IsLoggingInSocial)
            yield return null;

        _selectionSection.SetActive(true);
        _loadingSection.SetActive(false);

        // The camera found here is destroyed later by clean.
        _loadingCamera = FindObjectOfType<Camera>();

        SceneManager.sceneLoaded += OnSceneLoaded;

        Welcomed = true;
        // One random animation is spawned one unit in front of the camera.
        if (_screenAnimations.Length > 0)
            _animatedScreen = Instantiate(_screenAnimations[Random.Range(0, _screenAnimations.Length)].LoadAsset(), _loadingCamera.transform.position + _loadingCamera.transform.forward, Quaternion.identity);

        // The name is recorded so clean can unload this scene after the game scene has become
        // active.
        _sceneName = SceneManager.GetActiveScene().name;
        Debug.Log("DoneLoggingIn");

        // With no saves, the continue button is dimmed and ignores clicks.
        if (!SaveManager.Instance.ExistSaveFiles())
        {
            _continueButton.alpha = 0.25f;
            _continueButton.interactable = false;
            _continueButton.blocksRaycasts = false;
        }
        else
        {
            bool lastFileExist = PlayerPrefs.HasKey(_lastSavedFile);

            if (lastFileExist)
            {
                int lastId = PlayerPrefs.GetInt(_lastSavedFile);
                // The remembered id is preselected only if that save still exists.
                if (SaveManager.Instance.SaveFileExist(lastId))
                    SetFile(lastId);
            }
        }

        if (FileChosen)
            LoadSetFile();
    }

    public void SetFile(int file)
    {
        SaveManager.SaveFileId = file;
        // The id is persisted under LastFile, which Start reads on a later launch.
        PlayerPrefs.SetInt(_lastSavedFile, file);
        SetFileIndex = file;
    }

    public void FileSelection(bool newGame)
    {
        AutoStartNewGame = newGame;
        StartCoroutine(loadFileSelection());
    }

    private IEnumerator loadFileSelection()
    {
        if (SaveManager.Instance)
            Destroy(SaveManager.Instance.gameObject);

        // The screen fades out for 0.3 s, then loads the scene, then fades back in.
        CameraFade.StartAlphaFade(Color.black, false, 0.3f);
        yield return new WaitForSeconds(0.3f);
        SceneManager.LoadScene(_fileSelectionScene);
        CameraFade.StartAlphaFade(Color.black, true, 0.3f);
    }

    public void LoadSetFile()
    {
        _selectionSection.SetActive(false);
        _loadingSection.SetActive(true);
        SaveManager.Instance.ForceLoad();

        StartCoroutine(LoadLevel());
    }

    private IEnumerator LoadLevel()
    {
        float start = Time.unscaledTime;
        // The two-second hold uses unscaled time, so Time.timeScale does not affect it.
        while (Time.unscaledTime - start < 2)
            yield return null;

        // The scene loads additively, so this screen stays visible until clean unloads it.
        AsyncOperation load = SceneManager.LoadSceneAsync(_gameScene, LoadSceneMode.Additive);
        load.allowSceneActivation = true;

        while (!load.isDone)
        {
            SetProgress(load.progress);
            yield return new WaitForEndOfFrame();
        }

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(_gameScene));
        yield break;
    }

    public void SetProgress(float progress)
    {
        // Progress only moves forward. For example, 0.9 after 0.9 is ignored, and each increase
        // records its time.
        if (progress <= _progress)
            return;

        _startProgressTime = Time.unscaledTime;
        _progress = progress;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == _gameScene)
            _sceneReady = true;
    }

    private IEnumerator clean()
    {
        GamePlayed = true;
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
        Destroy(_loadingCamera.gameObject);
        if (_animatedScreen)
            Destroy(_animatedScreen);
        SceneManager.UnloadSceneAsync(_sceneName);
    }

    private void Update()
    {
        // Once the game scene is loaded, progress is pinned to 1 and cleanup starts.
        if (_sceneReady)
            _progress = 1;

        if (_sceneReady)
            StartCoroutine(clean());
    }
}
