// Stand-in for UFE (Universal Fighting Engine): CameraFade, the full-screen colour fade (nothing is drawn, so there is nothing to fade).
using UnityEngine;

public static class CameraFade
{
    public static void StartAlphaFade(Color color, bool isFadeIn, float duration)
    {
    }

    public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay)
    {
    }
}
