using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Loads a book scene additively on top of the current scene and restores that scene on return.
/// Only one instance survives across loads.
/// </summary>
public class BookSceneManager : MonoBehaviour
{
    public static BookSceneManager Instance { get; private set; }

    [Header("Scene")]
    [Tooltip("Exact name of the book scene (must be in Build Settings).")]
    public string bookSceneName = "5-Book";

    [Header("Camera Management")]
    [Tooltip("GameObjects to DISABLE while the book scene is active (e.g. MainCamera, PlayerController). Leave empty to let the script find MainCamera automatically.")]
    public List<GameObject> objectsToDisableWhileInBook = new List<GameObject>();

    [Tooltip("Show/unlock cursor while in the book scene.")]
    public bool showCursorInBook = true;

    [Header("Options")]
    [Tooltip("Pause game time while reading the book.")]
    public bool pauseTimeWhileInBook = false;

    // ---------- internal state ----------
    private string _originSceneName;
    private string _currentBookSceneName;
    private bool   _isInBook;
    private bool   _transitioning;   // guard against double-clicks
    private readonly List<GameObject> _autoDisabled = new List<GameObject>();
    private readonly List<EventSystem> _disabledEventSystems = new List<EventSystem>();
    private readonly List<AudioListener> _disabledAudioListeners = new List<AudioListener>();

    // ──────────────────── LIFECYCLE ────────────────────

    private void Awake()
    {
        // A second copy, for example from reloading the origin scene, destroys itself so Instance
        // keeps pointing at the first, which takes over its list of the reloaded scene's objects.
        if (Instance != null && Instance != this)
        {
            Instance.objectsToDisableWhileInBook = objectsToDisableWhileInBook;
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // This manager must survive loading/unloading scenes
        DontDestroyOnLoad(gameObject);
    }

    // ──────────────────── PUBLIC API — called from originating scene ────────────────────

    /// <summary>
    /// Wire this to a UI Button (or call manually) to open the book scene.
    /// Does NOT destroy the origin scene — it stays loaded in memory.
    /// </summary>
    public void GoToBook()
    {
        GoToBook(bookSceneName);
    }

    /// <summary>
    /// Multi-scene version: specify exactly which scene to open when calling
    /// from a button. Example: GoToBook("5-Book") or GoToBook("OtherBookScene").
    /// </summary>
    public void GoToBook(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("[BookSceneManager] GoToBook: sceneName is null or empty.");
            return;
        }
        // Both entry points check _transitioning, so clicks during the async load or unload are
        // ignored.
        if (_isInBook || _transitioning)
        {
            Debug.LogWarning("[BookSceneManager] Already in book or transitioning.");
            return;
        }
        StartCoroutine(LoadBookRoutine(sceneName));
    }

    /// <summary>
    /// Wire this to the Return button INSIDE the book scene.
    /// </summary>
    public void ReturnFromBook()
    {
        if (!_isInBook || _transitioning)
        {
            Debug.LogWarning("[BookSceneManager] Not currently in book scene.");
            return;
        }
        StartCoroutine(UnloadBookRoutine());
    }

    // ──────────────────── COROUTINES ────────────────────

    private IEnumerator LoadBookRoutine(string targetSceneName)
    {
        _transitioning = true;

        // 1) Remember origin scene (kept alive in memory)
        _originSceneName = SceneManager.GetActiveScene().name;

        // 2) Remember which book scene we are loading
        _currentBookSceneName = targetSceneName;

        // 3) Disable gameplay-only objects (camera, player input, etc.)
        _autoDisabled.Clear();
        // An explicit list takes precedence. Camera.main is used only when the list is empty.
        if (objectsToDisableWhileInBook.Count > 0)
        {
            foreach (var go in objectsToDisableWhileInBook)
            {
                // Only objects that were active get recorded, so returning never activates
                // something that was already off.
                if (go != null && go.activeSelf)
                {
                    go.SetActive(false);
                    _autoDisabled.Add(go);
                }
            }
        }
        else
        {
            // Fallback: disable MainCamera automatically
            Camera mainCam = Camera.main;
            if (mainCam != null)
            {
                mainCam.gameObject.SetActive(false);
                _autoDisabled.Add(mainCam.gameObject);
                Debug.Log("[BookSceneManager] Auto-disabled: " + mainCam.gameObject.name);
            }
        }

        // 4) Cursor handling
        if (showCursorInBook)
        {
            SetCursor(true);
        }

        // 5) Optional time pause
        if (pauseTimeWhileInBook)
        {
            // A null-yielding coroutine keeps running at timeScale 0, so the load below still
            // completes while paused.
            Time.timeScale = 0f;
        }
        else
        {
            // Ensure normal time (in case something else changed it)
            Time.timeScale = 1f;
        }

        // 6) Additive scene load
        AsyncOperation op = SceneManager.LoadSceneAsync(targetSceneName, LoadSceneMode.Additive);
        while (!op.isDone) yield return null;

        // 7) Set the newly loaded scene as the *active* scene
        //    (this makes sure lighting/skybox come from the book scene)
        Scene bookScene = SceneManager.GetSceneByName(targetSceneName);
        // This runs only after the load finishes, because the scene must be loaded before it can
        // become active.
        SceneManager.SetActiveScene(bookScene);

        // 8) Keep only the book scene's EventSystem and AudioListener active
        EnforceOneEventSystem(targetSceneName);
        // The book scene's EventSystem and AudioListener exist only after loading, so these checks
        // come last. Objects are matched by scene name.
        EnforceOneAudioListener(targetSceneName);

        _isInBook = true;
        _transitioning = false;

        Debug.Log("[BookSceneManager] Entered '" + targetSceneName + "'. Origin '" + _originSceneName + "' preserved in memory.");
    }

