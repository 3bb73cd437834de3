/*
 * Keeps a cooldown between ad views for one reward slot, measured against server time.
 * VideoWasWached records the current server time as the watch time, starts a cooldown and queues a
 * timer that waits for a network connection before sending that time to the server. StartCooldown
 * registers a CooldownElement with CooldownManager, and its finish callback clears the busy flag
 * and raises the static CooldownFinishedEvent. ReinitData restores a saved watch time and resumes
 * the cooldown only if it has not yet run out. The AdsCaller value picks which server request
 * carries the time and which caller the reward popup is given.
 */
using System;
using CockFighter.Client;

namespace CockFighter
{
    public class AdsController
    {
        /// <summary>
        /// Static, so it is shared by every controller: any controller whose cooldown ends invokes
        /// it with true, and subscribers cannot tell which one finished.
        /// </summary>
        public static Action<bool> CooldownFinishedEvent;

        private string _identificator;
        private DateTime _lastWatchTime;
        private TimeSpan _adsCooldown;
        private CooldownElement _cooldownElement;
        /// <summary>
        /// Availability depends only on this flag, not on comparing times.
        /// </summary>
        private bool _isCooldownInProgress = false;
        private Enumerators.AdsCaller _isReplenish = Enumerators.AdsCaller.NONE;
        private int _index;

        public AdsController(TimeSpan cooldownSpan, DateTime lastWatchTime, string identificator, Enumerators.AdsCaller isReplenish, int index)
        {
            _identificator = identificator;
            // One element per controller is reused: each StartCooldown refills it through AddData
            // and adds it to CooldownManager again.
            _cooldownElement = new CooldownElement();
            _lastWatchTime = lastWatchTime;
            _adsCooldown = cooldownSpan;
            _isReplenish = isReplenish;
            _index = index;
        }

        public void ReinitData(DateTime lastWatchTime)
        {
            _lastWatchTime = lastWatchTime;

            // Example: a watch 20 minutes ago with a 30-minute cooldown resumes the cooldown with
            // 10 minutes left. If the cooldown has already run out, the flag is left as it is.
            if (_lastWatchTime + _adsCooldown > MM_Client.TimerManager.ServerTime)
            {
                StartCooldown();
            }
        }

        public void VideoWasWached()
        {
            // Repeat calls during a cooldown are ignored, so the watch time is neither reset nor
            // sent again.
            if (!IsAdsAvaliable()) return;

            // The watch time must be set first, because StartCooldown computes the end time from
            // it.
            SetLastWatchTime();
            StartCooldown();
        }

        public bool IsAdsAvaliable()
        {
            if (_isCooldownInProgress) return false;

            return true;
        }

        private void ClearCooldown()
        {
            _isCooldownInProgress = false;

            if (CooldownFinishedEvent != null)
                CooldownFinishedEvent(true);
        }

        private void SetLastWatchTime()
        {
            _lastWatchTime = MM_Client.TimerManager.ServerTime;
            SendWatchTimeToServer();
        }

        private void StartCooldown()
        {
            _isCooldownInProgress = true;

            DateTime overTime = _lastWatchTime + _adsCooldown;
            _cooldownElement.AddData(MM_Client.TimerManager.ServerTime, overTime, ClearCooldown, CooldownStepAction, _identificator);

            MM_Client.CooldownManager.AddCooldownElement(_cooldownElement);
        }

        public string GetCooldownTime()
        {
            if (_isCooldownInProgress && _cooldownElement != null)
            {
                // Remaining time is the element's end time minus the current server time. An empty
                // string is returned when no cooldown is running.
                TimeSpan t = _cooldownElement.OverTime - MM_Client.TimerManager.ServerTime;

                return Utilites.GetTimersFormat(t, 39, "#F70408FF", "#F70408FF", true);
            }

            return string.Empty;
        }

        public DateTime GetFinishTime()
        {
            // Returns the end time of the last filled cooldown, even after that cooldown has
            // finished.
            return _cooldownElement.OverTime;
        }

        private void CooldownStepAction()
        {

        }

        public bool IsCooldownInProgress()
        {
            return _isCooldownInProgress;
        }

        private void SendWatchTimeToServer()
        {
            // SetWachedVideoTimer stops this timer itself once the network is connected, so the
            // send waits until a connection exists.
            MM_Client.TimerManager.AddTimer(SetWachedVideoTimer, null, 0.5f, true, false);
        }

        private void SetWachedVideoTimer(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                // Once connected, the send is scheduled 0.5 later and the polling timer is
                // stopped.
                MM_Client.TimerManager.AddTimer(SetVideoWatchedDelay, null, 0.5f, false, false);
                MM_Client.TimerManager.StopTimer(SetWachedVideoTimer);
            }
        }

        private void SetVideoWatchedDelay(object obj)
        {
            // Sends _index and the watch time as a tick string. The four training stats share one
            // request. GET_FC_ADS and NONE send nothing.
            switch (_isReplenish)
            {
                case Enumerators.AdsCaller.REPLENISH:
                    MM_Client.NetworkManager.Request_SetReplanishADTime(_index, _lastWatchTime.Ticks.ToString());
                    break;
                case Enumerators.AdsCaller.POWER:
                case Enumerators.AdsCaller.SPEED:
                case Enumerators.AdsCaller.ENDURANCE:
                case Enumerators.AdsCaller.ACCURACY:
                    MM_Client.NetworkManager.Request_SetTrainADTime(_index, _lastWatchTime.Ticks.ToString());
                    break;
                case Enumerators.AdsCaller.GET_FC_ADS:
                    break;
                case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                    MM_Client.NetworkManager.Request_SetDollarsADTime(_index, _lastWatchTime.Ticks.ToString());
                    break; 
            }

        }

        public void ShowRewardPopup()
        {
            RewardPopUp _popup = (RewardPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_REWARD);
            // The caller is set before the popup is shown, so the popup knows which reward it is
            // showing.
            _popup.SetColler(_isReplenish);
            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REWARD);
        }
    }
}
