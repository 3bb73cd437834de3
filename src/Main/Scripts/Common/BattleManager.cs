/*
 * Simulates a whole fight between two birds in advance from their serialized data. Each bird's
 * move program becomes a timeline of Operations with pre-rolled Hits. The two timelines are then
 * replayed in activation order, so shields, dodges, KO and stun can rewrite hits and shift the
 * defending side's later timings. The constructor runs the steps in a fixed order: parse, charge
 * program energy, refill health, rebuild moves, build and resolve operations, merge them into the
 * public operations list, then compute stats. Endurance turns endurance into KO and stun
 * thresholds. BattleReward holds the rewards set later through SetRewardData.
 */
using System;
using System.Collections.Generic;

namespace CockFighter
{
    public class BattleProgram
    {
        public Bird birdPlayer;
        public Bird birdOpponent;
        public string winer;
        public bool draw;
        public bool ko;
        public float battleTime = 0;
        public int colonyId = 0;
        public bool noDraw = false;
        public BattleReward battleReward;
        public BattleStats battleStats;
        /// <summary>
        /// The final timeline: both birds' resolved operations merged by timeActivate through
        /// SortOpperations.
        /// </summary>
        public List<Operation> operations;

        /// <summary>
        /// One unseeded Random per battle drives miss rolls, aims and KO rolls.
        /// </summary>
        private System.Random _random = new System.Random();

        /// <summary>
        /// Per-bird timelines. In Damage the attacker's list is passed as active and the defender's
        /// as getDamage, and both are changed in place.
        /// </summary>
        private List<Operation> operationsOpponent;
        private List<Operation> operationsPlayer;


        public BattleProgram()
        {

        }
        public BattleProgram(string birdPlayerS, string birdOpponentS, int colonyId = 0, bool noDraw = false)
        {
            this.noDraw = noDraw;
            this.birdPlayer = Parser.DeParse<Bird>(birdPlayerS);
            this.birdOpponent = Parser.DeParse<Bird>(birdOpponentS);
            // Program energy cost is charged once, at construction. Current health starts at max
            // whatever value was parsed.
            this.birdPlayer.currentPower -= birdPlayer.program.totalEnergyCost;
            this.birdOpponent.currentPower -= birdOpponent.program.totalEnergyCost;
            this.birdPlayer.currentHealth = birdPlayer.maxHealth;
            this.birdOpponent.currentHealth = birdOpponent.maxHealth;
            this.colonyId = colonyId;
            this.battleReward = new BattleReward();
            this.battleStats = new BattleStats();
            this.operations = new List<Operation>();
            this.operationsPlayer = new List<Operation>();
            this.operationsOpponent = new List<Operation>();
            
            // Moves must be rebuilt before operations are built, because SetOpperation reads
            // duration, energy cost, hit count, damage and timing from these move objects.
            SetMove(birdPlayer);
            SetMove(birdOpponent);
            GetOpperations();
            // SortOpperations reads the times after GetOpperations has shifted them for stuns and
            // broken shields, so this order must stay.
            this.operations = SortOpperations();
            battleStats.CalculateStats(this);
        }

        private void SetMove(Bird bird)
        {
            for (int i = 0; i < bird.program.moves.Count; i++)
            {
                // Each stored move is replaced by the instance Move.GetMoveType returns for its
                // type name and the bird's type. Only targetType is carried over from the parsed
                // move.
                Move mv = Move.GetMoveType(bird.program.moves[i].type.ToString(), bird.birdType);
                mv.targetType = bird.program.moves[i].targetType;
                bird.program.moves[i] = mv;
            }
        }

        public void SetRewardData(int dollors = 0, int FCDollors = 0, int energy = 0, Sponsor sponsor = null, int colId = 1, int tId = -1, Enumerators.BattleType battleType = Enumerators.BattleType.NONE)
        {
            this.battleReward.dollars = dollors;
            this.battleReward.FCDollars = FCDollors;
            this.battleReward.energy = energy;
            this.battleReward.sponsor = sponsor;
            // Here colId defaults to 1 and tId to -1, while a fresh ColonyTitle holds -1 for both.
            this.battleReward.colonyTitle.SetColonyTitleData(colId, tId);
            this.battleReward.battleType = battleType;
        }

