using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Attach this script to a ui element so when you click on it, it will fire the selected sound asset.
/// </summary>
public class UISound : MonoBehaviour, IPointerClickHandler {

    [SerializeField]
    protected GameSetup.AudioAsset _sound;

    public void Play()
    {
        // Needs an assigned sound asset.
        _sound.Play();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Play();
    }
}
