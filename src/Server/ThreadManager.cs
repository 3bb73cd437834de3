/*
 * Lets any thread queue actions that run later on whichever thread calls Update, and runs
 * background actions on the .NET thread pool with an optional thread priority. Init records the
 * calling thread's id as MainThreadId for IsMainThread and sets the pool's thread limits. RunMain
 * and Update share _mainActions under the mutex lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CockFighter.Server
{    
    public class ThreadManager : IThreadManager
    {
        #region fields
        /// <summary>
        /// Pending main-thread actions; every access except the quick Count check in Update is
        /// guarded by mutex.
        /// </summary>
        List<Action> _mainActions = new List<Action>();


        object mutex = new object();

        public int MainThreadId { get; private set; }
        #endregion

        #region ctor
        public ThreadManager() { }
        #endregion

        #region properites
        public bool IsMainThread
        {
            get { return GetCurrentThreadId() == MainThreadId; }
        }
        #endregion

        #region methods
        public int GetCurrentThreadId()
        {
            return Thread.CurrentThread.ManagedThreadId;
        }

        public void Init()
        {
            // IsMainThread is only meaningful once Init has run on the thread that will call
            // Update.
            MainThreadId = GetCurrentThreadId();

            // Caps the pool at 5 worker threads and 5 I/O completion threads, then sets the
            // minimum to 2 of each.
            ThreadPool.SetMaxThreads(5, 5);
            ThreadPool.SetMinThreads(2, 2);
        }

        public void Update()
        {
            if (_mainActions.Count > 0) // dosn't lock() come to avoid unnecessary ray bolding
            {
                var list = new List<Action>();
                lock (mutex)
                {
                    // Copies and clears the queue under the lock, then runs the actions outside
                    // it. An action can therefore call RunMain without blocking, and anything it
                    // queues runs on the next Update.
                    list.AddRange(_mainActions.ToArray());
                    _mainActions.Clear();
                }
                foreach (var item in list)
                {
                    try
                    {
                        // Each action gets its own try, so one exception is logged and the rest of
                        // the batch still runs.
                        item();
                    }
                    catch (Exception e)
                    {
                        MM_Server.DebugManager.LogError(e.ToString());
                    }
                }
            }
        }

        public void FixedUpdate()
        {

        }

        public void RunMain(Action action)
        {
            lock (mutex)
            {
                _mainActions.Add(action);
            }
        }

        /// <summary>
        /// Wraps the action with its priority and queues the wrapper's Handler as a pool work item;
        /// the call returns at once.
        /// </summary>
        public void RunBack(Action action, ThreadPriority priority = ThreadPriority.Normal)
        {
            var threadAction = new ThreadAction(() => { action(); }, priority);
            ThreadPool.QueueUserWorkItem(threadAction.Handler);
        }

        public void StopAll()
        {
        }
        #endregion

        public class ThreadAction
        {
            public Action action;
            public ThreadPriority priority;

            public ThreadAction(Action action, ThreadPriority priority = ThreadPriority.Normal)
            {
                this.action = action;
                this.priority = priority;
            }

            /// <summary>
            /// A non-Normal priority is applied for the action's duration and then set back to
            /// Normal, in the catch block as well, so the reused pool thread does not keep the
            /// raised or lowered priority.
            /// </summary>
            public void Handler(object state)
            {
                try
                {
                    if (priority != ThreadPriority.Normal)
                    {
                        Thread.CurrentThread.Priority = priority;
                        action();
                        Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    }
                    else
                    {
                        action();
                    }
                }
                catch (Exception e)
                {
                    MM_Server.DebugManager.LogError(e.ToString());
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;
                }
            }
        }
    }
}
