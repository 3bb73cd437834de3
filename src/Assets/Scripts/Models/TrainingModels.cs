using System;
using System.Collections.Generic;
using CockFighter.Client;

namespace CockFighter
{
    /// <summary>
    /// A countdown kept by the CooldownManager: it calls onStep on each server-time tick and onOver once
    /// the server time passes OverTime.
    /// </summary>
    public class CooldownElement
    {
        public string Identificator { get; private set; }
        public DateTime OverTime { get; private set; }
        public DateTime CurrectTime { get; set; }

        private Action _onOver;
        private Action _onStep;

        public CooldownElement() { }

        public void AddData(DateTime current, DateTime overTime, Action onOver, Action onStep, string id)
        {
            CurrectTime = current;
            OverTime = overTime;
            _onOver = onOver;
            _onStep = onStep;
            Identificator = id;
        }

        public void OverCooldownAction()
        {
            if (_onOver != null)
            {
                _onOver();
            }
        }

        public void StepCooldownAction()
        {
            if (_onStep != null)
            {
                _onStep();
            }
        }
    }

    /// <summary>
    /// A bird's training of one stat: <see cref="ticks"/> is the server time (ticks) the training ends,
    /// <see cref="addingOwnedScorePoints"/> the units bought. The client runs it on the CooldownManager;
    /// when it ends the bird's stat goes up.
    /// </summary>
    public class SkillUpdatingData
    {
        // FC to finish a training at once: one per started FC_MINUTES of the time left.
        public const int FC_MINUTES = 5;

        public Enumerators.BirdType birdType;
        public Enumerators.StatType statType;
        public long ticks;
        public int addingOwnedScorePoints;
        public bool isTrainingInProgress;

        private CooldownElement _cooldownElement;

        public SkillUpdatingData() { }

        public SkillUpdatingData(Enumerators.BirdType birdType, Enumerators.StatType statType)
        {
            this.birdType = birdType;
            this.statType = statType;
        }

        public DateTime trainingFinshDate
        {
            get { return new DateTime(Math.Max(0, Math.Min(ticks, DateTime.MaxValue.Ticks))); }
        }

        public string CooldownId
        {
            get { return birdType + "Training" + statType; }
        }

        /// <summary>
        /// Starts (or, with isReload, resumes after loading) a training that lasts trainingTime and adds
        /// points units to the stat when it ends.
        /// </summary>
        public void StartTraining(TimeSpan trainingTime, int points, bool isReload)
        {
            if (!isReload)
            {
                ticks = (MM_Client.TimerManager.ServerTime + trainingTime).Ticks;
                addingOwnedScorePoints = points;
                isTrainingInProgress = true;

                List<StatsBirdData> stats = new List<StatsBirdData>();
                stats.Add(new StatsBirdData(GetStatType(StartTypes), new long[] { ticks, points }));
                MM_Client.PlayerManager.ChangeBirdData(birdType, stats);
            }

            if (_cooldownElement == null)
            {
                _cooldownElement = new CooldownElement();
            }
            _cooldownElement.AddData(MM_Client.TimerManager.ServerTime, trainingFinshDate, FinishTraining, null, CooldownId);
            MM_Client.CooldownManager.AddCooldownElement(_cooldownElement);
        }

        /// <summary>True while a training runs and its end is still ahead.</summary>
        public bool CheckActivity()
        {
            return isTrainingInProgress && GetTimeLeft() > TimeSpan.Zero;
        }

