using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Manage the tutorials created and allows to start them
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TutorialManager : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// Set by the first Setup call; the last manager to run Setup becomes the instance the nested
	/// Tutorial steps talk to.
	/// </summary>
	static TutorialManager _instance;

	/// <summary>
	/// All the game tutorials
	/// </summary>
	[SerializeField]
	Tutorial[] _tutorials;

	/// <summary>
	/// Indicate the tutorial that is going to disspalyed and the target it should point
	/// </summary>
	TutorialTarget _targetIndicator;

	/// <summary>
	/// The display text component
	/// </summary>
	[SerializeField]
	Text _description;

	[SerializeField]
	Image _foreground;
	/// <summary>
	/// Kept so SetTarget can restore the foreground after a targetless step cleared it.
	/// </summary>
	Sprite _originalForegroundImage;

	Transform _transform;
	CanvasGroup _canvas;
	Canvas _uiCanvas;

	/// <summary>
	/// True only once Setup has finished; Next does nothing until then.
	/// </summary>
	bool _ready;
	bool _setup;

	[SerializeField]
	UnityEngine.Events.UnityEvent _onNextStepNonExecutable;

	public static TutorialManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public Tutorial CurrentTutorial
	{
		get
		{
			if (_currentTutorialIndex < 0)
				return null;
			return _tutorials[_currentTutorialIndex];
		}
	}

	/// <summary>
	/// -1 means no tutorial has been started, and CurrentTutorial then returns null.
	/// </summary>
	int _currentTutorialIndex = -1;

	void Awake()
	{	
		Setup();
	}

	void Start()
	{
		if (_uiCanvas)
			_uiCanvas.sortingOrder++;
	}


	/// <summary>
	/// Setup the specified component references
	/// </summary>
	public void Setup()
	{
		// Setup is called from Awake and again from Start/ContinueTutorial, so it must run only
		// once.
		if (_setup)
			return;
		_setup = true;
		_instance = this;
	
		gameObject.SetActive(true);
		_transform = transform;
		_targetIndicator = GetComponentInChildren<TutorialTarget>();
		_canvas = GetComponent<CanvasGroup>();
		_uiCanvas = GetComponentInParent<Canvas>();

		// Needs a TutorialTarget among the children, otherwise this throws.
		_targetIndicator.Setup(this);

		Activated = false;

		// Moving the text out from under this transform keeps it from being scaled when Size
		// changes the indicator's localScale.
		_description.transform.SetParent(_transform.parent);

		if (_foreground)
		{
			_originalForegroundImage = _foreground.sprite;
		}

		_ready = true;

	}

	/// <summary>
	/// Position and Size move and scale the whole overlay; TutorialTarget animates them toward each
	/// step's target.
	/// </summary>
	public Vector2 Position
	{
		get
		{
			return _transform.position;
		}
		set
		{
			_transform.position = value;
		}
	}

	public Vector2 Size
	{
		get
		{
			return _transform.localScale;
		}
		set
		{
			_transform.localScale = value;
		}
	}

	/// <summary>
	/// Determine if the interface is activated
	/// </summary>
	/// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
	public bool Activated
	{
		get
		{
			if (!_canvas)
				return false;
			return _canvas.interactable;
		}
		set
		{
			// Hiding uses alpha and raycast blocking rather than deactivating the object, so
			// coroutines and Update keep running.
			_canvas.interactable = value;
			_canvas.blocksRaycasts = value;
			_description.enabled = value;
			if (value)
			{
				_canvas.alpha = 1f;
			} else
			{
				_canvas.alpha = 0;
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="TutorialManager"/> is ready.
	/// </summary>
	/// <value><c>true</c> if ready; otherwise, <c>false</c>.</value>
	public bool Ready
	{
		get
		{
			return _ready;
		}
	}

	/// <summary>
	/// Gets the non executable next step event. This event fires when the current tutorial ask the next step but the
	/// target of the step isn't executable
	/// </summary>
	/// <value>The on next step non executable.</value>
	public UnityEngine.Events.UnityEvent OnNextStepNonExecutable
	{
		get
		{
			return _onNextStepNonExecutable;
		}
	}

	/// <summary>
	/// Gets the tutorial by its id.
	/// </summary>
	/// <returns>The tutorial by identifier.</returns>
	/// <param name="tutorialId">Tutorial identifier.</param>
	public Tutorial GetTutorialById(int tutorialId)
	{
		for (int t = 0; t < _tutorials.Length; t++)
		{
			var tutorial = _tutorials[t];
			if (tutorial.Id == tutorialId)
				return tutorial;
		}
		return null;
	}

	public Tutorial GetTutorialByIndex(int tutorialIndex)
	{
		// Throws on an index out of range; unlike GetTutorialById there is no null result.
		return _tutorials[tutorialIndex];
	}
	public void StartTutorial(int id)
	{
		Setup();
		gameObject.SetActive(true);
		// The argument is used as an array index, not as a Tutorial Id.
		_currentTutorialIndex = id;
		CurrentTutorial.Begin();
	}

	public void ContinueTutorial(int id)
	{
		Setup();
		gameObject.SetActive(true);
		_currentTutorialIndex = id;
		CurrentTutorial.Continue();
	}

	/// <summary>
	/// Sets the target on screen center the target and set its size.
	/// </summary>
	/// <param name="target">Target.</param>
	public void SetTarget(Tutorial.TargetType target)
	{
		// A step with no target shows no foreground sprite, so the screen is not masked around a
		// point.
		if (target.Target)
		{
			_foreground.sprite = _originalForegroundImage;
		} else
		{
			_foreground.sprite = null;
		}

		//this will center the tutorail target
		_targetIndicator.SetTarget(target.Target, true, target.Size, target.Executable);

		//displays the text of the step
		_description.text = target.Description;

		//sets the alignment of the text
		if (target.TextPosition == Tutorial.TargetType.descriptionPosition.Bottom)
		{
			_description.alignment = TextAnchor.LowerCenter;
		} else if (target.TextPosition == Tutorial.TargetType.descriptionPosition.Top)
		{
			_description.alignment = TextAnchor.UpperCenter;
		}
	}


	/// <summary>
	/// Clicks on the overlay itself advance only targetless steps; targeted steps advance through
	/// TutorialTarget.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		// Throws if no tutorial is current or it has not reached its first step.
		if (!CurrentTutorial.CurrentTarget.Target)
			CurrentTutorial.Next();
	}

	/// <summary>
	/// Definition of a tutorial
	/// </summary>
	[Serializable]
	public class Tutorial
	{
		/// <summary>
		/// Used for editor readablility for the tutorial creator
		/// </summary>
		[SerializeField]
		string _name;

		/// <summary>
		/// Looked up by GetTutorialById; duplicate ids return the first match.
		/// </summary>
		[SerializeField]
		[RandomValue(6)]
		int _id;
		public int Id
		{
			get
			{
				return _id;
			}
		}

		/// <summary>
		/// The list of target this tutorial has
		/// </summary>
		[SerializeField]
		List<TargetType> _targets;

		/// <summary>
		/// Index in the list that represents the target that is beeing displayed
		/// </summary>
		int _targetsIndex = -1;

		public int CurrentStep
		{
			get
			{
				return _targetsIndex;
			}
		}

		public TargetType CurrentTarget
		{
			get
			{
				// Throws while CurrentStep is still -1, before the first Next.
				return _targets[CurrentStep];
			}
		}

		/// <summary>
		/// Starts the tutorial
		/// </summary>
		public void Begin()
		{
			TutorialManager.Instance.Activated = true;
			// Resetting to -1 makes Next fire OnStart again and show step 0.
			_targetsIndex = -1;
			Next();
		}

		public void Continue()
		{
			TutorialManager.Instance.Activated = true;
			// Keeps the saved index, so it resumes at the step after the last one shown.
			Next();
		}
		
		public void AddStep(TargetType step)
		{
			_targets.Add(step);
		}

		public void AddStepAt(TargetType step, int number)
		{
			_targets.Insert(number, step);
		}

		public void AddNextStep(TargetType step)
		{
			// Inserts right after the shown step (first, before the tutorial has begun), so the
			// next Next shows it.
			_targets.Insert(_targetsIndex + 1, step);
		}

		public void AddLastStep(TargetType step)
		{
			_targets.Add(step);
		}

		/// <summary>
		/// Displays the next tutorial target in the tutorial
		/// </summary>
		public void Next()
		{
			if (!TutorialManager.Instance.Ready)
				return;
			
			if (!TutorialManager.Instance.Activated)
				TutorialManager.Instance.Activated = true;			
			
			// Fires OnStart only on the first advance from -1.
			if (_targetsIndex < 0)
			{
				_onStart.Invoke(this);
			} 

		
			_targetsIndex++;

			if (_targetsIndex < _targets.Count)
			{
				_onContinue.Invoke(this);
				var target = _targets[_targetsIndex];
				TutorialManager.Instance.SetTarget(target);
			} else
			{
				// Past the end, the index is clamped back to the last step so CurrentTarget stays
				// valid after finishing.
				_targetsIndex--;
				TutorialManager.Instance.Activated = false;
				_onFinish.Invoke(this);
			}
		}

		/// <summary>
		/// Type used for editing the steps. Used the map to create a tutorial by positioning
		/// the acting point and the targets of the tutorial
		/// </summary>
		[Serializable]
		public class TargetType
		{
			/// <summary>
			/// Indicates the target that is going to be pointed. It is mandatory to set if
			/// is a ui or no-ui element for the indicator to know which scale system to use when
			/// displaying the element
			/// </summary>
			[SerializeField]
			[SelectionHistory]
			Transform _target;
		
			public void SetNewTarget(Transform target)
			{
				_target = target;
			}

			public Transform Target
			{
				get
				{
					return _target;
				}
			}

			/// <summary>
			/// Position of the displayed text on step
			/// </summary>
			[SerializeField]
			descriptionPosition _textPosition;

			/// <summary>
			/// The scale of the target. Used this to agrandize or reduce the display of an elemet.
			/// By default is scale one
			/// </summary>
			[SerializeField]
			float _size = 1;

			public float Size
			{
				get
				{
					return _size;
				}
			}

			[SerializeField]
			[TextArea()]
			string _description;
			public string Description
			{
				get
				{
					return _description;
				}
			}

			public descriptionPosition TextPosition
			{
				get
				{
					return _textPosition;
				}
			}

			/// <summary>
			/// Fires the target event when clicked on it
			/// </summary>
			[Tooltip("Fires the target events")]
			[SerializeField]
			bool _executable = true;

			public bool Executable
			{
				get
				{
					return _executable;
				}
			}

			public TargetType(Transform target, float size, string description, descriptionPosition textPosition, bool executable)
			{
				_target = target;
				_size = size;
				_description = description;
				_textPosition = textPosition;
				
				_executable = executable;
			}

			public enum descriptionPosition
			{
				Bottom,Top
			}
		}

		[Serializable]
		public class TutorialEvent : UnityEngine.Events.UnityEvent<Tutorial> { };
	
		/// <summary>
		/// OnStart is executed at the start of the tutorial
		/// </summary>
		[SerializeField]
		TutorialEvent _onStart;

		/// <summary>
		/// OnContinue is executed each time a new target is displayed
		/// </summary>
		[SerializeField]
		TutorialEvent _onContinue;

		/// <summary>
		/// OnFinish is executed at the end of the tutorial
		/// </summary>
		[SerializeField]
		TutorialEvent _onFinish;
	}


}
