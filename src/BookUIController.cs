/*
 * Moves a book camera and turns its pages from drag, joystick and UI controls. Drag deltas and
 * joystick input both go through ApplyMovement, which either turns pages on the book or shifts a
 * clamped pan offset, depending on whether currentZoom is below zoomThresholdForPan. Update eases
 * currentZoom toward _targetZoom, which the slider, zoom buttons and ResetView set. It then moves
 * the camera's local position toward the initial pose plus the pan and zoom offsets. Start must
 * run first: it caches that pose and wires the listeners, and Update does nothing until a book and
 * a camera have been found.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BookUIController : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Header("References")]
    [Tooltip("The MegaBookBuilder instance to control.")]
    public MegaBookBuilder book;
    [Tooltip("The camera that will be moved for zoom/pan.")]
    public Camera bookCamera;
    [Tooltip("Optional virtual joystick for navigation/panning.")]
    public UIVirtualJoystick joystick;

    [Header("Zoom Settings")]
    public float maxZoomForward = 3f;
    public float maxZoomBackward = 1f;
    public float zoomSpeed = 5f;

    [Header("Input Logic Settings")]
    [Tooltip("Zoom level threshold (0-1). Below this, joystick/drag = page turn. Above this, it = pan.")]
    public float zoomThresholdForPan = 0.2f;

    [Header("Page Turn Settings")]
    public float pageTurnSensitivity = 0.01f;
    public bool invertPageDrag = true;

    [Header("Panning Settings")]
    public float panSensitivity = 0.005f;
    public Vector2 panLimitX = new Vector2(-2f, 2f);
    public Vector2 panLimitY = new Vector2(-1.5f, 1.5f);
    public bool invertPanDrag = true;

    [Header("Navigation UI")]
    public Button nextButton;
    public Button prevButton;
    public Toggle joystickToggle;

    [Header("Zoom & Pan UI")]
    public Slider zoomSlider;
    public Button zoomInButton;
    public Button zoomOutButton;
    public Button resetViewButton;
    [Range(0, 1)]
    public float currentZoom = 0f; // 0 to 1

    /// <summary>
    /// Recorded once in Start; every camera target built in Update and ResetView starts from this
    /// local pose rather than from the camera's current one.
    /// </summary>
    private Transform _camTransform;
    private Vector3 _initialCamPos;
    private Quaternion _initialCamRot;
    
    /// <summary>
    /// Zoom level the controls ask for; currentZoom follows it at no more than zoomSpeed per
    /// second.
    /// </summary>
    private float _targetZoom;
    private Vector2 _targetPanOffset;
    private Vector2 _joystickInput;
    /// <summary>
    /// True between OnBeginDrag and OnEndDrag; while it is set, Update ignores the joystick, so the
    /// two inputs never move the page or pan in the same frame.
    /// </summary>
    private bool _isDragging;

    void Start()
    {
        if (book == null) book = FindObjectOfType<MegaBookBuilder>();
        if (bookCamera == null) bookCamera = Camera.main;

        if (bookCamera != null)
        {
            _camTransform = bookCamera.transform;
            _initialCamPos = _camTransform.localPosition;
            _initialCamRot = _camTransform.localRotation;
        }

        _targetZoom = currentZoom;
        _targetPanOffset = Vector2.zero;

        if (joystick != null)
        {
            joystick.joystickOutputEvent.AddListener(OnJoystickUpdate);
        }

        // Navigation UI Setup
        if (nextButton != null && book != null)
            nextButton.onClick.AddListener(() => book.NextPage());
        if (prevButton != null && book != null)
            prevButton.onClick.AddListener(() => book.PrevPage());

        // Zoom & Pan UI Setup
        if (zoomSlider != null)
        {
            zoomSlider.onValueChanged.AddListener(OnZoomSliderChanged);
            // If the value changes, the listener just added copies it into _targetZoom, which
            // already holds currentZoom.
            zoomSlider.value = currentZoom;
        }
        if (zoomInButton != null)
            zoomInButton.onClick.AddListener(() => AdjustZoom(0.1f));
        if (zoomOutButton != null)
            zoomOutButton.onClick.AddListener(() => AdjustZoom(-0.1f));
        if (resetViewButton != null)
            resetViewButton.onClick.AddListener(ResetView);

        // Joystick Toggle
        if (joystickToggle != null)
        {
            // AddListener does not fire for the current state, so the handler is also called
            // directly below to apply the toggle's initial value.
            joystickToggle.onValueChanged.AddListener(OnJoystickToggleChanged);
            // Estado inicial
            OnJoystickToggleChanged(joystickToggle.isOn);
        }
    }

    private void OnJoystickToggleChanged(bool isOn)
    {
        if (joystick != null)
        {
            joystick.gameObject.SetActive(isOn);
            if (!isOn)
            {
                // Without this, Update would keep applying the last stored input after the
                // joystick is hidden.
                _joystickInput = Vector2.zero; // Limpiar input si se desactiva
            }
        }
    }

    private void OnJoystickUpdate(Vector2 input)
    {
        _joystickInput = input;
    }

    void Update()
    {
        if (book == null || _camTransform == null) return;

        // Handle Joystick Movement
        if (!_isDragging && _joystickInput.sqrMagnitude > 0.01f)
        {
            // The 0.01 squared threshold is a dead zone of magnitude 0.1. Unscaled time keeps the
            // joystick working while Time.timeScale is 0. At 60 fps, full right (1, 0) gives a
            // delta of about 0.83 per frame, like a 50 pixel-per-second drag; with the default
            // sensitivity of 0.01 and inversion, that moves the page by about -0.5 per second.
            ApplyMovement(_joystickInput * Time.unscaledDeltaTime * 50f);
        }

        // Smooth Zoom interpolation
        currentZoom = Mathf.MoveTowards(currentZoom, _targetZoom, Time.unscaledDeltaTime * zoomSpeed);
        // Sets the slider without firing OnZoomSliderChanged, which would otherwise overwrite
        // _targetZoom with this in-between value.
        if (zoomSlider != null) zoomSlider.SetValueWithoutNotify(currentZoom);

        // Maps zoom 0 to -maxZoomBackward and zoom 1 to maxZoomForward; with the defaults, 0 gives
        // -1, 0.25 gives 0 and 1 gives 3.
        float zVal = Mathf.Lerp(-maxZoomBackward, maxZoomForward, currentZoom);
        
        Vector3 zoomOffset = _camTransform.forward * zVal;
        Vector3 panOffset = _camTransform.right * _targetPanOffset.x + _camTransform.up * _targetPanOffset.y;
        
        Vector3 targetPos = _initialCamPos + panOffset + zoomOffset;
        // Lerp by unscaledDeltaTime times zoomSpeed closes a fixed share of the remaining gap each
        // frame, about 8% at 60 fps. Below 5 fps the factor passes 1 and Lerp snaps straight to
        // the target.
        _camTransform.localPosition = Vector3.Lerp(_camTransform.localPosition, targetPos, Time.unscaledDeltaTime * zoomSpeed);
    }

    private void ApplyMovement(Vector2 delta)
    {
        // Below the threshold (0.2 by default) movement turns pages; at or above it, movement
        // pans.
        if (currentZoom < zoomThresholdForPan)
        {
            // MODO PÁGINAS (Zoom lejano)
            float dir = invertPageDrag ? -1f : 1f;
            // Only the horizontal delta turns pages, and the result is clamped to the book's own
            // page range.
            book.page += delta.x * pageTurnSensitivity * dir;
            book.page = Mathf.Clamp(book.page, book.MinPageVal(), book.MaxPageVal());
        }
        else
        {
            // MODO PAN / MARCO (Zoom cerca)
            float dir = invertPanDrag ? -1f : 1f;
            // Panning slows as zoom rises: the multiplier is 1 at zoom 0 and 0.4 at zoom 1. For
            // example, a 100 px drag at zoom 0.5 gives 100 × 0.005 × -1 × 0.7 = -0.35.
            float zoomMult = Mathf.Lerp(1f, 0.4f, currentZoom);
            _targetPanOffset.x += delta.x * panSensitivity * dir * zoomMult;
            _targetPanOffset.y += delta.y * panSensitivity * dir * zoomMult;

            // Clamping after every step keeps the offset inside the limits; each limit's x is its
            // minimum and its y is its maximum.
            _targetPanOffset.x = Mathf.Clamp(_targetPanOffset.x, panLimitX.x, panLimitX.y);
            _targetPanOffset.y = Mathf.Clamp(_targetPanOffset.y, panLimitY.x, panLimitY.y);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDragging = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _isDragging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The delta is the pointer's screen movement since the previous drag event, so it feeds
        // the same page-or-pan logic as the joystick.
        ApplyMovement(eventData.delta);
    }

    // --- Callbacks ---
    private void OnZoomSliderChanged(float value)
    {
        _targetZoom = value;
    }

    private void AdjustZoom(float delta)
    {
        // The buttons step the target by 0.1 and it stays within 0 to 1.
        _targetZoom = Mathf.Clamp01(_targetZoom + delta);
    }

    private void ResetView()
    {
        _targetZoom = 0f;
        _targetPanOffset = Vector2.zero;
        if (_camTransform != null)
        {
            // The camera snaps to its initial pose at once. Because currentZoom is not reset here,
            // the next Updates move the camera again toward the position for the current zoom as
            // currentZoom eases down to 0.
            _camTransform.localPosition = _initialCamPos;
            _camTransform.localRotation = _initialCamRot;
        }
    }
}
