/*
 * Declares the timer and logging service contracts and their client implementations. TimerManager
 * holds one list of timers: Update steps the non-fixed ones and FixedUpdate the fixed ones, and
 * each pass prunes every timer marked finished, so stopping a timer sets a flag rather than
 * removing it. A background thread only counts seconds, under the lock that also guards the clock,
 * and the main-thread Update turns a changed count into one ServerTimeUpdate call. Init must run
 * before Th is set. DebugManager forwards messages to Unity's Debug log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace CockFighter
{
    public interface ITimerManager : IService
    {
        DateTime ServerTime { get; set; }
        event DateTimeUpdate ServerTimeUpdate;
        Thread Th { get; }
        void AddTimer(OnTimerHandler handler, object[] parameters);
        void AddTimer(OnTimerHandler handler, object[] parameters, float time, bool loop = false, bool unscaled = false, int id = 0, int count = 0, bool fixedTime = false);
        void StopTimer(OnTimerHandler handler);
        void StopTimer(OnTimerHandler handler, int id);
        void PauseTimer(OnTimerHandler handler, bool pause);
    }

    public interface IDebugManager : IService
    {
        void Log(string message);
        void LogError(string message);
    }

}

namespace CockFighter.Client
{
    // Runs the game's timers on the frame loop. The server clock is the last time the server sent plus the
    // real time elapsed since; Th ticks once a second, and the frame loop raises ServerTimeUpdate on each tick.
    public class TimerManager : ITimerManager
    {
        private readonly List<Timer> _timers = new List<Timer>();
        private DateTime _serverTime = DateTime.Now;
        private readonly System.Diagnostics.Stopwatch _sinceSet = System.Diagnostics.Stopwatch.StartNew();
        private int _ticks;
        private int _raisedTicks;

        public event DateTimeUpdate ServerTimeUpdate;

        public Thread Th { get; private set; }

        public DateTime ServerTime
        {
            // Example: set to 10:00:00 and read 2.5 s later, this returns 10:00:02.5; the lock
            // keeps the base time and the stopwatch restart paired.
            get { lock (_timers) return _serverTime + _sinceSet.Elapsed; }
            set { lock (_timers) { _serverTime = value; _sinceSet.Restart(); } }
        }

        public void Init()
        {
            // As a background thread it does not keep the process alive when the game exits.
            Th = new Thread(Tick) { IsBackground = true, Name = "ServerTime" };
            Th.Start();
        }

        private void Tick()
        {
            try
            {
                while (true)
                {
                    Thread.Sleep(1000);
                    lock (_timers) _ticks++;
                }
            }
            catch (ThreadInterruptedException)
            {
            }
        }

        // Without a time the handler runs every frame until it is stopped.
        public void AddTimer(OnTimerHandler handler, object[] parameters)
        {
            AddTimer(handler, parameters, 0f, true);
        }

        public void AddTimer(OnTimerHandler handler, object[] parameters, float time, bool loop = false, bool unscaled = false, int id = 0, int count = 0, bool fixedTime = false)
        {
            _timers.Add(new Timer(handler, parameters, time, loop, id, count, unscaled, fixedTime));
        }

        public void StopTimer(OnTimerHandler handler)
        {
            // Matches every timer with this handler, whatever its id; a stopped timer is skipped
            // at once and leaves the list at the end of the next pass.
            _timers.ForEach(t => { if (t._handler == handler) t.finished = true; });
        }

        public void StopTimer(OnTimerHandler handler, int id)
        {
            _timers.ForEach(t => { if (t._handler == handler && t.idTimer == id) t.finished = true; });
        }

        public void PauseTimer(OnTimerHandler handler, bool pause)
        {
            _timers.ForEach(t => { if (t._handler == handler) t.pause = pause; });
        }

        public void Update()
        {
            // Several ticks missed between frames, as after a 3 s stall, give only one call, which
            // carries the current ServerTime; the event is raised here on the frame-loop thread,
            // not on Th.
            if (_raisedTicks != _ticks)
            {
                _raisedTicks = _ticks;
                if (ServerTimeUpdate != null) ServerTimeUpdate(ServerTime);
            }
            Run(false);
        }

        public void FixedUpdate()
        {
            Run(true);
        }

        private void Run(bool isFixed)
        {
            // Stepping a copy lets handlers add or stop timers mid-pass; a timer added now is
            // first stepped on a later pass.
            foreach (var timer in _timers.ToArray())
            {
                if (timer.finished || timer.isFixed != isFixed) continue;
                if (isFixed) timer.FixedUpdate(); else timer.Update();
            }
            _timers.RemoveAll(t => t.finished);
        }
    }

    public class DebugManager : IDebugManager
    {
        public void Init() { }
        public void Update() { }
        public void FixedUpdate() { }

        public void Log(string message)
        {
            Debug.Log(message);
        }

        public void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
