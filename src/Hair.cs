/*
 * An asset for a hair option. It holds a display name, a square icon and the resource for its
 * visual, all exposed read-only.
 */
using UnityEngine;

public class Hair : ScriptableObject
{
    [SerializeField]
    private string _name;

    [SerializeField]
    [SquaredImage(64)]
    private Sprite _icon;

    [SerializeField]
    private ResourceAsset _visual;

    public Sprite Icon
    {
        get
        {
            return _icon;
        }
    }

    public ResourceAsset Visual
    {
        get
        {
            return _visual;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }
}
