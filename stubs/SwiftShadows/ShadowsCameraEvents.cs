// Stand-in for LostPolygon.SwiftShadows (blob-shadow package): the camera component only; no shadows are drawn.
using UnityEngine;

namespace LostPolygon.SwiftShadows
{
    public class ShadowsCameraEvents : MonoBehaviour
    {
    }
}