        public TimeSpan GetTimeLeft()
        {
            if (!isTrainingInProgress)
            {
                return TimeSpan.Zero;
            }
            TimeSpan left = trainingFinshDate - MM_Client.TimerManager.ServerTime;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        /// <summary>FC to finish the running training now.</summary>
        public int GetFcForTrain()
        {
            if (!isTrainingInProgress)
            {
                return 0;
            }
            return Math.Max(1, (int)Math.Ceiling(GetTimeLeft().TotalMinutes / FC_MINUTES));
        }

        /// <summary>The time left as "1d 2h 3m 4s" (null when no training runs).</summary>
        public string GetTrainingTime()
        {
            if (!isTrainingInProgress)
            {
                return null;
            }
            TimeSpan t = GetTimeLeft();
            string days = t.Days == 0 ? string.Empty : t.Days + "d ";
            string hours = t.Hours == 0 ? string.Empty : t.Hours + "h ";
            string minutes = t.Minutes == 0 ? string.Empty : t.Minutes + "m ";
            return days + hours + minutes + t.Seconds + "s";
        }

        /// <summary>Ends the running training now (paid with FC by the caller).</summary>
        public void SpeedUpTraining()
        {
            if (!isTrainingInProgress)
            {
                return;
            }
            ticks = MM_Client.TimerManager.ServerTime.Ticks;
            FinishTraining();
        }

        /// <summary>Drops the countdown of a training before it is started again (after loading or a time change).</summary>
        public void ReinitReserv()
        {
            if (_cooldownElement != null && MM_Client.CooldownManager.CheckCooldownElementId(_cooldownElement.Identificator))
            {
                MM_Client.CooldownManager.RemoveCooldownElement(_cooldownElement);
            }
            _cooldownElement = new CooldownElement();
        }

        private void FinishTraining()
        {
            if (!isTrainingInProgress)
            {
                return;
            }

            int points = addingOwnedScorePoints;

            if (_cooldownElement != null && MM_Client.CooldownManager.CheckCooldownElementId(_cooldownElement.Identificator))
            {
                MM_Client.CooldownManager.RemoveCooldownElement(_cooldownElement);
            }

            isTrainingInProgress = false;
            addingOwnedScorePoints = 0;

            List<StatsBirdData> stats = new List<StatsBirdData>();
            stats.Add(new StatsBirdData(GetStatType(FinishTypes), 0L));
            MM_Client.PlayerManager.ChangeBirdData(birdType, stats);

            Bird bird = FindBird();
            if (bird != null && points > 0)
            {
                bird.UpdateSkill(points, statType);
            }
        }

        private Bird FindBird()
        {
            List<Bird> birds = MM_Client.PlayerManager.GetPlayerData.playerBirds;
            Bird byType = null;
            for (int i = 0; i < birds.Count; i++)
            {
                if (birds[i].GetUpdatingDataBySkillType(statType) == this)
                {
                    return birds[i];
                }
                if (byType == null && birds[i].birdType == birdType)
                {
                    byType = birds[i];
                }
            }
            return byType;
        }

        static readonly Enumerators.DataSyncBirdStatType[] StartTypes =
        {
            Enumerators.DataSyncBirdStatType.START_TRAINING_SPEED,
            Enumerators.DataSyncBirdStatType.START_TRAINING_POWER,
            Enumerators.DataSyncBirdStatType.START_TRAINING_ENDURANCE,
            Enumerators.DataSyncBirdStatType.START_TRAINING_ACCURACY
        };

        static readonly Enumerators.DataSyncBirdStatType[] FinishTypes =
        {
            Enumerators.DataSyncBirdStatType.FINISH_TRAINING_SPEED,
            Enumerators.DataSyncBirdStatType.FINISH_TRAINING_POWER,
            Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ENDURANCE,
            Enumerators.DataSyncBirdStatType.FINISH_TRAINING_ACCURACY
        };

        // Indexed by StatType (SPEED, POWER, ENDURANCE, ACCURACY).
        private Enumerators.DataSyncBirdStatType GetStatType(Enumerators.DataSyncBirdStatType[] types)
        {
            return types[(int)statType];
        }
    }

    /// <summary>
    /// A bird's power (energy) refill: one unit a minute from <see cref="startTrainingTime"/>.
    /// The client shows the countdown through the CooldownManager under the id "&lt;birdType&gt;Refill".
    /// </summary>
    public class PowerControllerNew
    {
        public Enumerators.BirdType birdType;
        public DateTime startTrainingTime;
        public DateTime finishRefillTime;
        public bool isRefillInProgress;

        private CooldownElement _cooldownElement;

        public PowerControllerNew() { }

        public PowerControllerNew(Enumerators.BirdType birdType)
        {
            this.birdType = birdType;
        }

        public string CooldownId
        {
            get { return birdType + "Refill"; }
        }

        public void StartRefilPower(DateTime start, DateTime end)
        {
            startTrainingTime = start;
            finishRefillTime = end;
            isRefillInProgress = end > start;

            CooldownElement element = GetCooldownElement();
            element.AddData(MM_Client.TimerManager.ServerTime, end, OnRefillOver, null, CooldownId);
            if (isRefillInProgress)
            {
                MM_Client.CooldownManager.AddCooldownElement(element);
            }
        }

        /// <summary>The refill countdown (never null: RemoveCooldownElement reads its id).</summary>
        public CooldownElement GetCooldownElement()
        {
            if (_cooldownElement == null)
            {
                _cooldownElement = new CooldownElement();
                _cooldownElement.AddData(startTrainingTime, finishRefillTime, OnRefillOver, null, CooldownId);
            }
            return _cooldownElement;
        }

        private void OnRefillOver()
        {
            isRefillInProgress = false;
        }
    }
}
