/*
 * Gates Unity Ads rewarded and interstitial videos by caller category, and after a finished
 * rewarded video it uses up one slot, shows a reward popup and reports the view to the server.
 * Init builds three pools of AdsController slots: 3 for training, 10 for replenish and 10 for
 * dollars. A pooled caller may show or be rewarded only while its pool has a slot whose
 * IsAdsAvaliable returns true, while GET_FC_ADS is limited by a 24-hour window from
 * PlayerManager.FCAdsTime against server time. ShowAD stores the caller in _adsCaller, and the
 * rewarded callback and RewardedFinishAction read it later. Reports go through TimerManager
 * callbacks that wait for a network connection, then send Request_ADSReport about 0.5 s later.
 * InitAdsData restores slot times from tick strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Advertisements;

namespace CockFighter.Client
{    
    public class ADManager : IADManager
    {
        /// <summary>
        /// Game ID handed to Advertisement.Initialize by Connect.
        /// </summary>
        string _id;
        /// <summary>
        /// Test-mode flag handed to Advertisement.Initialize by Connect; it holds whatever value it
        /// has at the moment Connect runs.
        /// </summary>
        bool _isTestMode;

        /// <summary>
        /// Placement names passed to Advertisement.IsReady and Advertisement.Show, chosen by
        /// AdsType.
        /// </summary>
        const string INTERSTITIAL_VIDEO = "video";
        const string REWARDED_VIDEO = "rewardedVideo";
        /// <summary>
        /// Slot id prefixes; Init appends the slot index, so the first training slot gets the id
        /// "train_ads" + 0, which is "train_ads0".
        /// </summary>
        const string TRAINING_ADS = "train_ads";
        const string REPLENISH_ADS = "replenish_ads";
        const string DOLLARS_ADS = "dollars_ads";

        /// <summary>
        /// Caller from the most recent ShowAD call, which overwrites it every time. The result
        /// callback reads it after the video ends to decide which pool and reward apply.
        /// </summary>
        Enumerators.AdsCaller _adsCaller;

        /// <summary>
        /// Training slot cooldown in minutes; TimeSpan.FromMinutes(60) gives each training slot a
        /// one-hour cooldown.
        /// </summary>
        const int _timeToResetInTrain = 60;
        /// <summary>
        /// Used as the slot count for both the replenish pool and the dollars pool.
        /// </summary>
        const int _countOfRefiledEnergyInReplanish = 10;


        /// <summary>
        /// One shared pool serves the POWER, SPEED, ENDURANCE and ACCURACY callers, so watching for
        /// any stat uses up a training slot for all four.
        /// </summary>
        List<AdsController> _trainAds;
        List<AdsController> _replanishAds;
        List<AdsController> _dollarsAds;



        public ADManager() { }

        /// <summary>
        /// Must run before ShowAD, IsAdsReady, GetCooldownTime or InitAdsData, because those
        /// methods dereference the three lists. Each slot receives a cooldown length,
        /// DateTime.MinValue as its starting time, a prefixed id, its caller and its index.
        /// </summary>
        public void Init()
        {
            _trainAds = new List<AdsController>();
            _replanishAds = new List<AdsController>();
            _dollarsAds = new List<AdsController>();

            // All three training slots are tagged with the POWER caller, even though every stat
            // caller uses them.
            for (int i = 0; i < 3; i++)
            {
                _trainAds.Add(new AdsController(System.TimeSpan.FromMinutes(_timeToResetInTrain),
                                                System.DateTime.MinValue,
                                                TRAINING_ADS + i,
                                                Enumerators.AdsCaller.POWER,
                                                i));
            }

            // Ten replenish slots with a 24-hour cooldown each, so up to ten rewarded replenish
            // views can be in cooldown at once.
            for (int i = 0; i < _countOfRefiledEnergyInReplanish; i++)
            {
                _replanishAds.Add(new AdsController(System.TimeSpan.FromHours(24),
                                                System.DateTime.MinValue,
                                                REPLENISH_ADS + i,
                                                Enumerators.AdsCaller.REPLENISH,
                                                i));
            }

            for (int i = 0; i < _countOfRefiledEnergyInReplanish; i++)
            {
                _dollarsAds.Add(new AdsController(System.TimeSpan.FromHours(24),
                                                System.DateTime.MinValue,
                                                DOLLARS_ADS + i,
                                                Enumerators.AdsCaller.GET_DOLLARS_ADS,
                                                i));
            }

            #region ids
            _id = "YOUR_UNITY_ADS_GAME_ID";          
            #endregion



            // This second assignment is the one Connect uses.
            _id = "YOUR_UNITY_ADS_GAME_ID";

            // Initializes the ads SDK; the IsReady checks in ShowAD and IsVideoLoaded depend on
            // this.
            Connect();
            _isTestMode = true;
        }

        public void Update()
        {

        }

        public void FixedUpdate()
        {

        }

        public void Connect()
        {
            Advertisement.Initialize(_id, _isTestMode);
        }

        /// <summary>
        /// Works in two stages. The first switch rejects the call silently when the caller's pool
        /// has no available slot, or, for GET_FC_ADS, when the 24-hour window has not passed; any
        /// caller not listed goes straight on. The second switch shows the video only if its
        /// placement is ready. If it is not ready, nothing is shown and no callback fires.
        /// </summary>
        public void ShowAD(Enumerators.AdsType type, Enumerators.AdsCaller caller)
        {
            MM_Client.DebugManager.Log(Time.time + " | SHOW ADDDDD");
            // Stored before the gate checks, so even a rejected or not-ready call replaces the
            // caller that an earlier pending video will be credited to.
            _adsCaller = caller;

            switch (caller)
            {
                case Enumerators.AdsCaller.REPLENISH:
                    var available = _replanishAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available == null)
                    {
                        return;
                    }
                    break;
                case Enumerators.AdsCaller.GET_FC_ADS:
                    // Example: with FCAdsTime at 10:00, a server time of 09:00 the next day gives
                    // 09:00 the previous day, which is earlier than 10:00, so the call returns. At
                    // 10:30 the next day the check passes.
                    if (MM_Client.TimerManager.ServerTime - System.TimeSpan.FromHours(24) < MM_Client.PlayerManager.FCAdsTime)
                    {
                        return;
                    }
                    break;
                case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                    var available3 = _dollarsAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available3 == null)
                    {
                        return;
                    }
                    break;
                case Enumerators.AdsCaller.POWER:
                case Enumerators.AdsCaller.SPEED:
                case Enumerators.AdsCaller.ENDURANCE:
                case Enumerators.AdsCaller.ACCURACY:
                    var available2 = _trainAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available2 == null)
                    {
                        return;
                    }
                    break;
            }

            switch (type)
            {
                case Enumerators.AdsType.INTERSTITIAL:
                    if (Advertisement.IsReady(INTERSTITIAL_VIDEO))
                    {
                        // Interstitial results go to HandleShowInterstitialResult, which grants
                        // nothing for any outcome.
                        var options = new ShowOptions { resultCallback = HandleShowInterstitialResult };
                        Advertisement.Show(INTERSTITIAL_VIDEO, options);
                    }
                    break;
                case Enumerators.AdsType.REWARDED:
                    if (Advertisement.IsReady(REWARDED_VIDEO))
                    {
                        var options = new ShowOptions { resultCallback = HandleShowRewardedResult };
                        Advertisement.Show(REWARDED_VIDEO, options);
                    }
                    break;
            }

        }

        /// <summary>
        /// Only ShowResult.Finished grants anything; Skipped and Failed are ignored. The pool is
        /// checked again at callback time, and the first available slot in list order is marked
        /// with VideoWasWached, so slots are used from index 0 upward. If no slot is available by
        /// then, the method returns before RewardedFinishAction and no report is sent.
        /// </summary>
        void HandleShowRewardedResult(ShowResult result)
        {
            MM_Client.DebugManager.Log(Time.time + " | Reward ADDDDD " + result);

            switch (result)
            {
                case ShowResult.Finished:
                    switch (_adsCaller)
                    {
                        case Enumerators.AdsCaller.REPLENISH:
                            var available = _replanishAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                            if (available == null)
                            {
                                return;
                            }
                            available.VideoWasWached();
                            available.ShowRewardPopup(); 
                            break;
                        case Enumerators.AdsCaller.GET_FC_ADS:
                            // Restarts the 24-hour window that ShowAD and GetCooldownTime measure
                            // from this server time.
                            MM_Client.PlayerManager.FCAdsTime = MM_Client.TimerManager.ServerTime;
                            var popup = (RewardPopUp)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_REWARD);
                            popup.SetColler(Enumerators.AdsCaller.GET_FC_ADS);
                            MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REWARD);
                            break;
                        case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                            var available3 = _dollarsAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                            if (available3 == null)
                            {
                                return;
                            }
                            available3.VideoWasWached();
                            available3.ShowRewardPopup();
                            break;
                        case Enumerators.AdsCaller.POWER:
                        case Enumerators.AdsCaller.SPEED:
                        case Enumerators.AdsCaller.ENDURANCE:
                        case Enumerators.AdsCaller.ACCURACY:
                            // Training shows no popup here; RewardTrainingPopup is shown later by
                            // TimerToConnectAndAddAdsRewardOnConnection once a connection exists.
                            var available2 = _trainAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                            if (available2 == null)
                            {
                                return;
                            }
                            available2.VideoWasWached();
                            break;
                    }
                    // Reached for every Finished result unless a pool check returned early,
                    // including for callers outside this inner switch.
                    RewardedFinishAction();
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
        }

        void HandleShowInterstitialResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:                    
                    
                    break;
                case ShowResult.Skipped:
                    break;
                case ShowResult.Failed:
                    break;
            }
        }

        /// <summary>
        /// Returns true only when the caller's pool has an available slot and the placement for
        /// type has loaded. GET_FC_ADS and any unlisted caller always return false here, even when
        /// ShowAD would let GET_FC_ADS through. With no arguments it checks the rewarded placement
        /// for replenish.
        /// </summary>
        public bool IsAdsReady(Enumerators.AdsType type = Enumerators.AdsType.REWARDED, Enumerators.AdsCaller caller = Enumerators.AdsCaller.REPLENISH)
        {
            switch (caller)
            {
                case Enumerators.AdsCaller.REPLENISH:
                    var available = _replanishAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available == null)
                    {
                        return false;
                    }
                    return IsVideoLoaded(type);
                case Enumerators.AdsCaller.GET_FC_ADS:
                    return false;
                case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                    var available3 = _dollarsAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available3 == null)
                    {
                        return false;
                    }
                    return IsVideoLoaded(type);
                case Enumerators.AdsCaller.POWER:
                case Enumerators.AdsCaller.SPEED:
                case Enumerators.AdsCaller.ENDURANCE:
                case Enumerators.AdsCaller.ACCURACY:
                    var available2 = _trainAds.FirstOrDefault(x => x.IsAdsAvaliable() == true);
                    if (available2 == null)
                    {
                        return false;
                    }
                    return IsVideoLoaded(type);

            }

            return false;
        }

        /// <summary>
        /// Maps AdsType to its placement name and asks the SDK whether it is ready; any other type
        /// gives false.
        /// </summary>
        bool IsVideoLoaded(Enumerators.AdsType type)
        {
            switch (type)
            {
                case Enumerators.AdsType.INTERSTITIAL:
                    return Advertisement.IsReady(INTERSTITIAL_VIDEO);    
                case Enumerators.AdsType.REWARDED:
                    return Advertisement.IsReady(REWARDED_VIDEO);
            }

            return false;
        }

        /// <summary>
        /// Replenish, FC and dollars callers schedule a Start* callback that sends nothing until
        /// NetworkManager.IsConnected is true, then stops its own timer. Stat callers go through
        /// TrainingReward, which follows the same wait-for-connection pattern and also shows the
        /// training popup.
        /// </summary>
        void RewardedFinishAction()
        {
            switch (_adsCaller)
            {
                case Enumerators.AdsCaller.REPLENISH:
                    MM_Client.TimerManager.AddTimer(StartReplanishTimer, null, 0.5f, true, false);
                    break;
                case Enumerators.AdsCaller.GET_FC_ADS:
                    MM_Client.TimerManager.AddTimer(StartFCTimer, null, 0.5f, true, false);
                    break;
                case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                    MM_Client.TimerManager.AddTimer(StartDollarsTimer, null, 0.5f, true, false);
                    break;
                case Enumerators.AdsCaller.POWER:
                    TrainingReward(Enumerators.StatType.POWER);                    
                    break;
                case Enumerators.AdsCaller.SPEED:
                    TrainingReward(Enumerators.StatType.SPEED);
                    break;
                case Enumerators.AdsCaller.ENDURANCE:
                    TrainingReward(Enumerators.StatType.ENDURANCE);
                    break;
                case Enumerators.AdsCaller.ACCURACY:
                    TrainingReward(Enumerators.StatType.ACCURACY);
                    break;
            }            
        }
        
        /// <summary>
        /// For a pooled caller, it returns the countdown text of the slot in cooldown whose
        /// GetFinishTime is earliest, which is the next slot to come free, or an empty string when
        /// no slot is in cooldown. Example: finish times 14:00, 12:30 and 16:00 give the 12:30
        /// slot. GET_FC_ADS computes its countdown directly from FCAdsTime.
        /// </summary>
        public string GetCooldownTime(Enumerators.AdsCaller caller)
        {
            switch (caller)
            {
                case Enumerators.AdsCaller.REPLENISH:
                    var replenishAdsInCooldown = _replanishAds.Where(x => x.IsCooldownInProgress() == true).ToList();
                    if (replenishAdsInCooldown == null || replenishAdsInCooldown.Count == 0)
                    {
                        return string.Empty;
                    }

                    var res = replenishAdsInCooldown[0];

                    // Linear scan for the minimum finish time; on a tie the earlier index is kept
                    // because the comparison is strict.
                    for (int i = 1; i < replenishAdsInCooldown.Count; i++)
                    {
                        if (res.GetFinishTime() > replenishAdsInCooldown[i].GetFinishTime())
                        {
                            res = replenishAdsInCooldown[i];
                        }
                    }

                    string resTimer = res == null ? string.Empty : res.GetCooldownTime();

                    return resTimer;
                case Enumerators.AdsCaller.GET_FC_ADS:
                    // Remaining time equals FCAdsTime + 24h − ServerTime. Example: FCAdsTime 10:00
                    // and server time 16:00 the same day leave 18 hours.
                    var timespan = MM_Client.PlayerManager.FCAdsTime + System.TimeSpan.FromHours(24) - MM_Client.TimerManager.ServerTime;
                    // Empty once the window has fully passed. At exact equality the comparison is
                    // false, so a formatted zero span is returned instead of an empty string.
                    string FCres = MM_Client.PlayerManager.FCAdsTime + System.TimeSpan.FromHours(24) < MM_Client.TimerManager.ServerTime ? string.Empty : Utilites.GetTimersFormat(timespan, 39, "#F70408FF", "#F70408FF", true);
                    return FCres;
                case Enumerators.AdsCaller.GET_DOLLARS_ADS:
                    var dollarsAdsInCooldown = _dollarsAds.Where(x => x.IsCooldownInProgress() == true).ToList();
                    if (dollarsAdsInCooldown == null || dollarsAdsInCooldown.Count == 0)
                    {
                        return string.Empty;
                    }

                    var res2 = dollarsAdsInCooldown[0];

                    for (int i = 1; i < dollarsAdsInCooldown.Count; i++)
                    {
                        if (res2.GetFinishTime() > dollarsAdsInCooldown[i].GetFinishTime())
                        {
                            res2 = dollarsAdsInCooldown[i];
                        }
                    }

                    string res2Timer = res2 == null ? string.Empty : res2.GetCooldownTime();

                    return res2Timer;
                case Enumerators.AdsCaller.POWER:
                case Enumerators.AdsCaller.SPEED:
                case Enumerators.AdsCaller.ENDURANCE:
                case Enumerators.AdsCaller.ACCURACY:
                    var trainAdsInCooldown = _trainAds.Where(x => x.IsCooldownInProgress() == true).ToList();
                    if (trainAdsInCooldown == null || trainAdsInCooldown.Count == 0)
                    {
                        return string.Empty;
                    }

                    var res3 = trainAdsInCooldown[0];

                    for (int i = 1; i < trainAdsInCooldown.Count; i++)
                    {
                        if (res3.GetFinishTime() > trainAdsInCooldown[i].GetFinishTime())
                        {
                            res3 = trainAdsInCooldown[i];
                        }
                    }

                    string res3Timer = res3 == null ? string.Empty : res3.GetCooldownTime();

                    return res3Timer;
            }

            return string.Empty;
        }

        /// <summary>
        /// Expects obj[0], obj[1] and obj[2] to be List&lt;string&gt; of DateTime tick counts for
        /// the replenish, training and dollars pools, in that order. Each string goes through
        /// long.Parse, which throws on non-numeric text, and becomes the time passed to ReinitData
        /// of the slot at the same index. A missing or wrongly typed entry makes the cast give null
        /// and throws at Count. Lists longer than the pool (3 training, 10 otherwise) throw
        /// ArgumentOutOfRangeException, and shorter lists leave the remaining slots unchanged.
        /// </summary>
        public void InitAdsData(params object[] obj)
        {            
            var listREPLENISH = (obj[0] as List<string>);
            var listTRAIN = (obj[1] as List<string>);
            var listDOLLARS = (obj[2] as List<string>);

            var resListREPLENISH = new List<long>();
            var resListTRAIN = new List<long>();
            var resListDOLLARS = new List<long>();

            for (int i = 0; i < listREPLENISH.Count; i++)
            {
                resListREPLENISH.Add(long.Parse(listREPLENISH[i]));
            }
            for (int i = 0; i < listTRAIN.Count; i++)
            {
                resListTRAIN.Add(long.Parse(listTRAIN[i]));
            }
            for (int i = 0; i < listDOLLARS.Count; i++)
            {
                resListDOLLARS.Add(long.Parse(listDOLLARS[i]));
            }

            for (int i = 0; i < resListREPLENISH.Count; i++)
            {
                // new DateTime(long) reads the value as 100-nanosecond ticks, so the server must
                // send ticks and not seconds or milliseconds.
                _replanishAds[i].ReinitData(new System.DateTime(resListREPLENISH[i]));
            }

            for (int i = 0; i < resListTRAIN.Count; i++)
            {
                _trainAds[i].ReinitData(new System.DateTime(resListTRAIN[i]));
            }

            for (int i = 0; i < resListDOLLARS.Count; i++)
            {
                _dollarsAds[i].ReinitData(new System.DateTime(resListDOLLARS[i]));
            }
        }

        /// <summary>
        /// Turns the stat into the matching AdsCaller and passes it as obj[0] to the
        /// connection-wait callback; an unlisted stat schedules nothing.
        /// </summary>
        public void TrainingReward(Enumerators.StatType statType)
        {
            switch (statType)
            {
                case Enumerators.StatType.ACCURACY:
                    MM_Client.TimerManager.AddTimer(TimerToConnectAndAddAdsRewardOnConnection, new object[] { Enumerators.AdsCaller.ACCURACY }, 0.1f, true, false);
                    break;
                case Enumerators.StatType.ENDURANCE:
                    MM_Client.TimerManager.AddTimer(TimerToConnectAndAddAdsRewardOnConnection, new object[] { Enumerators.AdsCaller.ENDURANCE }, 0.1f, true, false);
                    break;
                case Enumerators.StatType.POWER:
                    MM_Client.TimerManager.AddTimer(TimerToConnectAndAddAdsRewardOnConnection, new object[] { Enumerators.AdsCaller.POWER }, 0.1f, true, false);
                    break;
                case Enumerators.StatType.SPEED:
                    MM_Client.TimerManager.AddTimer(TimerToConnectAndAddAdsRewardOnConnection, new object[] { Enumerators.AdsCaller.SPEED }, 0.1f, true, false);
                    break;
            }
        }

        /// <summary>
        /// Does nothing until NetworkManager.IsConnected is true. It then rebuilds the caller from
        /// obj[0] by name through Enum.Parse, which works because a boxed enum's ToString gives its
        /// name. It then shows the training reward popup, schedules the report 0.5 s later and
        /// stops its own timer so the popup is shown once.
        /// </summary>
        void TimerToConnectAndAddAdsRewardOnConnection(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                Enumerators.AdsCaller state = (Enumerators.AdsCaller)System.Enum.Parse(typeof(Enumerators.AdsCaller), obj[0].ToString());

                var popup = (RewardTrainingPopup)MM_Client.UIManager.GetElement(Enumerators.UIElementEnum.POPUP_REWARD_TRAIN);
                popup.SetData(state);
                MM_Client.UIManager.ShowPopup(Enumerators.UIElementEnum.POPUP_REWARD_TRAIN);

                MM_Client.TimerManager.AddTimer(DelayOfSendAdsReport, obj, 0.5f, false, false);
                MM_Client.TimerManager.StopTimer(TimerToConnectAndAddAdsRewardOnConnection);
            }
        }

        void DelayOfSendAdsReport(object[] obj)
        {
            // Same name-based parse as above; obj is the array passed along from
            // TimerToConnectAndAddAdsRewardOnConnection.
            Enumerators.AdsCaller state = (Enumerators.AdsCaller)System.Enum.Parse(typeof(Enumerators.AdsCaller), obj[0].ToString());

            // The report carries the current bird's type, read when the report is sent, not when
            // the video finished.
            MM_Client.NetworkManager.Request_ADSReport(MM_Client.PlayerManager.GetCurrentBird.birdType, state);
        }

        /// <summary>
        /// Waits for a connection, then schedules the replenish report and stops itself; obj is
        /// forwarded unused.
        /// </summary>
        void StartReplanishTimer(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.TimerManager.AddTimer(DelayOfSendReplanishReport, obj, 0.5f, false, false);
                MM_Client.TimerManager.StopTimer(StartReplanishTimer);
            }
        }

        void DelayOfSendReplanishReport(object[] obj)
        {
            MM_Client.NetworkManager.Request_ADSReport(MM_Client.PlayerManager.GetCurrentBird.birdType, Enumerators.AdsCaller.REPLENISH);
        }

        /// <summary>
        /// Same connection-wait pattern for the dollars report.
        /// </summary>
        void StartDollarsTimer(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.TimerManager.AddTimer(DelayOfSendDollarsReport, obj, 0.5f, false, false);
                MM_Client.TimerManager.StopTimer(StartDollarsTimer);
            }
        }

        void DelayOfSendDollarsReport(object[] obj)
        {
            MM_Client.NetworkManager.Request_ADSReport(MM_Client.PlayerManager.GetCurrentBird.birdType, Enumerators.AdsCaller.GET_DOLLARS_ADS);
        }

        /// <summary>
        /// Same connection-wait pattern for the FC report.
        /// </summary>
        void StartFCTimer(object[] obj)
        {
            if (MM_Client.NetworkManager.IsConnected)
            {
                MM_Client.TimerManager.AddTimer(DelayOfSendFCReport, obj, 0.5f, false, false);
                MM_Client.TimerManager.StopTimer(StartFCTimer);
            }
        }

        void DelayOfSendFCReport(object[] obj)
        {
            MM_Client.NetworkManager.Request_ADSReport(MM_Client.PlayerManager.GetCurrentBird.birdType, Enumerators.AdsCaller.GET_FC_ADS);
        }
    }
}
