/*
 * Hands itself to every listed BoostOption on Awake. It adds the chosen option's BoostAmount to
 * BonusDamagePercent of the OpControlsScript reached from player 1's controls, then closes. Update
 * does the closing by restoring Time.timeScale to 1 and deactivating the panel.
 */
using UnityEngine;

public class BoostPanel : MonoBehaviour
{
    [SerializeField]
    private BoostOption[] _boostOptions;
    private bool _closed;

    private void Awake()
    {
        for (int i = 0; i < _boostOptions.Length; i++)
        {
            _boostOptions[i].Setup(this);
        }
    }

    private void OnEnable()
    {
        _closed = false;
    }

    public void SelectOption(BoostOption boostOption)
    {
        // Blocks a second selection before Update hides the panel.
        if (_closed)
        {
            return;
        }

        GameSetup.BoostOption boost = GameManager.Instance.GameSetup.BoostOptions[boostOption.Id];
        print("Adding +" + boost.BoostAmount * 100 + "% bonus damage");
        UFE.GetPlayer1ControlsScript().OpControlsScript.BonusDamagePercent += boost.BoostAmount;

        Close();
    }

    public void Close()
    {
        _closed = true;
    }

    private void Update()
    {
        if (_closed)
        {
            Time.timeScale = 1;
            gameObject.SetActive(false);
        }
    }
}
