/*
 * Lets a fighter move up and down during a round whenever it is not performing a move. Height
 * changes come from held Up/Down inputs. With auto control, they come from a random input held for
 * a random time and re-rolled at random intervals. While flying, the container's height is held
 * between the limits, and dropping to zero or below lands the fighter. The physics script's
 * ForceGroundState is set to the flying flag on every fixed step.
 */
using UnityEngine;

public class FlyingCharacter : MonoBehaviour
{
    [SerializeField]
    private float _flySpeed;

    [SerializeField]
    private float _topLimit;

    [SerializeField]
    private float _bottomLimit;

    private ControlsScript _control;
    private PhysicsScript _physics;
    private bool _flying;
    private float _verticalPosition;
    private Transform _container;

    [Header("Auto Control")]
    [SerializeField]
    private bool _autoControl;
    [SerializeField]
    private float _minMoveFrequency;
    [SerializeField]
    private float _maxMoveFrequency;
    [SerializeField]
    private float _minMoveDuration;
    [SerializeField]
    private float _maxMoveDuration;

    /// <summary>
    /// _currentFrequency counts down to the next re-roll. _currentDuration counts down how long
    /// _autoInput stays non-zero.
    /// </summary>
    private float _currentFrequency;
    private float _currentDuration;
    private float _autoInput;

    private void Start()
    {
        _control = GetComponentInParent<ControlsScript>();
        _physics = GetComponentInParent<PhysicsScript>();
        _container = _physics.transform;
    }

    private void FixedUpdate()
    {
        if (GameManager.Instance.RoundStarted && _control.currentMove == null)
        {
            if (_autoControl)
            {
                // With frequency range 2–4 and duration range 0.5–1, rolls of 3 and 0.8 move with
                // the random input for 0.8 s. The fighter then stays idle until the 3 s countdown
                // ends and a new roll is made.
                if (_currentFrequency <= 0)
                {
                    _currentFrequency = Random.Range(_minMoveFrequency, _maxMoveFrequency);
                    _currentDuration = Random.Range(_minMoveDuration, _maxMoveDuration);
                    // Negative values move down and positive values move up, with speed scaled by
                    // the size of the value.
                    _autoInput = Random.Range(-1f, 1f);
                }
                else
                {
                    _currentFrequency -= Time.deltaTime;
                }

                if (_currentDuration > 0)
                {
                    _currentDuration -= Time.deltaTime;
                    if (_currentDuration <= 0)
                    {
                        _autoInput = 0;
                    }
                }
            }
            

            if (_flying)
            {
                // The ground check comes first, so reaching 0 lands the fighter instead of
                // clamping. With bottom 1 and top 5: y 0.4 becomes 1, y 6 becomes 5, and y -0.1
                // becomes 0 and ends the flight.
                if (_verticalPosition <= 0)
                {
                    _verticalPosition = 0;
                    _flying = false;
                }
                else if (_verticalPosition <= _bottomLimit)
                {
                    _verticalPosition = _bottomLimit;
                }
                else if (_verticalPosition > _topLimit)
                {
                    _verticalPosition = _topLimit;
                }

                var pos = _container.position;
                pos.y = _verticalPosition;
                _container.position = pos;
            }

            // While auto input is non-zero it takes priority over the player's held buttons. Held
            // buttons only move the fighter when their held value is positive.
            if (_autoInput != 0)
            {
                var movement = _flySpeed * Time.deltaTime * _autoInput;
                _container.Translate(Vector3.up * movement);
                _verticalPosition = _container.position.y;
                _flying = true;
            }
            else
            {
                foreach (var move in _control.inputHeldDown)
                {
                    var button = move.Key;
                    var heldValue = move.Value;
                    var movement = _flySpeed * Time.deltaTime * heldValue;
                    if (button == ButtonPress.Up && movement > 0)
                    {
                        _container.Translate(Vector3.up * movement);
                        _verticalPosition = _container.position.y;
                        _flying = true;
                    }
                    else if (button == ButtonPress.Down && movement > 0)
                    {
                        _container.Translate(Vector3.down * movement);
                        _verticalPosition = _container.position.y;
                        _flying = true;
                    }
                }
            }
        }

        // Death ends the flight even outside a round, so the forced ground state is released.
        if (_control.isDead)
            _flying = false;

        _physics.ForceGroundState = _flying;
    }
}
