/*
 * On start, inserts its configured step into the active tutorial at the set index, unless no
 * tutorial is active or, when required, the tutorial has not begun.
 */
using UnityEngine;

/// <summary>
/// Step used for changing the target of the tutorial
/// </summary>
public class TutorialStep : MonoBehaviour {

	[SerializeField]
	[Tooltip("Add step only if the active tutorial has started")]
	bool _onlyAfterStarted;

	[SerializeField]
	int _stepNumber;
    [SerializeField]
    TutorialManager.Tutorial.TargetType _step;

    void Start()
    {
	    if (TutorialManager.Instance.CurrentTutorial == null)
		    return;

	    // Below zero, no step has been shown yet.
	    if (TutorialManager.Instance.CurrentTutorial.CurrentStep < 0 && _onlyAfterStarted)
		    return;
	    
        TutorialManager.Instance.CurrentTutorial.AddStepAt(_step, _stepNumber);
    }
}
