using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number on a UI Text that counts up to its value. Every change counts from the number shown
/// to the new value in _countDuration seconds (scaled time); StartCounter counts again from 0.
/// </summary>
public class NumberText : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    [SerializeField]
    private float _countDuration = 1f;

    private int _value;
    private float _shownValue;
    private float _countSpeed;

    public void ResetValue()
    {
        _value = 0;
        _shownValue = 0;
        _countSpeed = 0;
        Display();
    }

    public void SetValue(int value)
    {
        _value = value;
        BeginCount();
    }

    public void AddValue(int value)
    {
        _value += value;
        BeginCount();
    }

    public void StartCounter()
    {
        _shownValue = 0;
        BeginCount();
    }

    private void BeginCount()
    {
        if (_countDuration <= 0)
        {
            _shownValue = _value;
        }
        else
        {
            _countSpeed = Mathf.Abs(_value - _shownValue) / _countDuration;
        }
        Display();
    }

    void Update()
    {
        if (_shownValue == _value)
        {
            return;
        }

        float step = _countSpeed * Time.deltaTime;
        if (Mathf.Abs(_value - _shownValue) <= step)
        {
            _shownValue = _value;
        }
        else if (_shownValue < _value)
        {
            _shownValue += step;
        }
        else
        {
            _shownValue -= step;
        }
        Display();
    }

    private void Display()
    {
        _text.text = Mathf.FloorToInt(_shownValue).ToString();
    }
}
