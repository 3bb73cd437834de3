/*
 * Keeps a list of timed cooldown entries and drives them from server time ticks instead of the
 * frame loop. Init creates the lists and subscribes OnServerTimeUpdate to
 * MM_Client.TimerManager.ServerTimeUpdate, so every list-using member needs Init to have run
 * first. On each tick, TimerAction stamps each live entry with the server time. It fires the
 * entry's step action while time remains, or its over action once ServerTime passes OverTime, and
 * then queues the finished entry. Removals from expiry, replacement or RemoveCooldownElement all
 * go through _removeList and leave the main list only in ClearElements at the end of a tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace CockFighter.Client
{
    class CooldownManager : IService, ICooldownManager
    {

        /// <summary>
        /// Active entries in insertion order; lookups by Identificator scan from the front, so they
        /// return the oldest match.
        /// </summary>
        List<CooldownElement> _cooldownElement;
        /// <summary>
        /// Entries waiting to leave _cooldownElement; they stay in the main list, and visible to
        /// lookups, until ClearElements runs after the next tick.
        /// </summary>
        List<CooldownElement> _removeList;
        float _currentTime = 0;
        float _timerDelay = 1;


        #region ICooldownManager members

        public void Init()
        {
            _currentTime = 0;
            _cooldownElement = new List<CooldownElement>();
            _removeList = new List<CooldownElement>();
            MM_Client.TimerManager.ServerTimeUpdate += OnServerTimeUpdate;
        }

        public void Update()
        {
        }

        public void FixedUpdate()
        {
        }

        #endregion

        /// <summary>
        /// Null is ignored. An entry whose Identificator is already present is queued for removal
        /// rather than removed, and the new one is appended. Until the next tick both are in the
        /// list, and id-based lookups find the older one first.
        /// </summary>
        public void AddCooldownElement(CooldownElement newElement)
        {
            if (newElement != null)
            {
                CooldownElement tmp = _cooldownElement
                   .FirstOrDefault(x => x.Identificator == newElement.Identificator);


                if (tmp != null)
                {
                    _removeList.Add(tmp);
                }


                _cooldownElement.Add(newElement);
            }
        }

        /// <summary>
        /// Matches with == on the entry itself, unlike the other lookups, which compare
        /// Identificator. Returns TimeSpan.Zero when the entry is absent; an entry past OverTime
        /// but not yet cleared gives a negative span.
        /// </summary>
        public TimeSpan CheckCooldownElementTimeSpan(CooldownElement targetElement)
        {
            CooldownElement tmp = _cooldownElement
                .FirstOrDefault(x => x == targetElement);

            if (tmp == null)
            {
                return TimeSpan.Zero;
            }

            return tmp.OverTime - MM_Client.TimerManager.ServerTime;
        }

        /// <summary>
        /// Leaves out days, hours and minutes when they are zero but always includes seconds, with
        /// each number wrapped in &lt;b&gt; tags: 1 day, 0 hours, 5 minutes and 3 seconds gives
        /// "&lt;b&gt;1&lt;/b&gt;d &lt;b&gt;5&lt;/b&gt;m &lt;b&gt;3&lt;/b&gt;s". Logs and returns
        /// null when no entry has that Identificator.
        /// </summary>
        public string CheckCooldownElementString(CooldownElement targetElement)
        {
            CooldownElement tmp = _cooldownElement
                .FirstOrDefault(x => x.Identificator == targetElement.Identificator);

            if (tmp == null)
            {
                MM_Client.DebugManager.Log("Cooldown string exception");
                return null;
            }

            TimeSpan timespan = tmp.OverTime - MM_Client.TimerManager.ServerTime;


            string daysString = timespan.Days == 0 ? string.Empty :
                    "<b>" + timespan.Days + "</b>d ";
            string hoursString = timespan.Hours == 0 ? string.Empty :
                    "<b>" + timespan.Hours + "</b>h ";
            string minutesString = timespan.Minutes == 0 ? string.Empty :
                    "<b>" + timespan.Minutes + "</b>m ";
            string secondString = "<b>" + timespan.Seconds + "</b>s";

            return daysString + hoursString + minutesString + secondString;
        }

        void ExecuteCooldownElement(CooldownElement targetObject)
        {
            targetObject.OverCooldownAction();
        }

        public void ExecuteCooldownStepElement(CooldownElement targetObject)
        {
            targetObject.StepCooldownAction();
        }

        /// <summary>
        /// Only queues the match for the next ClearElements; if no entry has that Identificator,
        /// null is queued and List.Remove finds nothing to remove.
        /// </summary>
        public void RemoveCooldownElement(CooldownElement removeElement)
        {
            _removeList.Add(_cooldownElement.FirstOrDefault(x => x.Identificator == removeElement.Identificator));
        }

        /// <summary>
        /// Runs after the loop in TimerAction, so the main list is never shortened while it is
        /// being walked by index.
        /// </summary>
        void ClearElements()
        {
            if (_removeList.Count != 0)
            {
                for (int i = 0; i < _removeList.Count; i++)
                {
                    _cooldownElement.Remove(_removeList[i]);
                }

                _removeList.Clear();
            }
        }

        /// <summary>
        /// Count is read on every pass, so entries appended by an action callback during the loop
        /// are handled in the same tick. Queued entries are skipped and get no further actions. The
        /// comparison is strict: when ServerTime equals OverTime, the step action runs once more
        /// and the over action waits for the next tick.
        /// </summary>
        void TimerAction()
        {
            if (_cooldownElement.Count != 0)
            {
                for (int i = 0; i < _cooldownElement.Count; i++)
                {
                    if (_removeList.Contains(_cooldownElement[i]))
                    {
                        continue;
                    }

                    _cooldownElement[i].CurrectTime = MM_Client.TimerManager.ServerTime;

                    if (MM_Client.TimerManager.ServerTime > _cooldownElement[i].OverTime)
                    {
                        ExecuteCooldownElement(_cooldownElement[i]);
                        _removeList.Add(_cooldownElement[i]);
                    }
                    else
                    {
                        ExecuteCooldownStepElement(_cooldownElement[i]);
                    }
                }

                ClearElements();
            }
        }

        /// <summary>
        /// Check timer in cooldown list
        /// </summary>
        public bool CheckCooldownElementId(string id)
        {
            // Returns true also for entries already queued for removal, because they stay in the
            // list until the next ClearElements.
            CooldownElement tmp = _cooldownElement
                .FirstOrDefault(x => x.Identificator == id);

            if (tmp == null)
            {
                return false;
            }

            return true;
        }

        void OnServerTimeUpdate(DateTime serverTime)
        {
            if (_cooldownElement == null || _cooldownElement.Count == 0)
            {
                return;
            }
            TimerAction();
        }
    }
}