    private IEnumerator UnloadBookRoutine()
    {
        _transitioning = true;

        // 1) Restore the origin scene as ACTIVE *before* unloading the book.
        //    This makes lighting/ambience revert to the origin scene's settings.
        Scene originScene = SceneManager.GetSceneByName(_originSceneName);
        // If the origin scene is no longer loaded, the active scene is not changed here.
        if (originScene.IsValid() && originScene.isLoaded)
        {
            SceneManager.SetActiveScene(originScene);
        }

        // 2) Unload the book scene completely
        Scene bookScene = SceneManager.GetSceneByName(_currentBookSceneName);
        if (bookScene.IsValid() && bookScene.isLoaded)
        {
            AsyncOperation op = SceneManager.UnloadSceneAsync(bookScene);
            while (!op.isDone) yield return null;

            // Give one frame before re-enabling origin objects.
            yield return null;
        }

        // 3) Re-enable the cameras / objects we disabled at start
        foreach (var go in _autoDisabled)
        {
            // Null checks skip objects destroyed while the book was open.
            if (go != null) go.SetActive(true);
        }
        _autoDisabled.Clear();

        // 4) Re-enable any EventSystems / AudioListeners we disabled
        foreach (var es in _disabledEventSystems)
        {
            if (es != null) es.enabled = true;
        }
        _disabledEventSystems.Clear();

        foreach (var al in _disabledAudioListeners)
        {
            if (al != null) al.enabled = true;
        }
        _disabledAudioListeners.Clear();

        // 5) Restore time scale if we paused it
        if (pauseTimeWhileInBook)
        {
            // Time scale is set back to 1, not to whatever value it had before the book opened.
            Time.timeScale = 1f;
        }

        // 6) Restore cursor
        if (showCursorInBook)
        {
            // With UICursorManager present, the cursor stays visible and only look input is
            // restored. The locked fallback applies only without it.
            SetCursor(false);
        }

        _isInBook = false;
        _transitioning = false;
        Debug.Log("[BookSceneManager] Returned to '" + _originSceneName + "'. State fully preserved.");
    }

    // ──────────────────── ONE-EVENTSYSTEM / ONE-AUDIOLISTENER ENFORCEMENT ────────────────────

    /// <summary>
    /// Ensures only ONE EventSystem exists whenever the book is open.
    /// The <paramref name="bookSceneName"/> (i.e. the scene we just loaded) wins;
    /// any other EventSystem is temporarily disabled and tracked for re-enable on return.
    /// </summary>
    private void EnforceOneEventSystem(string bookSceneName)
    {
        // The lists start empty for each visit; the previous visit's entries were re-enabled and
        // cleared on return.
        _disabledEventSystems.Clear();

        // Passing true includes inactive objects in the search.
        EventSystem[] systems = FindObjectsOfType<EventSystem>(true);
        if (systems.Length <= 1) return; // nothing to fix

        foreach (var es in systems)
        {
            if (es.gameObject.scene.name != bookSceneName)
            {
                es.enabled = false;
                _disabledEventSystems.Add(es);
                Debug.Log("[BookSceneManager] Disabled EventSystem '" + es.gameObject.name + "' (scene: " + es.gameObject.scene.name + ") while in book.");
            }
        }
    }

    /// <summary>
    /// Ensures only ONE AudioListener exists whenever the book is open.
    /// The <paramref name="bookSceneName"/> (i.e. the scene we just loaded) wins;
    /// any other AudioListener is temporarily disabled and tracked for re-enable on return.
    /// </summary>
    private void EnforceOneAudioListener(string bookSceneName)
    {
        _disabledAudioListeners.Clear();

        AudioListener[] listeners = FindObjectsOfType<AudioListener>(true);
        if (listeners.Length <= 1) return;

        foreach (var al in listeners)
        {
            if (al.gameObject.scene.name != bookSceneName)
            {
                al.enabled = false;
                _disabledAudioListeners.Add(al);
                Debug.Log("[BookSceneManager] Disabled AudioListener '" + al.gameObject.name + "' (scene: " + al.gameObject.scene.name + ") while in book.");
            }
        }
    }

    // ──────────────────── HELPERS ────────────────────

    private void SetCursor(bool visible)
    {
        // Preferred: use the existing UICursorManager so behaviour is consistent
        if (UICursorManager.Instance != null)
        {
            UICursorManager.Instance.EnableCursor(visible);
        }
        else
        {
            // Fallback
            Cursor.visible = visible;
            Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }
}
