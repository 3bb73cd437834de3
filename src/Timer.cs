/*
 * A countdown that calls its handler with the stored parameters each time the remaining time
 * reaches zero. After firing it restarts forever, restarts a limited number of times, or marks
 * itself finished. The owner drives it by calling either Update or FixedUpdate, which differ only
 * in the Unity delta they subtract. Setting pause freezes the countdown, and isFixed only records
 * the constructor flag for the caller to read.
 */
using UnityEngine;

namespace CockFighter
{
    internal class Timer
    {
        private float _time;
        private float _currentTime;
        private bool _loop;
        private int _count;
        public OnTimerHandler _handler;
        private object[] _parameters;
        public bool finished;
        public int idTimer;
        private bool _isUnscale;
        public bool isFixed;
        public bool pause;

        public Timer(OnTimerHandler handler, object[] parameters, float time, bool loop, int id, int count, bool unscale, bool fixedTime)
        {
            _handler = handler;
            _parameters = parameters;
            _time = time;
            _currentTime = time;
            _loop = loop;
            _count = count;
            _isUnscale = unscale;
            isFixed = fixedTime;
            finished = false;
            idTimer = id;
        }

        public void Update()
        {
            if (pause) return;

            if (!_isUnscale)
                _currentTime -= Time.deltaTime;
            else
                _currentTime -= Time.unscaledDeltaTime;

            // On expiry the time resets to the full period, so any overshoot is dropped: a 1 s
            // timer with 0.02 s left, hit by a 0.05 s frame, fires and restarts at exactly 1.0.
            if (_currentTime <= 0)
            {
                _handler(_parameters);
                if (_loop)
                    _currentTime = _time;
                else
                {
                    // The count is the number of extra repeats, so a count of 2 fires three times
                    // before finished is set.
                    if (_count > 0)
                    {
                        _currentTime = _time;
                        _count--;
                    }
                    else
                    {
                        finished = true;
                    }
                }
            }
        }

        public void FixedUpdate()
        {
            if (pause) return;

            if (!_isUnscale)
                _currentTime -= Time.fixedDeltaTime;
            else
                _currentTime -= Time.fixedUnscaledDeltaTime;

            if (_currentTime <= 0)
            {
                _handler(_parameters);
                if (_loop)
                    _currentTime = _time;
                else
                {
                    if (_count > 0)
                    {
                        _currentTime = _time;
                        _count--;
                    }
                    else
                    {
                        finished = true;
                    }
                }
            }
        }
    }
}
