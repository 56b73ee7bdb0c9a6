/*
 * Flashes the scene's ambient light to a set color for a fixed time at random intervals. Update
 * runs a small cycle: count down a random wait, load the flash duration, switch the light on the
 * next frame, count the duration down, then restore the color taken in Awake and draw a new wait.
 */
using UnityEngine;

public class LightningEffect : MonoBehaviour
{
    [SerializeField] private float _duration;
    private float _currentDuration;
    [SerializeField] private float _minFrequency;
    [SerializeField] private float _maxFrequency;
    private float _currentFrequency;
    [SerializeField] private Color _color;
    private Color _originalColor;
    private bool _lightning;

    void Awake()
    {
        _originalColor = RenderSettings.ambientLight;
        // Random.Range on floats can return either bound.
        _currentFrequency = Random.Range(_minFrequency, _maxFrequency);
    }

    void Update()
    {
        if (_lightning)
        {
            _currentDuration -= Time.deltaTime;
            if (_currentDuration <= 0)
            {
                _lightning = false;
                RenderSettings.ambientLight = _originalColor;
                _currentFrequency = Random.Range(_minFrequency, _maxFrequency);
            }
        }
        else
        {
            if (_currentDuration > 0)
            {
                _lightning = true;
                RenderSettings.ambientLight = _color;
            }
            else
            {
                if (_currentFrequency <= 0)
                {
                    _currentDuration = _duration;
                }
                else
                {
                    _currentFrequency -= Time.deltaTime;
                }
            }
        }
    }
}