        public int GetEnergyReward()
        {
            int win = 0;
            win = this.battleStats.winerEnergyPrize;
            return win;
        }

        private void GetOpperations()
        {
            // The player's timeline always comes from its program. The opponent's comes from its
            // own program on the server or after the tutorial, and otherwise from the scripted
            // tutorial attack.
            SetOpperation(ref operationsPlayer, birdPlayer, birdPlayer.ownerName);

            if (Main.IsServer)
            {
                SetOpperation(ref operationsOpponent, birdOpponent, birdOpponent.ownerName);
            }
            else
            {
                if (CockFighter.Client.MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    SetOpperation(ref operationsOpponent, birdOpponent, birdOpponent.ownerName);
                }
                else
                {
                    SetTutorialOpperations(birdOpponent);
                }
            }

            // Running health of each side, starting at max. Damage lowers it, and a KO sets the
            // defender's to 0.
            int fullPlayerHealth = this.birdPlayer.maxHealth;
            int fullOpponentnHealth = this.birdOpponent.maxHealth;
            int pTimer = 0;
            int pTimerOp = 0;
            int totalLength = operationsPlayer.Count + operationsOpponent.Count;
            // A merge-like replay: each step takes whichever side's next operation activates first
            // (ties go to the opponent) and resolves it against the other side. Times are read
            // fresh on each step, because resolving one side can move the other side's later
            // operations.
            for (int i = 0; i < totalLength; i++)
            {
                float damageTimer = 0;
                // Once the player's list is used up, the remaining opponent operations are
                // resolved in turn, and the reverse below.
                if (operationsPlayer.Count <= pTimer)
                {
                    Damage(ref damageTimer, ref fullPlayerHealth, birdOpponent.birdType, birdPlayer, pTimerOp, ref operationsOpponent, ref operationsPlayer);
                    pTimerOp += 1;

                    continue;
                }

                if (operationsOpponent.Count <= pTimerOp)
                {
                    Damage(ref damageTimer, ref fullOpponentnHealth, birdPlayer.birdType, birdOpponent, pTimer, ref operationsPlayer, ref operationsOpponent);
                    pTimer += 1;

                    continue;
                }

                if (operationsPlayer[pTimer].timeActivate < operationsOpponent[pTimerOp].timeActivate)
                {
                    Damage(ref damageTimer, ref fullOpponentnHealth, birdPlayer.birdType, birdOpponent, pTimer, ref operationsPlayer, ref operationsOpponent);
                    pTimer += 1;
                }
                else
                {
                    Damage(ref damageTimer, ref fullPlayerHealth, birdOpponent.birdType, birdPlayer, pTimerOp, ref operationsOpponent, ref operationsPlayer);
                    pTimerOp += 1;
                }
            }
        }

        private void SetTutorialOpperations(Bird b)
        {
            // The tutorial opponent always uses a MedBird MachineGun move, whatever its own
            // program is.
            Move m = Move.GetMoveType(CockFighter.Enumerators.MoveType.MachineGun.ToString(), Enumerators.BirdType.MedBird);
            Hit h = new Hit();
            h.damage = m.DamagePerHit;
            h.side = true;
            h.miss = true;
            h.aim = _random.Next(0, 4);

            Hit h2 = new Hit();
            h2.damage = m.DamagePerHit;
            h2.side = true;
            h2.miss = false;
            h2.aim = _random.Next(0, 4);

            // Hits 0 to 19 all refer to the single missing Hit h, and the rest refer to h2, which
            // lands. Because these are shared references, a flag set on one slot shows on every
            // slot sharing it. If HitCount is 20 or less, every hit misses.
            Hit[] hitsArray = new Hit[m.HitCount];
            for (int i = 0; i < hitsArray.Length; i++)
            {
                if (i < 20) hitsArray[i] = h;
                else hitsArray[i] = h2;
            }

            // One operation: energy time 0, activation at 5, hit timing 0.1 and waitHit 1.
            this.operationsOpponent.Add(new Operation(0, 5, m.DurationMove, b.ownerName, m.type, Enumerators.TargetType.BODY, hitsArray, 0.1f, 1));
        }

