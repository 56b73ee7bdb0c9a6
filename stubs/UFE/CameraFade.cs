// Stand-in for UFE (Universal Fighting Engine): CameraFade, the full-screen colour fade (nothing is drawn; the overlay colour is kept).
using UnityEngine;

public class CameraFade : MonoBehaviour
{
    private static CameraFade _instance;
    private Color _from;
    private Color _to;
    private float _duration;
    private float _delay;
    private float _elapsed;

    static CameraFade()
    {
        Host.Resetting += () => { _instance = null; ScreenOverlayColor = Color.clear; };
    }

    /// <summary>The overlay's colour now; alpha 0 = scene fully visible, 1 = covered.</summary>
    public static Color ScreenOverlayColor { get; private set; }

    public static void StartAlphaFade(Color color, bool isFadeIn, float duration)
    {
        StartAlphaFade(color, isFadeIn, duration, 0f);
    }

    /// <summary>Fade in goes from the opaque colour to clear; fade out from clear to the opaque colour.</summary>
    public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay)
    {
        if (!_instance)
            _instance = new GameObject("CameraFade").AddComponent<CameraFade>();

        Color opaque = new Color(color.r, color.g, color.b, 1f);
        Color clear = new Color(color.r, color.g, color.b, 0f);
        _instance._from = isFadeIn ? opaque : clear;
        _instance._to = isFadeIn ? clear : opaque;
        _instance._duration = duration;
        _instance._delay = delay;
        _instance._elapsed = 0f;
        ScreenOverlayColor = _instance._from;
    }

    private void Update()
    {
        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            return;
        }
        _elapsed += Time.deltaTime;
        ScreenOverlayColor = Color.Lerp(_from, _to, _duration > 0f ? _elapsed / _duration : 1f);
    }
}
