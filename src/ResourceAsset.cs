using UnityEngine;

/// <summary>
/// Reference to an asset that is loaded when needed (particles, hair visuals, comic strips, screen
/// animations). It holds the asset itself, so loading returns it.
/// </summary>
[System.Serializable]
public class ResourceAsset
{
    [SerializeField]
    private Object _asset;

    /// <summary>
    /// True when no asset is assigned.
    /// </summary>
    public bool AssetEmpty { get { return _asset == null; } }

    public Object LoadAsset()
    {
        return _asset;
    }
}
