using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// This component presents the indicators in the target of the tutorial and ajusts it to the
/// position of the target. Also is input for the detection of event and continuing the
/// tutorial
/// </summary>
public class TutorialTarget : MonoBehaviour,  IPointerClickHandler {

    [SerializeField]
    float _speed = 1;

	/// <summary>
	/// The target position in screen position
	/// </summary>
    Vector2 TargetScreenPosition
    {
        get
        {
            // Non-UI targets are projected with the main camera; this needs a camera tagged
            // MainCamera.
            return Camera.main.WorldToScreenPoint(_target.position);
        }
    }

	/// <summary>
	/// The target that is going to be pointed with the indicator
	/// </summary>
    [SerializeField]
    private Transform _target;
    private RectTransform _targetRect;

    private Transform _transform;

	//determine if the target can be interacted with
    private bool _interactable;

    private TutorialManager _manager;

    private Image _image;
    private float _originalAlpha;

    private bool _executable;

    void Awake()
    {
        _image = GetComponent<Image>();
        if (_image)
        {
            _originalAlpha = _image.color.a;
        }
        _transform = transform;
    }

	/// <summary>
	/// Setup the specified manager.
	/// </summary>
    public void Setup(TutorialManager manager)
    {
        _manager = manager;
    }

	/// <summary>
	/// Centers the icon indicator
	/// </summary>
    public void Center()
    {
        // Stops any running move so it does not keep overwriting the position.
        StopAllCoroutines();
        _transform.position = Vector2.zero;
    }

	/// <summary>
	/// Sets the target 
	/// </summary>
	/// <param name="target">New target.</param>
	/// <param name="center">Determine if should center to that position.</param>
	/// <param name="size">Size of the indicator</param>
	/// <param name="executable">Determines if clicking on the indicator fires the target component</param>
    public void SetTarget(Transform target, bool center, float size, bool executable)
    {
        StopAllCoroutines();

        Color color = _image.color;
        color.a = _originalAlpha;
        // Alpha is restored first so a previous targetless step does not leave the indicator
        // invisible.
        _image.color = color;

        _target = target;
        if (!_target)
        {
            _targetRect = null;
            // With no target the indicator is made transparent and _executable keeps its previous
            // value.
            color.a = 0;
            _image.color = color;
            return;
        }

        _targetRect = _target.GetComponent<RectTransform>();

        _executable = executable;

        if (center)
        {
            StartCoroutine(centerOnTarget(size));
        } else
        {
            _interactable = true;
        }
    }

	/// <summary>
	/// Moves the indicator to the target position
	/// </summary>
    IEnumerator centerOnTarget(float size)
    {
        // Clicks are ignored while the indicator moves; Update tracking also waits for this.
        _interactable = false;
        Vector2 start = _manager.Position;
        Vector2 startSize = _manager.Size;
        Vector2 targetSize = Vector2.one * size;
        float time = 0;

        while (time < 1)
        {
            // Unscaled time lets the move run while the game is paused. With _speed 2 it takes
            // about half a second.
            time += Time.unscaledDeltaTime * _speed;
            Vector2 position = Vector2.zero;

            if (_targetRect)
            {
                // UI targets already use screen coordinates and are read directly, with no camera
                // projection.
                position = _targetRect.position;
            } else
            {
                position = TargetScreenPosition;
            }
            Vector2 newPos = Vector2.Lerp(start, position, time);
            _manager.Position = newPos;


            Vector2 newSize = Vector2.Lerp(startSize, targetSize, time);
            _manager.Size = newSize;

            yield return null;
        }

        _interactable = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_executable && _target && _interactable)
        {
            var tutorial = TutorialManager.Instance.CurrentTutorial;

            var pdata = new PointerEventData(EventSystem.current);
            // Forwards the click to the target; the tutorial advances only if a handler on it
            // handled the event.
            bool result = ExecuteEvents.Execute<IPointerClickHandler>(_target.gameObject, pdata, ExecuteEvents.pointerClickHandler);

            if (result)
                tutorial.Next();	
        } else if (!_executable || !_target)
        {
            // A click on a step that fires no target, including one made during the move, still
            // advances the step after raising the event. An executable step ignores clicks
            // until the move ends.
            _manager.OnNextStepNonExecutable.Invoke();
            _manager.CurrentTutorial.Next();
        }

    }

    void Update()
    {  
        // Keeps the overlay on a moving target after it has arrived.
        if (_interactable)
        {
            if (_targetRect)
            {
                _manager.Position = _targetRect.position;        
            } else if (_target)
            {
                _manager.Position = TargetScreenPosition;
            }
        }
    }
}
