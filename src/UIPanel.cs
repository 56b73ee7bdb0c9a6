using UnityEngine;

/// <summary>
/// This is a base class for showing a 2.5 D panel.
/// It has a simple show and hide function and
/// is pretty simple to extend
/// </summary>

public class UIPanel : MonoBehaviour {
    //used if we want to start off with the menu disabled.
    [SerializeField]
    private bool _startDisabled;

    private bool _started;
	
    //Opens or closes the ui panel
    public void Open(bool open)
    {
        // All opening and closing, including from OnEnable, OnDisable and OnDestroy, is ignored
        // until a game has been played.
        if (!WelcomeScreen.GamePlayed)
        {
            return;
        }
        UIManager.Instance.OpenPanel(this, open);
    }

    void OnEnable()
    {
        // Skips only the very first enable, so the panel does not open when the scene loads.
        if (_startDisabled && !_started)
        {
            _started = true;
            return;
        }

        _started = true;
        Open(true);
    }

    void OnDisable()
    {
        Open(false);
    }

    //On destroy make sure the state of the panel
    // gets reset
	void OnDestroy()
    {
        Open(false);
    }
}
