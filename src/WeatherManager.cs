using UnityEngine;

/// <summary>
/// Draws the weather of each fight from GameDatabase.Weathers when the fight begins. It subscribes
/// in Awake, so it runs before handlers added in Start and they read the new weather. Null while no
/// fight has begun or when the database lists no weather.
/// </summary>
public class WeatherManager : MonoBehaviour
{
    private Weather _currentWeather;
    public Weather CurrentWeather { get { return _currentWeather; } }

    void Awake()
    {
        UFE.OnGameBegin += UFE_OnGameBegin;
    }

    void OnDestroy()
    {
        UFE.OnGameBegin -= UFE_OnGameBegin;
    }

    private void UFE_OnGameBegin(CharacterInfo player1, CharacterInfo player2, StageOptions stage)
    {
        Weather[] weathers = GameManager.Instance.GameSetup.Database.Weathers;
        _currentWeather = null;
        if (weathers != null && weathers.Length > 0)
        {
            _currentWeather = weathers[Random.Range(0, weathers.Length)];
        }
    }
}