        /// <summary>
        /// Resolves attacker operation active[n] against the defender. Shield and dodge rewrite
        /// hits first, then a KO roll runs, otherwise a stun check, and finally landed damage is
        /// subtracted from hp. A Shield operation deals nothing and returns at once.
        /// </summary>
        private void Damage(ref float damageTimer, ref int hp, Enumerators.BirdType typeBirdActive, Bird birdGetDamage, int n,
                            ref List<Operation> active, ref List<Operation> getDamage)
        {
            if (active[n].type == CockFighter.Enumerators.MoveType.Shield)
            {
                return;
            }

            // Order matters: shield and dodge mark hits as shield or miss and as calculated before
            // the KO and stun checks, which skip such hits.
            CheckShield(ref active, ref getDamage, n);
            CheckDodge(ref active, ref getDamage, n);
            
            int num = 0;
            int endurance = birdGetDamage.endur;
            // On a KO the chosen hit's damage becomes maxHealth, hp drops to 0, the battle-wide ko
            // flag is set, and the defender's hits after that moment are cancelled.
            bool stunOnPlayer = CheckKO(active[n].target, Endurance.GetKOProt(endurance), birdGetDamage.maxHealth, active[n].hit, ref num);
            if (stunOnPlayer)
            {
                RemoveHp(ref getDamage, active[n].timeActivate + CalculateHitTime(active[n], num));
                active[n].hit[num].ko = true;
                this.ko = true;
                hp = 0;
            }
            else
            {
                bool ko = CheckStun(Endurance.GetStun(endurance), birdGetDamage.maxHealth, active[n].hit, ref num, ref getDamage);
                // A Boss1 attacker's Special move always stuns, even when CheckStun finds no hit;
                // in that case num stays 0.
                int stunSubBoss = (typeBirdActive == Enumerators.BirdType.Boss1 && active[n].type == Enumerators.MoveType.Special ? 1 : 0);
                if (ko || stunSubBoss == 1)
                {
                    active[n].hit[num].stun = true;
                    // The defender's timeline is delayed only if the stunning hit actually landed.
                    if (!active[n].hit[num].miss && !active[n].hit[num].shield)
                    {
                        AddStunTime(ref getDamage, active[n].timeActivate + CalculateHitTime(active[n], num));
                    }

                    // Landed hits are summed against hp. Once hp reaches 0, the defender's hits
                    // after this operation's hit num are cancelled and summing stops.
                    for (int i = 0; i < active[n].hit.Length; i++)
                    {
                        if (!active[n].hit[i].miss && !active[n].hit[i].shield)
                        {
                            hp = hp - active[n].hit[i].damage;
                        }

                        if (hp <= 0)
                        {
                            RemoveHp(ref getDamage, active[n].timeActivate + CalculateHitTime(active[n], num));
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < active[n].hit.Length; i++)
                    {
                        if (!active[n].hit[i].miss && !active[n].hit[i].shield)
                        {
                            hp = hp - active[n].hit[i].damage;
                        }

                        if (hp <= 0)
                        {
                            RemoveHp(ref getDamage, active[n].timeActivate + CalculateHitTime(active[n], num));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Time from activation to hit num: waitHit plus one hitTiming for each hit up to and
        /// including num. Example: waitHit 1, hitTiming 0.1 and num 2 give 1.3. With no hits the
        /// result is waitHit alone, and a num past the end counts every hit.
        /// </summary>
        public float CalculateHitTime(Operation active, int num)
        {
            float hitTime = active.waitHit;
            for (int i = 0; i < active.hit.Length; i++)
            {
                hitTime += active.hitTiming;
                if (i >= num)
                    break;
            }

            return hitTime;
        }

        private bool CheckShield(ref List<Operation> activate, ref List<Operation> getDamage, int n)
        {
            for (int i = 0; i < getDamage.Count; i++)
            {
                if (getDamage[i].type != CockFighter.Enumerators.MoveType.Shield)
                {
                    continue;
                }

                // Open-interval overlap between the attack and the shield operation.
                bool intersect = (activate[n].timeActivate < getDamage[i].timeActivate + getDamage[i].timeDuration &&
                                  getDamage[i].timeActivate < activate[n].timeActivate + activate[n].timeDuration);

                if (intersect)
                {
                    // The shield absorbs up to 10% of one bird's max health, chosen by whether the
                    // first defender operation belongs to the player. Example: max health 300
                    // gives 30.
                    float maxShileDestroyHealth = 0;
                    if (getDamage[0].bird == birdPlayer.ownerName)
                    {
                        maxShileDestroyHealth = birdPlayer.maxHealth * 0.1f;
                    }
                    else
                    {
                        maxShileDestroyHealth = birdOpponent.maxHealth * 0.1f;
                    }

                    // Only non-missed hits advance the timer here, unlike CheckDodge and RemoveHp,
                    // which advance it for every hit.
                    float hitTimer = activate[n].waitHit;
                    for (int j = 0; j < activate[n].hit.Length; j++)
                    {
                        if (!activate[n].hit[j].miss)
                        {
                            hitTimer += activate[n].hitTiming;
                            // A hit is absorbed only if it lands more than 0.5 after the shield
                            // starts and before the shield ends. An absorbed hit is zeroed,
                            // flagged shield and marked calculated.
                            bool intersectHit = activate[n].timeActivate + hitTimer > getDamage[i].timeActivate + 0.5f
                                                && activate[n].timeActivate + hitTimer < getDamage[i].timeActivate + getDamage[i].timeDuration;
                            if (intersectHit)
                            {
                                maxShileDestroyHealth -= activate[n].hit[j].damage;
                                activate[n].hit[j].shield = true;
                                activate[n].hit[j].damage = 0;
                                activate[n].hit[j].isCalculated = true;
                            }

                            if (maxShileDestroyHealth <= 0)
                            {
                                // A broken shield is cut to end 0.35 after the breaking hit, and
                                // every later defender operation is pulled earlier by the time
                                // removed. Example: a shield at 4 lasting 3, broken by a hit at 5,
                                // becomes 1.35 long, so later operations move 1.65 earlier.
                                float originalTime = getDamage[i].timeDuration;
                                getDamage[i].timeDuration = activate[n].timeActivate + hitTimer - getDamage[i].timeActivate + 0.35f;

                                float addedTime = originalTime - getDamage[i].timeDuration;
                                for (int k = i + 1; k < getDamage.Count; k++)
                                {
                                    getDamage[k].timeActivate = getDamage[k].timeActivate - addedTime;
                                    getDamage[k].timeActivateEnergy = getDamage[k].timeActivateEnergy - addedTime;
                                }

                                return true;
                            }
                        }
                    }

                    // Only the first overlapping shield is applied, and true is returned even if
                    // no hit fell inside its window.
                    return true;
                }
            }

            return false;
        }

        private bool CheckDodge(ref List<Operation> activate, ref List<Operation> getDamage, int n)
        {
            for (int i = 0; i < getDamage.Count; i++)
            {
                if (getDamage[i].type != CockFighter.Enumerators.MoveType.Dodge)
                {
                    continue;
                }

                // The dodge window reaches 1 past the dodge's end.
                bool intersect = (activate[n].timeActivate < getDamage[i].timeActivate + getDamage[i].timeDuration + 1 &&
                                    getDamage[i].timeActivate < activate[n].timeActivate + activate[n].timeDuration);
                if (intersect)
                {
                    float hitTimer = activate[n].waitHit;
                    for (int j = 0; j < activate[n].hit.Length; j++)
                    {
                        hitTimer += activate[n].hitTiming;

                        // Hits landing strictly after the dodge starts and before its end plus 1
                        // become zero-damage misses marked calculated. Hits that already missed
                        // are left alone.
                        bool intersectDodged = (activate[n].timeActivate + hitTimer < getDamage[i].timeActivate + getDamage[i].timeDuration + 1 &&
                                                activate[n].timeActivate + hitTimer > getDamage[i].timeActivate &&
                                                !activate[n].hit[j].miss);
                        if (intersectDodged)
                        {
                            activate[n].hit[j].miss = true;
                            activate[n].hit[j].damage = 0;
                            activate[n].hit[j].isCalculated = true;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        private bool CheckKO(CockFighter.Enumerators.TargetType type, int procProt, int maxHealth, Hit[] hits, ref int n)
        {
            // On the client before the tutorial is complete a KO never happens. Otherwise only
            // head attacks can KO.
            if (Main.IsServer)
            {

            }
            else if (!CockFighter.Client.MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return false;
            }

            if (type == Enumerators.TargetType.HEAD)
            {
                int healtPoints = 0;
                int procRandom = 0;
                for (int i = 0; i < hits.Length; i++)
                {
                    if (!hits[i].miss && !hits[i].shield)
                    {
                        healtPoints += hits[i].damage;
                        // The KO roll starts only once landed head damage passes 5% of max health.
                        // Example: max health 200 needs more than 10.
                        if (healtPoints > maxHealth * 0.05)
                        {
                            // Rolls 0 to 10000 against procProt*100/hits.Length in integer math.
                            // Example: procProt 10 with 20 hits gives 50, so 51 of 10001 values KO
                            // on each eligible hit. The hit's damage then becomes maxHealth.
                            procRandom = _random.Next(0, 10001);
                            if (procRandom <= (procProt*100) / hits.Length && hits[i].damage > 0 && !hits[i].isCalculated)
                            {
                                hits[i].damage = maxHealth;
                                n = i;
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private bool CheckStun(int procStun, int maxHealth, Hit[] hits, ref int n, ref List<Operation> getDamage)
        { 
            if (Main.IsServer)
            {
            }
            else if (!CockFighter.Client.MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
            {
                return false;
            }

            int healtPoints = 0;
            // procStun is a percent of max health. Example: 35 with max health 200 needs 70
            // cumulative landed damage, and the first uncalculated landed hit to reach it becomes
            // the stunning hit.
            float procHealt = procStun / 100f * maxHealth;
            for (int i = 0; i < hits.Length; i++)
            {
                if (!hits[i].miss && !hits[i].shield)
                {
                    healtPoints += hits[i].damage;
                    if (healtPoints >= procHealt && hits[i].damage > 0 && !hits[i].isCalculated)
                    {
                        n = i;
                        return true;
                    }
                }
            }

            return false;
        }

        private void AddStunTime(ref List<Operation> getDamage, float timerActivate)
        {
            // time becomes stunTime on the first pass, and an empty list changes nothing.
            float time = -100;
            for (int i = 0; i < getDamage.Count; i++)
            {
                if (time == -100)
                {
                    time = stunTime;
                }

                // Energy and activation times at or after the stun moment move back by stunTime.
                // Example: with a stun at 5.0, an operation at 6.0 moves to 8.5.
                if (getDamage[i].timeActivateEnergy >= timerActivate)
                {
                    getDamage[i].timeActivateEnergy = getDamage[i].timeActivateEnergy + time;
                }

                if (getDamage[i].timeActivate >= timerActivate)
                {
                    getDamage[i].timeActivate = getDamage[i].timeActivate + time;
                }
                else if (getDamage[i].timeActivate + getDamage[i].timeDuration > timerActivate && timerActivate > getDamage[i].timeActivate)
                {
                    for (int j = 0; j < getDamage[i].hit.Length; j++)
                    {
                        getDamage[i].hit[j].stun = false;
                        getDamage[i].hit[j].isCalculated = true;
                    }
                }
            }
        }

        private void RemoveHp(ref List<Operation> getDamage, float timerActivate)
        {
            // In every defender operation still running after timerActivate, each hit timed after
            // that moment becomes a zero-damage miss with no stun or KO, marked calculated.
            for (int i = 0; i < getDamage.Count; i++)
            {
                if (getDamage[i].timeActivate + getDamage[i].timeDuration > timerActivate)
                {
                    float hitTimer = getDamage[i].waitHit;
                    for (int j = 0; j < getDamage[i].hit.Length; j++)
                    {
                        hitTimer += getDamage[i].hitTiming;

                        if (getDamage[i].timeActivate + hitTimer > timerActivate)
                        {
                            getDamage[i].hit[j].isCalculated = true;
                            getDamage[i].hit[j].damage = 0;
                            getDamage[i].hit[j].stun = false;
                            getDamage[i].hit[j].miss = true;
                            getDamage[i].hit[j].ko = false;
                        }
                    }
                }
            }
        }

        private void SetOpperation(ref List<Operation> opp, Bird bird, string name, int n = 0)
        {
            for (int i = 0; i < bird.program.moves.Count; i++)
            {
                // Reads the operation just added, so times build up along the program. A move's
                // energy time is the previous activation plus the previous duration, and its
                // activation adds GetTimeLine's offset on top. The first move starts from 0.
                float previousTime = i != 0 ? opp[opp.Count - 1].timeActivate : 0;
                float duration = i != 0 ? bird.program.moves[i - 1].DurationMove : 0;

                opp.Add(new Operation(
                             previousTime + duration,
                             GetTimeLine(previousTime, duration, bird.program.moves[i].EnergyCost, bird.speed),
                             bird.program.moves[i].DurationMove,
                             name, 
                             bird.program.moves[i].type,
                             bird.program.moves[i].targetType, 
                             GetHits(bird.program.moves[i].targetType, bird.program.moves[i].HitCount, bird.program.moves[i].DamagePerHit, bird.accuracy),
                             bird.program.moves[i].TimeHit,
                             bird.program.moves[i].WaitHit
                            )
                         );

            }
        }

        /// <summary>
        /// Merges the two lists by timeActivate with a two-pointer walk, ties going to the player.
        /// The same Operation objects end up in both the per-bird lists and the merged list.
        /// </summary>
        private List<Operation> SortOpperations()
        {
            int ap = 0;
            int aop = 0;
            List<Operation> sortedOpp = new List<Operation>();
            int totalLength = operationsPlayer.Count + operationsOpponent.Count;
            for (int i = 0; i < totalLength; i++)
            {
                if (operationsPlayer.Count <= ap)
                {
                    sortedOpp.Add(operationsOpponent[aop]);
                    aop += 1;

                    continue;
                }
                else if (operationsOpponent.Count <= aop)
                {
                    sortedOpp.Add(operationsPlayer[ap]);
                    ap += 1;

                    continue;
                }
                else if (operationsPlayer[ap].timeActivate > operationsOpponent[aop].timeActivate)
                {
                    sortedOpp.Add(operationsOpponent[aop]);
                    aop += 1;
                }
                else
                {
                    sortedOpp.Add(operationsPlayer[ap]);
                    ap += 1;
                }
            }

            return sortedOpp;
        }

        /// <summary>
        /// Every hit starts at the move's full damage. Misses are rolled only on the server or
        /// after the tutorial, so during the tutorial every hit lands. aim is a random 0 to 3
        /// either way.
        /// </summary>
        private Hit[] GetHits(CockFighter.Enumerators.TargetType type, int hitsCount, int damage, float accuracy)
        {
            Hit[] tempHits = new Hit[hitsCount];
            for (int i = 0; i < tempHits.Length; i++)
            {
                tempHits[i] = new Hit();

                tempHits[i].damage = damage;

                if (Main.IsServer)
                {
                    if (!tempHits[i].isCalculated)
                    {
                        tempHits[i].miss = GetMiss(type, accuracy);
                    }
                }
                else if(CockFighter.Client.MM_Client.PlayerManager.GetPlayerData.isTutorComplete)
                {
                    if (!tempHits[i].isCalculated)
                    {
                        tempHits[i].miss = GetMiss(type, accuracy);
                    }
                }
                tempHits[i].aim = _random.Next(0, 4);
            }

            return tempHits;
        }

        private bool GetMiss(Enumerators.TargetType type, float accuracy)
        {
            // Rolls 0 to 100 and hits only when the roll is below accuracy, with head attacks
            // losing 20 accuracy. Example: accuracy 70 hits on 70 of 101 values on the body and on
            // 50 on the head.
            int proc = _random.Next(0, 101);
            accuracy = type == Enumerators.TargetType.HEAD ? accuracy - 20 : accuracy;
            return proc < accuracy ? false : true;
        }

        private float GetTimeLine(float previousTime, float duration, int energyCost, float speed)
        {
            // The energy wait grows with cost and shrinks with speed. Example: speed 50 and cost 4
            // give 5*2/16*4 = 2.5, added to the previous activation plus the previous duration.
            float offset = (5f * (100 / speed) / 16) * energyCost;
            return previousTime + offset + duration;
        }

        /// <summary>
        /// Static, so it is shared by every battle. AddStunTime reads it at call time.
        /// </summary>
        public static float stunTime = 2.5f;
    }

    public class Operation
    {
        /// <summary>
        /// timeActivateEnergy is when the move's energy wait begins, and timeActivate is when the
        /// move starts. Stuns and broken shields shift both.
        /// </summary>
        public float timeActivateEnergy;
        public float timeActivate;
        public float timeDuration;
        public string bird;

        /// <summary>
        /// hitTiming is the gap between hits, and waitHit is the offset before the first gap. Both
        /// are relative to timeActivate.
        /// </summary>
        public float hitTiming;
        public float waitHit;

        public CockFighter.Enumerators.MoveType type;
        public CockFighter.Enumerators.TargetType target;

        public bool lastOpperation;
        public Hit[] hit;

        public Operation()
        {

        }

        public Operation(float timeActivateEnergy, float timeActivate, float timeDuration, string bird, CockFighter.Enumerators.MoveType type, CockFighter.Enumerators.TargetType target, Hit[] hits, float timing, float waitHit)
        {
            this.timeActivateEnergy = timeActivateEnergy;
            this.timeActivate = timeActivate;
            this.bird = bird;
            this.type = type;
            this.target = target;
            this.timeDuration = timeDuration;
            this.hit = hits;
            this.hitTiming = timing;
            this.waitHit = waitHit;
        }
    }

    public static class Endurance
    {
        /// <summary>
        /// Halves endurance and returns a KO chance weight that falls as endurance rises. Example:
        /// endurance 60 gives 30, which falls in the 8 band.
        /// </summary>
        public static int GetKOProt(float endur)
        {
            int procProt;
            float n = endur / 2f;
            if (n <= 25)
            {
                procProt = 10;
            }
            else if (n <= 30)
            {
                procProt = 8;
            }
            else if (n <= 35)
            {
                procProt = 6;
            }
            else if (n <= 42.5f)
            {
                procProt = 4;
            }
            else
            {
                procProt = 2;
            }

            return procProt;
        }

        /// <summary>
        /// Uses the same bands to return the percent of max health needed to stun, rising with
        /// endurance. Example: 60 gives 35, and anything above 85 gives 65.
        /// </summary>
        public static int GetStun(float endur)
        {
            int procStun;
            float n = endur / 2f;
            if (n <= 25)
            {
                procStun = 30;
            }
            else if (n <= 30)
            {
                procStun = 35;
            }
            else if (n <= 35)
            {
                procStun = 45;
            }
            else if (n <= 42.5f)
            {
                procStun = 55;
            }
            else
            {
                procStun = 65;
            }

            return procStun;
        }
    }

    public class Hit
    {
        /// <summary>
        /// Marks hits already settled by shield, dodge, stun or removal. KO and stun checks skip
        /// such hits.
        /// </summary>
        public bool isCalculated;
        public int damage;
        public bool miss;
        public bool side;
        public bool ko;
        public bool stun;
        public bool shield;
        public int aim;

        public Hit() { }
    }

    public class BattleReward
    {
        public class ColonyTitle
        {
            public int colonyIndex;
            public int titleIndex;

            public ColonyTitle()
            {
                // Both indexes stay -1 until SetColonyTitleData is called.
                colonyIndex = -1;
                titleIndex = -1;
            }

            public void SetColonyTitleData(int colonyIndex, int titleIndex)
            {
                this.colonyIndex = colonyIndex;
                this.titleIndex = titleIndex;
            }
        }

        public int dollars;
        public int FCDollars;
        public Sponsor sponsor;
        public ColonyTitle colonyTitle;
        public int energy;
        public CockFighter.Enumerators.BattleType battleType;

        public int winnerSponsorReward;
        public int loserSponsorReward;


        public BattleReward()
        {
            this.dollars = 0;
            this.FCDollars = 0;
            // sponsor and colonyTitle are created here so that SetRewardData can write into
            // colonyTitle straight away.
            this.sponsor = new Sponsor();
            this.colonyTitle = new ColonyTitle();
            this.energy = 0;
            this.battleType = Enumerators.BattleType.NONE;

            this.winnerSponsorReward = 0;
            this.loserSponsorReward = 0;
        }
    }
}
