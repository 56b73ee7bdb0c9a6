using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with a map level's information; its play button starts the level through MapManager.
/// </summary>
public class MapInfoDisplayer : MonoBehaviour
{
    [SerializeField]
    private Text _nameText;

    private MapPoint.MapPointInfo _level;

    /// <summary>
    /// Opens the popup for level. screenPosition is where the popup was asked for; MapManager passes
    /// Vector2.zero, and the popup keeps its own place.
    /// </summary>
    public void DisplayMapInfo(MapPoint.MapPointInfo level, Vector2 screenPosition)
    {
        _level = level;
        _nameText.text = level.Name;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The play button: closes the popup and starts the shown level.
    /// </summary>
    public void Play()
    {
        Close();
        if (_level != null)
        {
            MapManager.Instance.SelectLevel(_level);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
