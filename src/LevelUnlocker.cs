using System.Collections;
using UnityEngine;

/// <summary>
/// Unlock effect on the world map. It remembers the furthest level it has shown; when the saved
/// MapLevel has moved past it (a level was beaten), an unlock is pending, and AnimateUnlock plays it
/// on the newly reached map point. MapManager instantiates it once from GameSetup and keeps it
/// hidden otherwise.
/// </summary>
public class LevelUnlocker : MonoBehaviour
{
    /// <summary>
    /// How long the effect stays on the map point before the level-up summary may show.
    /// </summary>
    [SerializeField]
    private float _duration = 1.5f;

    /// <summary>
    /// The furthest level already shown to the player. Taken from the save when the map is built,
    /// so only levels reached while this map is up are animated.
    /// </summary>
    private int _shownLevel;

    /// <summary>
    /// True when the saved MapLevel is beyond the last level shown.
    /// </summary>
    public bool UnlockPending
    {
        get
        {
            return SaveManager.Instance.GameData.MapLevel > _shownLevel;
        }
    }

    void Awake()
    {
        _shownLevel = SaveManager.Instance.GameData.MapLevel;
    }

    /// <summary>
    /// Shows the effect on the map point of the saved last level. When it ends, the effect hides
    /// again and MapManager shows the level-up summary (or an offer) that the unlock held back.
    /// </summary>
    public void AnimateUnlock()
    {
        _shownLevel = SaveManager.Instance.GameData.MapLevel;

        MapPoint point = MapManager.Instance.LastLevel;
        if (point)
        {
            transform.position = point.transform.position;
        }
        gameObject.SetActive(true);
        StartCoroutine(unlock());
    }

    private IEnumerator unlock()
    {
        yield return new WaitForSeconds(_duration);
        gameObject.SetActive(false);
        MapManager.Instance.DisplayLevelUp();
    }
}
