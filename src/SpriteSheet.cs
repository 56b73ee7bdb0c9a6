using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a list of sprites on a UI Image once, one frame every _frameDuration seconds (scaled
/// time), and stays on the last frame.
/// </summary>
public class SpriteSheet : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    [SerializeField]
    private float _frameDuration = 1f / 12f;

    private Sprite[] _sprites = new Sprite[0];
    private int _frame;
    private float _frameTime;
    private bool _playing;

    public void Sprites(Sprite[] sprites)
    {
        _sprites = sprites;
        _playing = false;
    }

    /// <summary>
    /// Starts from the first frame.
    /// </summary>
    public void Begin()
    {
        _frame = 0;
        _frameTime = 0;
        _playing = _sprites.Length > 0;
        if (_playing)
        {
            _image.sprite = _sprites[0];
        }
    }

    void Update()
    {
        if (!_playing)
        {
            return;
        }

        _frameTime += Time.deltaTime;
        while (_frameTime >= _frameDuration && _playing)
        {
            _frameTime -= _frameDuration;
            if (_frame < _sprites.Length - 1)
            {
                _frame++;
                _image.sprite = _sprites[_frame];
            }
            else
            {
                _playing = false;
            }
        }
    }
}
