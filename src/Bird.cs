/*
 * Models one fighting bird on the client: its identity, colours, combat stats, training progress,
 * win/loss record, fight program and a power pool that refills over time. Constructors build a
 * bird from a stat array or by copying another bird, and each gives the bird its own four per-stat
 * training trackers and a power controller. Stat changes from training, level-ups and battles
 * update the local fields first and then send StatsBirdData entries through
 * MM_Client.PlayerManager.ChangeBirdData. Power refill is measured in whole minutes of server time
 * from powerControllerNew.startTrainingTime, and pointOverTime is recomputed whenever that
 * reference point moves. A preview mode loops the moves of a fight program on the current bird
 * model's Animator, driven by its move-finished event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CockFighter.Client;

namespace CockFighter
{
    public class Bird
    {

        public string birdName;
        public string ownerName;
        public string skinName;

        public int maxHealth;
        public int currentHealth;
        public int birdLevel;
        public int kos;
        public int streak;

        /// <summary>
        /// Training progress per stat on a 0 to 10 scale; SkillValueModificator maps it to the stat
        /// value, and 10 in all four counts as ready to upgrade.
        /// </summary>
        public int speedProgress;
        public int powerProgress;
        public int endurProgress;
        public int accuracyProgress;

        public int overallRating;

        /// <summary>
        /// Current stat values; power also sets maxHealth, and the sum of all four is
        /// overallRating.
        /// </summary>
        public int speed;
        public int power;
        /// <summary>
        /// Power left to spend, refilled at one point per minute up to power; level-ups and power
        /// training only raise it when it was already full.
        /// </summary>
        public int currentPower;
        public int endur;
        public int accuracy;

        public int headTarget;
        public int bodyTarget;

        /// <summary>
        /// Target values for the next level, kept one birdTrainStep above the level's base value
        /// and raised by one step on each LevelUp.
        /// </summary>
        public int speedToTrain;
        public int powerToTrain;
        public int endurToTrain;
        public int accuracyToTrain;

        public int win;
        public int lose;
        public int draw;

        public Enumerators.BirdType birdType;
        public Color32 mainColor;
        public Color32 secondaryColor;

        public SkillUpdatingData skillUpdatingSpeed;
        public SkillUpdatingData skillUpdatingPower;
        public SkillUpdatingData skillUpdatingEndur;
        public SkillUpdatingData skillUpdatingAccuracy;

        public FightProgramm program;

        public List<Sponsor> sponosrs;
        /// <summary>
        /// Taken as the same array reference from the constructor argument or the copied bird, not
        /// copied element by element.
        /// </summary>
        public int[] sponsoresSteps;

        public int skinType = 3;

        private Animator _animator;

        private int _numMove;

        private FightProgramm _progSeqence;

        public Enumerators.Reserved isReserved;

        /// <summary>
        /// Tick count of the moment the current refill started; 0 means no refill has been stamped
        /// yet, and StartRefillPower fills it in.
        /// </summary>
        public long startPowerTicking;

        public PowerControllerNew powerControllerNew;

        /// <summary>
        /// Time of the next single power point, always one minute after the start passed to
        /// PointOverTimeCount.
        /// </summary>
        public DateTime pointOverTime;

        /// <summary>
        /// Six colours indexed by GetColor from the highest health fraction (index 0) to the lowest
        /// (index 5).
        /// </summary>
        public static Color[] colors = new Color[]{
                                new Color(0.1f, 0.9f, 0.9f), new Color(0.6f, 0.9f, 0.9f),
                                new Color(0.9f, 0.9f, 0.6f),new Color(0.9f, 0.9f, 0.1f),
                                new Color(0.9f, 0.6f, 0.05f),new Color(0.9f, 0.05f, 0.05f)};

        #region DATA LOADERS
        /// <summary>
        /// birdType still holds the enum's default value here, so the default colours, trackers and
        /// power controller are all built for that type.
        /// </summary>
        public Bird()
        {

            SetDefaultColor(this);
            sponosrs = new List<Sponsor>();

            skillUpdatingSpeed = new SkillUpdatingData(birdType, Enumerators.StatType.SPEED);
            skillUpdatingPower = new SkillUpdatingData(birdType, Enumerators.StatType.POWER);
            skillUpdatingEndur = new SkillUpdatingData(birdType, Enumerators.StatType.ENDURANCE);
            skillUpdatingAccuracy = new SkillUpdatingData(birdType, Enumerators.StatType.ACCURACY);
            powerControllerNew = new PowerControllerNew(birdType);
        }

        /// <summary>
        /// Copies stats, record and training targets from another bird, but derives the name from
        /// the type and sets maxHealth and currentHealth from power, so the copy always starts at
        /// full health and full power. The sponsor list is shared with the source bird unless it is
        /// null, in which case a fresh empty list is made.
        /// </summary>
        public Bird(Bird bird)
        {
            birdType = bird.birdType;
            SetDefaultColor(this);
            accuracy = bird.accuracy;
            birdLevel = bird.birdLevel;
            birdName = GetNameByType(bird.birdType);
            endur = bird.endur;
            mainColor = bird.mainColor;
            maxHealth = bird.maxHealth;
            power = bird.power;
            currentPower = power;
            // The program is passed to the FightProgramm copy constructor rather than shared, so
            // later program win and loss counts do not touch the source bird.
            program = new FightProgramm(bird.program);
            secondaryColor = bird.secondaryColor;
            skinName = bird.skinName;
            speed = bird.speed;
            if (bird.sponosrs != null)
            {
                sponosrs = bird.sponosrs;
            }
            else
            {
                sponosrs = new List<Sponsor>();
            }
            sponsoresSteps = bird.sponsoresSteps;
            win = bird.win;
            lose = bird.lose;
            draw = bird.draw;
            ownerName = bird.ownerName;
            maxHealth = power;
            currentHealth = maxHealth;
            speedToTrain = bird.speedToTrain;
            powerToTrain = bird.powerToTrain;
            endurToTrain = bird.endurToTrain;
            accuracyToTrain = bird.accuracyToTrain;
            // RoundToInt of an int sum returns the sum unchanged, e.g. 10 + 12 + 8 + 9 gives 39.
            overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);

            skillUpdatingSpeed = new SkillUpdatingData(birdType, Enumerators.StatType.SPEED);
            skillUpdatingPower = new SkillUpdatingData(birdType, Enumerators.StatType.POWER);
            skillUpdatingEndur = new SkillUpdatingData(birdType, Enumerators.StatType.ENDURANCE);
            skillUpdatingAccuracy = new SkillUpdatingData(birdType, Enumerators.StatType.ACCURACY);

            powerControllerNew = new PowerControllerNew(birdType);
        }

        /// <summary>
        /// Builds a fresh bird with no record and full health and power. stats must hold at least
        /// five values in the order level, speed, power, endurance, accuracy. Each training target
        /// starts one birdTrainStep above its stat, and the fight program comes from
        /// FightProgramm.GetFightProgram, with isFirst passed through to it.
        /// </summary>
        public Bird(Enumerators.BirdType type, int[] stats, int[] sponsores, string name, bool DefaultProgram = false, string ownerName = "", bool isFirst = false)
        {
            birdType = type;
            SetDefaultColor(this);
            birdName = GetNameByType(type);
            birdLevel = stats[0];
            speed = stats[1];
            power = stats[2];
            endur = stats[3];
            accuracy = stats[4];
            this.ownerName = ownerName;
            win = 0;
            lose = 0;
            draw = 0;
            maxHealth = power;
            currentHealth = maxHealth;
            speedToTrain = speed + Main.birdTrainStep;
            powerToTrain = power + Main.birdTrainStep;
            endurToTrain = endur + Main.birdTrainStep;
            accuracyToTrain = accuracy + Main.birdTrainStep;
            sponsoresSteps = sponsores;
            overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);

            sponosrs = new List<Sponsor>();

            skillUpdatingSpeed = new SkillUpdatingData(type, Enumerators.StatType.SPEED);
            skillUpdatingPower = new SkillUpdatingData(type, Enumerators.StatType.POWER);
            skillUpdatingEndur = new SkillUpdatingData(type, Enumerators.StatType.ENDURANCE);
            skillUpdatingAccuracy = new SkillUpdatingData(type, Enumerators.StatType.ACCURACY);
            currentPower = power;
            SetDefaultProgram(isFirst);
            powerControllerNew = new PowerControllerNew(birdType);
        }

        /// <summary>
        /// Relies on birdType already being set, since the program chosen depends on it.
        /// </summary>
        private void SetDefaultProgram(bool isFirst = false)
        {
            program = FightProgramm.GetFightProgram(birdType, isFirst);
        }

        #endregion

        /// <summary>
        /// Only a level-1 SmallBird is affected; it gets full progress in power, endurance and
        /// accuracy, while speed progress and all other birds are left as they are.
        /// </summary>
        public void SetValuesToMax()
        {
            if (birdType == Enumerators.BirdType.SmallBird && birdLevel == 1)
            {
                powerProgress = 10;
                endurProgress = 10;
                accuracyProgress = 10;
            }
        }

        /// <summary>
        /// Moves each stat to its training target, resets all progress to 0 and raises every target
        /// by one more step. Whether power and health were full is recorded before anything
        /// changes, so a full pool follows the new maximum while a partly spent one keeps its
        /// value. The new values are then synced as one batch marked with a level-up entry.
        /// </summary>
        public void LevelUp()
        {
            List<StatsBirdData> stats = new List<StatsBirdData>();
            bool isCurrentPowerMax = false;
            bool isCurrentHealthMax = false;
            if (currentPower == power)
            {
                isCurrentPowerMax = true;
            }

            if (currentHealth == maxHealth)
            {
                isCurrentHealthMax = true;
            }

            speedProgress = 0;
            powerProgress = 0;
            accuracyProgress = 0;
            endurProgress = 0;
            speed = speedToTrain;
            power = powerToTrain;
            if (isCurrentPowerMax)
            {
                currentPower = power;
            }
            endur = endurToTrain;
            accuracy = accuracyToTrain;

            speedToTrain += Main.birdTrainStep;
            powerToTrain += Main.birdTrainStep;
            endurToTrain += Main.birdTrainStep;
            accuracyToTrain += Main.birdTrainStep;
            maxHealth = power;
            if (isCurrentHealthMax)
            {
                currentHealth = maxHealth;
            }
            overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);

            List<int> arg = new List<int>() { endur, endurToTrain, endurProgress };
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_ENDURANCE, arg));

            arg = new List<int>() { accuracy, accuracyToTrain, accuracyProgress };
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_ACCURACY, arg));

            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_OVERALL, overallRating));

            arg = new List<int>() { power, powerToTrain, powerProgress };
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_POWER, arg));

            arg = new List<int>() { currentHealth, maxHealth };
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_FULL_VALUE_OF_HEALTH, arg));

            arg = new List<int>() { speed, speedToTrain, speedProgress };
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_SPEED, arg));

            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_LEVELUP, 1));

            // The batch is filed under the player's current bird type, taken from PlayerManager
            // rather than from this instance.
            MM_Client.PlayerManager.ChangeBirdData(MM_Client.PlayerManager.GetCurrentBird.birdType, stats);
        }

        /// <summary>
        /// Shifts all four stats by one birdTrainStep per level of difference; a lower lvl
        /// subtracts. For example, going from level 2 to 5 with a step of 3 adds 9 to each stat.
        /// The training targets, current power and health are not adjusted here.
        /// </summary>
        public void SetLevel(int lvl)
        {
            speed += Main.birdTrainStep * (lvl - birdLevel);
            power += Main.birdTrainStep * (lvl - birdLevel);
            endur += Main.birdTrainStep * (lvl - birdLevel);
            accuracy += Main.birdTrainStep * (lvl - birdLevel);
            birdLevel = lvl;
            maxHealth = power;
            overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);
        }

        #region programm
        /// <summary>
        /// Does nothing for a program with no moves. Otherwise it hooks NextSeqence to the model's
        /// move-finished event and starts at the first move, so the sequence keeps advancing by
        /// itself until StopPreviewProgram unhooks it.
        /// </summary>
        public void PreviewProgram(FightProgramm prog)
        {
            if (prog.moves.Count > 0)
            {
                _animator = MM_Client.PlayerManager.GetCurrentBirdModel().transform.GetChild(0).GetComponentInChildren<Animator>();
                _animator.GetComponent<AnimEvent>().onFinishMove += NextSeqence;
                _animator.GetComponent<ParticlesTransform>().Activ();
                _progSeqence = prog;
                _numMove = 0;
                PlaySeqence();
            }
        }

        /// <summary>
        /// Setting AttackType to -1 also makes NextSeqence ignore any finish event that still
        /// arrives, and the bird falls back to its Agressive state.
        /// </summary>
        public void StopPreviewProgram()
        {
            if (_animator != null)
            {
                _animator.GetComponent<AnimEvent>().onFinishMove -= NextSeqence;
                _animator.SetInteger("AttackType", -1);
                _animator.Play("Agressive");
                _animator.GetComponent<ParticlesTransform>().DisActivate();
            }
        }

        /// <summary>
        /// Types without a case keep whatever colours they already had.
        /// </summary>
        private void SetDefaultColor(Bird bird)
        {
            switch (bird.birdType)
            {
                case Enumerators.BirdType.SmallBird:
                    bird.mainColor = new Color32(120, 120, 120, 255);
                    bird.secondaryColor = new Color32(0, 255, 50, 255);
                    break;
                case Enumerators.BirdType.MedBird:
                    bird.mainColor = new Color32(190, 170, 150, 255);
                    bird.secondaryColor = new Color32(69, 69, 72, 255);
                    break;
                case Enumerators.BirdType.HugeBird:
                    bird.mainColor = new Color32(130, 140, 125, 255);
                    bird.secondaryColor = new Color32(50, 70, 15, 255);
                    break;
                case Enumerators.BirdType.Boss1:
                    bird.mainColor = new Color32(200, 200, 150, 255);
                    bird.secondaryColor = new Color32(57, 0, 148, 255);
                    break;
                case Enumerators.BirdType.Boss2:
                    bird.mainColor = new Color32(115, 94, 93, 255);
                    bird.secondaryColor = new Color32(15, 146, 143, 255);
                    break;
                case Enumerators.BirdType.Boss3:
                    bird.mainColor = new Color32(90, 91, 100, 255);
                    bird.secondaryColor = new Color32(20, 102, 50, 255);
                    break;
                case Enumerators.BirdType.Boss4:
                    bird.mainColor = new Color32(94, 80, 76, 255);
                    bird.secondaryColor = new Color32(130, 13, 25, 255);
                    break;
                case Enumerators.BirdType.Boss5:
                    bird.mainColor = new Color32(95, 110, 140, 255);
                    bird.secondaryColor = new Color32(9, 91, 162, 255);
                    break;
                default:
                    break;
            }
        }

        void PlaySeqence()
        {
            SetAnimation();
        }

        /// <summary>
        /// Steps to the next move and wraps to the first after the last, so a three-move program
        /// plays 0, 1, 2, 0 and so on. A finish event while AttackType is -1 means the preview was
        /// stopped and is skipped.
        /// </summary>
        void NextSeqence()
        {
            if (_animator.GetInteger("AttackType") != -1)
            {
                if (_progSeqence.moves.Count > _numMove + 1)
                {
                    _numMove++;
                }
                else
                {
                    _numMove = 0;
                }
                SetAnimation();
            }
        }

        /// <summary>
        /// Plays the current move by writing its type into AttackType. A shield move also moves the
        /// shield to the move's target and restarts the StopShield timer, so only the latest
        /// shield's timer is pending. A dodge flips Side, so consecutive dodges alternate
        /// direction.
        /// </summary>
        void SetAnimation()
        {
            _animator.SetInteger("AttackType", (int)_progSeqence.moves[_numMove].type);
            if (_progSeqence.moves[_numMove].type == Enumerators.MoveType.Shield)
            {
                _animator.SetBool("StopShield", false);
                _animator.GetComponent<ParticlesTransform>().shield.ShieldMoveTo((int)_progSeqence.moves[_numMove].targetType);
                MM_Client.TimerManager.StopTimer(StopShield);
                MM_Client.TimerManager.AddTimer(StopShield, null, 5);
            }
            if (_progSeqence.moves[_numMove].type == Enumerators.MoveType.Dodge)
            {
                _animator.SetBool("Side", !_animator.GetBool("Side"));
            }
        }

        void StopShield(object[] param)
        {
            _animator.SetBool("StopShield", true);
        }
        #endregion

        /// <summary>
        /// Returns null for any stat type outside the four trained ones.
        /// </summary>
        public SkillUpdatingData GetUpdatingDataBySkillType(Enumerators.StatType type)
        {
            switch (type)
            {
                case Enumerators.StatType.SPEED:
                    return skillUpdatingSpeed;
                case Enumerators.StatType.POWER:
                    return skillUpdatingPower;
                case Enumerators.StatType.ENDURANCE:
                    return skillUpdatingEndur;
                case Enumerators.StatType.ACCURACY:
                    return skillUpdatingAccuracy;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps a health fraction to a colour through falling thresholds: 0.9 gives colors[0], 0.75
        /// colors[1], 0.65 colors[2], 0.5 colors[3], 0.3 colors[4] and 0.1 colors[5]. The first
        /// three bounds are strict and the rest inclusive, so exactly 0.8 gives colors[1] and
        /// exactly 0.4 gives colors[3]. Any negative value falls through to colors[0].
        /// </summary>
        public static Color GetColor(float hp)
        {
            if (hp > 0.8)
            {
                return colors[0];
            }
            if (hp > 0.7)
            {
                return colors[1];
            }
            if (hp > 0.6)
            {
                return colors[2];
            }
            if (hp >= 0.4)
            {
                return colors[3];
            }
            if (hp >= 0.2)
            {
                return colors[4];
            }
            if (hp >= 0f)
            {
                return colors[5];
            }
            return colors[0];
        }

        /// <summary>
        /// Adds earned training points to one stat's progress and recomputes that stat through
        /// SkillValueModificator. It then refreshes overallRating, marks the training as finished
        /// and syncs the changed values. An unknown stat type adds nothing but still sends the
        /// overall entry and the training-finished call.
        /// </summary>
        public void UpdateSkill(int points, Enumerators.StatType statType)
        {
            List<StatsBirdData> stats = new List<StatsBirdData>();
            switch (statType)
            {
                case Enumerators.StatType.SPEED:
                    {
                        speedProgress += points;
                        SkillValueModificator(ref speed, ref speedToTrain, ref speedProgress);

                        List<int> arg = new List<int>() { speed, speedToTrain, speedProgress };
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_SPEED, arg));
                        break;
                    }

                case Enumerators.StatType.POWER:
                    {
                        // As in LevelUp, full power and full health are noted before power changes
                        // so that only full pools follow the new value.
                        bool isCurrentPowerMax = false;
                        bool isCurrentHealthMax = false;
                        if (currentPower == power)
                        {
                            isCurrentPowerMax = true;
                        }

                        if (currentHealth == maxHealth)
                        {
                            isCurrentHealthMax = true;
                        }
                        powerProgress += points;
                        SkillValueModificator(ref power, ref powerToTrain, ref powerProgress);
                        if (isCurrentPowerMax)
                        {
                            currentPower = power;
                        }
                        maxHealth = power;
                        if (isCurrentHealthMax)
                        {
                            currentHealth = maxHealth;
                        }

                        List<int> arg = new List<int>() { power, powerToTrain, powerProgress };
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_POWER, arg));

                        arg = new List<int>() { currentHealth, maxHealth };
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_FULL_VALUE_OF_HEALTH, arg));
                        break;
                    }

                case Enumerators.StatType.ENDURANCE:
                    {
                        endurProgress += points;
                        SkillValueModificator(ref endur, ref endurToTrain, ref endurProgress);

                        List<int> arg = new List<int>() { endur, endurToTrain, endurProgress };
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_ENDURANCE, arg));
                        break;
                    }

                case Enumerators.StatType.ACCURACY:
                    {
                        accuracyProgress += points;
                        SkillValueModificator(ref accuracy, ref accuracyToTrain, ref accuracyProgress);

                        List<int> arg = new List<int>() { accuracy, accuracyToTrain, accuracyProgress };
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.UP_STAT_ACCURACY, arg));
                        break;
                    }

                default:
                    break;
            }
            overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);

            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_OVERALL, overallRating));

            MM_Client.PlayerManager.TrainingFinished(birdType);
            MM_Client.PlayerManager.ChangeBirdData(birdType, stats);
        }

        /// <summary>
        /// Maps progress to a value between the level's base (target minus one step) and the
        /// target: below 3 gives the base, 3 to 5 gives base + 1, 6 to 9 gives base + 2, and 10 or
        /// more gives the target. For example, with a step of 3 and a target of 23, progress 4
        /// gives 21 and progress 10 gives 23. Negative progress falls in the first band.
        /// </summary>
        private void SkillValueModificator(ref int skill, ref int skillToTrain, ref int skillProgress)
        {
            if (skillProgress < 3)
            {
                skill = skillToTrain - Main.birdTrainStep;
            }
            else if (skillProgress >= 3 && skillProgress < 6)
            {
                skill = skillToTrain - Main.birdTrainStep + 1;
            }
            else if (skillProgress >= 6 && skillProgress < 10)
            {
                skill = skillToTrain - Main.birdTrainStep + 2;
            }
            else if (skillProgress >= 10)
            {
                skill = skillToTrain;
            }
        }

        /// <summary>
        /// Run on loaded data. It catches up power refill if the pool is not full, then restarts
        /// each stat training that was saved as in progress, passing the time left until its finish
        /// date on the server clock.
        /// </summary>
        public void CheckLoadedDataOfTraining()
        {
            if (currentPower != power)
            {
                GetBirdsTimeRefillOnStart();
            }

            if (skillUpdatingSpeed.isTrainingInProgress)
            {
                skillUpdatingSpeed.ReinitReserv();
                skillUpdatingSpeed.StartTraining(skillUpdatingSpeed.trainingFinshDate - MM_Client.TimerManager.ServerTime, skillUpdatingSpeed.addingOwnedScorePoints, true);
            }

            if (skillUpdatingPower.isTrainingInProgress)
            {
                skillUpdatingPower.ReinitReserv();
                skillUpdatingPower.StartTraining(skillUpdatingPower.trainingFinshDate - MM_Client.TimerManager.ServerTime, skillUpdatingPower.addingOwnedScorePoints, true);
            }

            if (skillUpdatingEndur.isTrainingInProgress)
            {
                skillUpdatingEndur.ReinitReserv();
                skillUpdatingEndur.StartTraining(skillUpdatingEndur.trainingFinshDate - MM_Client.TimerManager.ServerTime, skillUpdatingEndur.addingOwnedScorePoints, true);
            }

            if (skillUpdatingAccuracy.isTrainingInProgress)
            {
                skillUpdatingAccuracy.ReinitReserv();
                skillUpdatingAccuracy.StartTraining(skillUpdatingAccuracy.trainingFinshDate - MM_Client.TimerManager.ServerTime, skillUpdatingAccuracy.addingOwnedScorePoints, true);
            }
        }

        /// <summary>
        /// Only the speed tracker is checked for null; the other three are read directly.
        /// </summary>
        public bool IsTrainingInProgress()
        {
            if (skillUpdatingSpeed == null)
            {
                return false;
            }
            if (skillUpdatingSpeed.isTrainingInProgress || skillUpdatingPower.isTrainingInProgress || skillUpdatingEndur.isTrainingInProgress || skillUpdatingAccuracy.isTrainingInProgress)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for types without a case, which the copy and stat constructors
        /// then use as birdName.
        /// </summary>
        public static string GetNameByType(Enumerators.BirdType type)
        {
            switch (type)
            {
                case Enumerators.BirdType.SmallBird:
                    return "AV-15";
                case Enumerators.BirdType.MedBird:
                    return "Zephyr";
                case Enumerators.BirdType.HugeBird:
                    return "Hyperion";
                case Enumerators.BirdType.Boss1:
                    return "Medusa";
                case Enumerators.BirdType.Boss2:
                    return "Anzu";
                case Enumerators.BirdType.Boss3:
                    return "Strix";
                case Enumerators.BirdType.Boss4:
                    return "Hurricane";
                case Enumerators.BirdType.Boss5:
                    return "Garuda";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Records one battle result on this bird and its program, and appends matching sync
        /// entries when a stats list is given; with a null list only the local fields change. A
        /// draw is checked before the winner name, so a draw never counts as a win. The previous
        /// streak is read from changedBird, but the new value is written to this bird.
        /// </summary>
        public void UpdateStats(Bird changedBird, BattleProgram battleProg, List<StatsBirdData> stats = null)
        {
            if (battleProg.draw)
            {
                if (stats != null)
                {
                    stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_DRAW, 1));
                }
                draw++;
                if (changedBird.streak < 0)
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, -1));
                    }
                    streak = -1;
                }
                else
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, -1));
                    }
                    streak--;
                }
            }
            else if (String.Equals(battleProg.winer, changedBird.ownerName))
            {
                if (stats != null)
                {
                    stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_WIN, 1));
                }
                if (stats != null)
                {
                    stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_WIN, 1));
                }
                program.win++;
                win++;
                if (battleProg.ko)
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_KOS, 1));
                    }
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_KOS, 1));
                    }
                    kos++;
                    program.kos++;
                }
                // A win extends a zero or positive streak by one and restarts a negative one at 1,
                // e.g. -3 becomes 1 and 2 becomes 3.
                if (changedBird.streak >= 0)
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, 1));
                    }
                    streak++;
                }
                else
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, 1));
                    }
                    streak = 1;
                }
            }
            else
            {
                if (stats != null)
                {
                    stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_LOSE, 1));
                }
                if (stats != null)
                {
                    stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_PROGRAMSTAT_LOSE, 1));
                }
                lose++;
                program.lose++;
                // A loss turns a positive streak into -1 and extends a zero or negative one
                // downward, e.g. 4 becomes -1 and -2 becomes -3.
                if (changedBird.streak > 0)
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, -1));
                    }
                    streak = -1;
                }
                else
                {
                    if (stats != null)
                    {
                        stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.CHANGE_BIRDSTAT_STREAK, -1));
                    }
                    streak--;
                }
            }

            // Takes the sponsor list reference from changedBird, so both birds share the same list
            // afterwards.
            sponosrs = changedBird.sponosrs;
        }

        #region Time War!
        /// <summary>
        /// Fills the pool and clears the refill stamp, so the next StartRefillPower begins a new
        /// window from the current server time.
        /// </summary>
        public void FullPower()
        {
            currentPower = power;
            powerControllerNew.isRefillInProgress = false;
            startPowerTicking = 0;
        }

        /// <summary>
        /// Catches up refill after loading, counting whole minutes on the server clock since the
        /// controller's start time. Zero minutes does nothing. A negative count, such as a start
        /// time ahead of the server clock, only recomputes pointOverTime from the saved stamp. A
        /// positive count is passed to PlayerManager.IncreaseEnergy, and the start time and stamp
        /// then move to now so the same minutes are not counted twice.
        /// </summary>
        public void GetBirdsTimeRefillOnStart()
        {
            int min = (int)(MM_Client.TimerManager.ServerTime - powerControllerNew.startTrainingTime).TotalMinutes;
            if (min != 0)
            {
                if (min < 0)
                {
                    int energyMissed = power - currentPower;
                    DateTime start = new DateTime(startPowerTicking);
                    DateTime end = start + TimeSpan.FromMinutes(energyMissed);
                    if (powerControllerNew == null)
                    {
                        powerControllerNew = new PowerControllerNew(birdType);
                    }
                    PointOverTimeCount(start);
                    return;
                }
                if (currentPower < 0)
                {
                    currentPower = 0;
                }
                // After this call the pool may meet or pass power; it is then capped and the
                // refill cooldown removed.
                MM_Client.PlayerManager.IncreaseEnergy(min, birdType);
                if (currentPower >= power)
                {
                    powerControllerNew.isRefillInProgress = false;
                    MM_Client.CooldownManager.RemoveCooldownElement(powerControllerNew.GetCooldownElement());
                    currentPower = power;
                }
                powerControllerNew.startTrainingTime = MM_Client.TimerManager.ServerTime;
                startPowerTicking = MM_Client.TimerManager.ServerTime.Ticks;
                PointOverTimeCount(MM_Client.TimerManager.ServerTime);
            }
        }

        /// <summary>
        /// Per-check form of the refill catch-up that also syncs the refill state after each
        /// change. Unset times (MinValue or year 1 on either clock) skip the check entirely. A full
        /// pool only stops the refill and moves the start time to now, so time spent full is never
        /// counted later.
        /// </summary>
        public void CheckBirdsPower()
        {
            if (powerControllerNew.startTrainingTime == DateTime.MinValue)
            {
                return;
            }
            if (MM_Client.TimerManager.ServerTime.Year == 1)
            {
                return;
            }
            if (powerControllerNew.startTrainingTime.Year == 1)
            {
                return;
            }
            if (power == currentPower)
            {
                powerControllerNew.isRefillInProgress = false;
                MM_Client.CooldownManager.RemoveCooldownElement(powerControllerNew.GetCooldownElement());
                powerControllerNew.startTrainingTime = MM_Client.TimerManager.ServerTime;
                return;
            }
            int min = (int)(MM_Client.TimerManager.ServerTime - powerControllerNew.startTrainingTime).TotalMinutes;
            if (min != 0)
            {
                if (min < 0)
                {
                    int energyMissed = power - currentPower;
                    DateTime start = new DateTime(startPowerTicking);
                    DateTime end = start + TimeSpan.FromMinutes(energyMissed);
                    if (powerControllerNew == null)
                    {
                        powerControllerNew = new PowerControllerNew(birdType);
                    }
                    PointOverTimeCount(start);
                    SendStartRefillPowerData();
                    return;
                }
                if (currentPower < 0)
                {
                    currentPower = 0;
                }
                MM_Client.PlayerManager.IncreaseEnergy(min, birdType);
                if (currentPower >= power)
                {
                    powerControllerNew.isRefillInProgress = false;
                    MM_Client.CooldownManager.RemoveCooldownElement(powerControllerNew.GetCooldownElement());
                    currentPower = power;
                }
                powerControllerNew.startTrainingTime = MM_Client.TimerManager.ServerTime;
                startPowerTicking = MM_Client.TimerManager.ServerTime.Ticks;
                PointOverTimeCount(MM_Client.TimerManager.ServerTime);
                SendStartRefillPowerData();
            }
        }

        /// <summary>
        /// Starts or continues a refill window lasting one minute per missing point from the first
        /// stamp, e.g. power 20 with 14 left gives a six-minute window. A stamp that is already set
        /// is kept, so repeated calls extend nothing and only send the window again. A full pool
        /// stops the refill instead.
        /// </summary>
        public void StartRefillPower()
        {
            if (currentPower == power)
            {
                powerControllerNew.isRefillInProgress = false;
                MM_Client.CooldownManager.RemoveCooldownElement(powerControllerNew.GetCooldownElement());
                FullPower();
                return;
            }
            if (startPowerTicking == 0)
            {
                startPowerTicking = MM_Client.TimerManager.ServerTime.Ticks;
            }
            int energyMissed = power - currentPower;
            DateTime start = new DateTime(startPowerTicking);
            DateTime end = start + TimeSpan.FromMinutes(energyMissed);
            if (powerControllerNew == null)
            {
                powerControllerNew = new PowerControllerNew(birdType);
            }
            PointOverTimeCount(start);
            powerControllerNew.StartRefilPower(start, end);
            SendStartRefillPowerData();
        }

        /// <summary>
        /// Also stores the result in overallRating, so calling it refreshes that field.
        /// </summary>
        public int GetBirdOverallRate()
        {
            return overallRating = Mathf.RoundToInt(speed + power + endur + accuracy);
        }

        /// <summary>
        /// Any change to power restarts the refill bookkeeping through StartRefillPower.
        /// </summary>
        public void BirdsPowerValueChanged()
        {
            StartRefillPower();
        }

        /// <summary>
        /// Sets the next point time to one minute after start, whatever the number of missing
        /// points.
        /// </summary>
        public void PointOverTimeCount(DateTime start)
        {
            int energyMissed = power - currentPower;
            TimeSpan fullTime = start + TimeSpan.FromMinutes(energyMissed) - start;
            TimeSpan oneMinute = new TimeSpan();
            if (energyMissed != 0)
            {
                oneMinute = new TimeSpan(fullTime.Ticks / energyMissed);
            }
            else
            {
                oneMinute = new TimeSpan(0);
            }
            pointOverTime = start + TimeSpan.FromMinutes(1);
        }

        #endregion

        #region TRAINING

        /// <summary>
        /// level is 1-based, so level 1 reads index 0; level must be at least 1 and no larger than
        /// the table.
        /// </summary>
        public int GetCurrentCost(int level)
        {
            return Main.birdsTrainingCost[level - 1];
        }

        public TimeSpan GetCurrentTrainingTime(int level)
        {
            return Main.birdsTrainingTime[level - 1];
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the bird is ready either when all four stats
        /// already equal their targets or when all four progress values are exactly 10.
        /// </summary>
        public bool IsBirdReadyToUpgrade()
        {
            if (speed == speedToTrain &&
                power == powerToTrain &&
                endur == endurToTrain &&
                accuracy == accuracyToTrain ||
                (speedProgress == 10 && powerProgress == 10 && endurProgress == 10 && accuracyProgress == 10))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends the whole power controller as a single START_REFILL_POWER entry filed under this
        /// bird's type.
        /// </summary>
        private void SendStartRefillPowerData()
        {
            List<StatsBirdData> stats = new List<StatsBirdData>();
            stats.Add(new StatsBirdData(Enumerators.DataSyncBirdStatType.START_REFILL_POWER, powerControllerNew));
            MM_Client.PlayerManager.ChangeBirdData(birdType, stats);
        }

        private void SendFinishRefillPowerData()
        {
        }
        #endregion
    }
}
