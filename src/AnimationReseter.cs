/*
 * Plays a base Animator state whenever the object is enabled, then cross-fades through the
 * serialized steps one at a time. OnEnable resets the index and loads the first step's delay.
 * Update counts that delay down, fires the step and loads the next delay, so each delay is
 * measured from the previous step. Example: delays 0.5 and 1 fire at 0.5 s and 1.5 s after
 * enabling.
 */
using UnityEngine;

public class AnimationReseter : MonoBehaviour
{
    [System.Serializable]
    public class AnimationSequence
    {
        [SerializeField] private float _delay;
        [SerializeField] private string _animationName;

        public float Delay
        {
            get
            {
                return _delay;
            }
        }

        public string AnimationName
        {
            get
            {
                return _animationName;
            }
        }
    }

    private Animator _animator;
    [SerializeField] private string _animationName;

    private float _currentDelay;
    private int _currentSequence;
    private AnimationSequence _currentAnimationSequence;
    [SerializeField] private AnimationSequence[] _animationsSequence;

    private Animator Animator
    {
        get
        {
            // Fetched on first use and cached; Unity's null check also fetches it again if the
            // cached Animator was destroyed.
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    private void OnEnable()
    {
        Animator.Play(_animationName);
        _currentDelay = 0f;
        _currentSequence = 0;
        if (_animationsSequence.Length > 0)
        {
            _currentAnimationSequence = _animationsSequence[0];
            _currentDelay = _currentAnimationSequence.Delay;
        }
    }

    void Update()
    {
        if (_animationsSequence.Length > 0 && _currentSequence < _animationsSequence.Length)
        {
            _currentDelay -= Time.deltaTime;
            if (_currentDelay <= 0)
            {
                // The 1 is a normalized transition duration, not seconds.
                Animator.CrossFade(_currentAnimationSequence.AnimationName, 1f);
                _currentSequence++;
                if (_currentSequence < _animationsSequence.Length)
                {
                    _currentAnimationSequence = _animationsSequence[_currentSequence];
                    _currentDelay = _currentAnimationSequence.Delay;
                }
            }
        }
    }
}
