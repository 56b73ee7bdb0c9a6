using UnityEngine;

/// <summary>
/// Level asset: one entry of GameDatabase.Levels, also used for the scripted tutorial and
/// hopeless-boss fights. Map points refer to it for their level.
/// </summary>
public class MapPointLevel : ScriptableObject
{
    [SerializeField]
    private MapPoint.MapPointInfo _info;
    public MapPoint.MapPointInfo Info { get { return _info; } }
}
