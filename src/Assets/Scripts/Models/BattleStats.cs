/*
 * Replays a finished battle's operations in order to build per-bird fight statistics, then writes
 * the outcome back into the shared BattleProgram. SetStats subtracts landed damage from each
 * bird's currentHealth until one reaches zero and records the knockout time. It then decides the
 * winner or a draw, refunds the winner's later moves as energy, voids the loser's later hits, and
 * updates streaks, win/lose/draw records and percentages. BattleStats keeps its own counters in
 * two BirdFightStuts objects while also mutating the birds and programs held by the BattleProgram,
 * so every call changes that program's state again.
 */
using System;
using Random = System.Random;

namespace CockFighter
{
    /// <summary>
    /// Holds the computed summary for one battle; its birdPlayer and birdOpponent are stat tallies,
    /// separate from the BattleProgram birds of the same name.
    /// </summary>
    public class BattleStats
    {        
        public BirdFightStuts birdPlayer;
        public BirdFightStuts birdOpponent;
     
        /// <summary>
        /// Sum of EnergyCost over the winner's moves scheduled after the deciding operation; it is
        /// only ever added to, so it accumulates across repeated SetStats calls on one instance.
        /// </summary>
        public int winerEnergyPrize;

        public BattleStats()
        {
            birdPlayer = new BirdFightStuts();
            birdOpponent = new BirdFightStuts();
        }


        /// <summary>
        /// Delegates straight to SetStats.
        /// </summary>
        public void CalculateStats(BattleProgram bp)
        {

            SetStats(bp);



        }

        /// <summary>
        /// Walks bp.operations by index, matching each operation's bird against each side's
        /// ownerName; an operation matching neither side is skipped.
        /// </summary>
        public void SetStats(BattleProgram bp)
        {            
            // opCount starts as the list length, meaning no knockout; once a hit drops health to
            // zero it holds that operation's index, which ends the outer loop at the next check
            // and marks where the later pass begins.
            var opCount = bp.operations.Count;
            for (var i = 0; i < bp.operations.Count; i++)
            {
                // With 10 operations, a knockout in operation 4 sets opCount to 4, so at i = 5
                // this test is true and the walk stops.
                if (opCount != bp.operations.Count)break; 
                if (bp.operations[i].bird == bp.birdPlayer.ownerName)
                {
                    if (bp.operations[i].target == Enumerators.TargetType.BODY)
                    {
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                            // Missed or shielded hits do no damage and do not count as hits, but
                            // they still count as a shot below.
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdPlayer.bodyHits++;
                                bp.birdOpponent.currentHealth -= bp.operations[i].hit[j].damage;
                                if (bp.birdOpponent.currentHealth <= 0)
                                {
                                    
                                    // The finishing time is the operation's start plus the offset
                                    // of hit j, so the battle ends at the exact blow rather than
                                    // at the end of the operation.
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                     opCount = i;
                                 
                                    // The finishing hit is counted as a shot here because the
                                    // break skips the shot count at the bottom of the loop; any
                                    // later hits of this operation are neither counted nor
                                    // applied.
                                    birdPlayer.bodyShots++;
                                    break;
                                }
                            }
                            birdPlayer.bodyShots += 1;
                        }
                    }
                    else if(bp.operations[i].target == Enumerators.TargetType.HEAD)
                    {
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                          

                            // The ko flag is checked before the miss check, so it is tallied even
                            // on a missed or shielded hit, in the stats, on the bird and on its
                            // program.
                            if (bp.operations[i].hit[j].ko)
                            {
                                birdPlayer.kos += 1;
                                bp.birdPlayer.kos += 1;
                                bp.birdPlayer.program.kos += 1;
                            }
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdPlayer.headHitsLanded += 1;
                                bp.birdOpponent.currentHealth -= bp.operations[i].hit[j].damage;
                                if (bp.birdOpponent.currentHealth <= 0)
                                {                                    
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                      opCount = i;
                                    
                                    birdPlayer.headShots += 1;
                                    break;
                                }
                            }
                          
                            birdPlayer.headShots += 1;
                           
                        }
                    }
                    else
                    {
                        // Any target other than BODY or HEAD is scored like a body attack.
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdPlayer.bodyHits++;
                                bp.birdOpponent.currentHealth -= bp.operations[i].hit[j].damage;
                                if (bp.birdOpponent.currentHealth <= 0)
                                {
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                     opCount = i;
 
                                    birdPlayer.bodyShots++;
                                    break;
                                }
                            }
                            birdPlayer.bodyShots += 1;
                        }
                    }
                }
                else if (bp.operations[i].bird == bp.birdOpponent.ownerName)
                {
                    if (bp.operations[i].target == Enumerators.TargetType.BODY)
                    {
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdOpponent.bodyHits++;
                                bp.birdPlayer.currentHealth -= bp.operations[i].hit[j].damage;
                                if (  bp.birdPlayer.currentHealth <= 0)
                                {
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                    opCount = i;
                                    birdOpponent.bodyShots++;
                                    break;
                                }
                            }
                            birdOpponent.bodyShots += 1;
                        }
                    }
                    else if (bp.operations[i].target == Enumerators.TargetType.HEAD)
                    {
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                            if (bp.operations[i].hit[j].ko)
                            {
                                birdOpponent.kos += 1;
                                bp.birdOpponent.kos += 1;
                                bp.birdOpponent.program.kos += 1;
                            }
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdOpponent.headHitsLanded++;
                                bp.birdPlayer.currentHealth -= bp.operations[i].hit[j].damage;
                                if (bp.birdPlayer.currentHealth <= 0)
                                {
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                    opCount = i;
                                    birdOpponent.headShots++;
                                    break;
                                }
                            }                        
                            birdOpponent.headShots += 1;                       
                        }
                    }
                    else
                    {
                        for (var j = 0; j < bp.operations[i].hit.Length; j++)
                        {
                            if (!bp.operations[i].hit[j].miss && !bp.operations[i].hit[j].shield)
                            {
                                birdOpponent.bodyHits++;
                                bp.birdPlayer.currentHealth -= bp.operations[i].hit[j].damage;
                                if (bp.birdPlayer.currentHealth <= 0)
                                {
                                    bp.battleTime = bp.operations[i].timeActivate + bp.CalculateHitTime(bp.operations[i], j);
                                    opCount = i;
                                    birdOpponent.bodyShots++;
                                    break;
                                }
                            }
                            birdOpponent.bodyShots += 1;
                        }
                    }
                }
            }

            bool isPlayer = false;
            // Health is clamped to zero first, so two knocked-out birds with different negative
            // totals compare as equal.
            if (bp.birdOpponent.currentHealth < 0)
                bp.birdOpponent.currentHealth = 0;
            if (bp.birdPlayer.currentHealth < 0)
                bp.birdPlayer.currentHealth = 0;
            // When noDraw is false, equal health is a draw and winer keeps whatever value it
            // already had; otherwise the bird with more health wins.
            if (!bp.noDraw)
            {
                if (bp.birdOpponent.currentHealth == bp.birdPlayer.currentHealth)
                {
                    bp.draw = true;
                }
                else if (bp.birdOpponent.currentHealth < bp.birdPlayer.currentHealth)
                {
                
                    bp.winer = bp.birdPlayer.ownerName;
                    bp.draw = false;
                    
                }
                else
                {
                    bp.winer = bp.birdOpponent.ownerName;
                    bp.draw = false;
                }
            }
            else
            {
                
                // With noDraw set, a tie goes to the opponent; for example, both birds at 0 health
                // names the opponent the winner.
                if (bp.birdOpponent.currentHealth < bp.birdPlayer.currentHealth)
                {
                    bp.winer = bp.birdPlayer.ownerName;
                    bp.draw = false;
                }
                else
                {
                    bp.winer = bp.birdOpponent.ownerName;
                    bp.draw = false;
                }
            }
            
            
            // Walks backwards so that RemoveAt(i) does not shift indices still to be visited.
            for (var i = bp.operations.Count-1; i >= 0; i--)
            {
                // isPlayer compares against birdName rather than ownerName, and once true it stays
                // true for all lower indices.
                if (bp.operations[i].bird == bp.birdPlayer.birdName)
                {
                    isPlayer = true;
                }
                // Only operations after the deciding one are touched; with no knockout, opCount
                // equals the list length and nothing here runs.
                if (opCount < i)
                {
                    if (bp.winer == bp.operations[i].bird)
                    {
                        
                        // Each such winner move refunds its EnergyCost, looked up by the move
                        // type's name as a SmallBird move.
                        winerEnergyPrize += Move.GetMoveType(bp.operations[i].type.ToString(),Enumerators.BirdType.SmallBird).EnergyCost;
                    }
                    else
                    {
                        // The loser's attacks after the knockout are voided by marking every hit
                        // missed, while Shield and Dodge moves are left unchanged.
                        if (bp.operations[i].type != Enumerators.MoveType.Shield && bp.operations[i].type != Enumerators.MoveType.Dodge)
                        {
                            for (int j = 0; j < bp.operations[i].hit.Length; j++)
                            {
                                bp.operations[i].hit[j].miss = true;
                            }

                        }
                    }
                }
               
                // Operations more than two past the deciding one are dropped, but only once
                // isPlayer is set; with opCount 4, indices 7 and up are removed while 5 and 6
                // stay.
                if (opCount + 2 < i)
                {
                    if (isPlayer)
                    {
                        bp.operations.RemoveAt(i);
                    }
                  
                }

                
            }
           
            
            // The else branch also runs on a draw, but the draw block below then resets both
            // streaks to zero.
            if (bp.winer == bp.birdPlayer.ownerName)
            {
                birdPlayer.Streak = GetStreak(bp.birdPlayer.streak, 1);
                bp.birdPlayer.streak = birdPlayer.Streak;
                birdOpponent.Streak = GetStreak(bp.birdOpponent.streak, -1);
                bp.birdOpponent.streak = birdOpponent.Streak;
            }
            else
            {
                birdPlayer.Streak = GetStreak(bp.birdPlayer.streak, -1);
                bp.birdPlayer.streak = birdPlayer.Streak;
                birdOpponent.Streak = GetStreak(bp.birdOpponent.streak, 1);
                bp.birdOpponent.streak = birdOpponent.Streak;
            }
            if (bp.draw)
            {
                birdPlayer.Streak = 0;
                bp.birdPlayer.streak = 0;
                birdOpponent.Streak = 0;
                bp.birdOpponent.streak = 0;
            }

            // Opponent percentages divide by all shots at both targets, so bodyTargeting plus
            // headTargeting matches AccuracyProc up to truncation; 3 body hits from 8 shots gives
            // 300 / 8 = 37.
            birdOpponent.totalHits = birdOpponent.bodyHits + birdOpponent.headHitsLanded;
            // Every counted hit also counted a shot, so a positive hit count keeps the divisor
            // above zero.
            if (birdOpponent.bodyHits > 0)
            {
                birdOpponent.bodyTargeting = (birdOpponent.bodyHits * 100) / (birdOpponent.headShots + birdOpponent.bodyShots);
            }
            else
            {
                birdOpponent.bodyTargeting = 0;
            }

            if (birdOpponent.headHitsLanded>0)
            {
                birdOpponent.headTargeting = (birdOpponent.headHitsLanded*100) / (birdOpponent.headShots + birdOpponent.bodyShots);
            }
            else
            {
                birdOpponent.headTargeting = 0;
            }

            if (birdOpponent.headShots + birdOpponent.bodyShots > 0)
            {
                birdOpponent.AccuracyProc = (birdOpponent.totalHits * 100) / (birdOpponent.headShots + birdOpponent.bodyShots);
            }
            else
            {
                birdOpponent.AccuracyProc = 0;
            }

            // The player's targeting figures divide by shots at that target only, so they are
            // per-target hit rates; 2 head hits from 5 head shots gives 40.
            birdPlayer.totalHits = birdPlayer.bodyHits + birdPlayer.headHitsLanded;
            if (birdPlayer.bodyHits > 0)
            {
                birdPlayer.bodyTargeting = (birdPlayer.bodyHits * 100) / (birdPlayer.bodyShots);
            }
            else
            {
                birdPlayer.bodyTargeting = 0;
            }

            if (birdPlayer.headHitsLanded > 0)
            {

                birdPlayer.headTargeting = (birdPlayer.headHitsLanded*100) / (birdPlayer.headShots);

            }
            else
            {
                birdPlayer.headTargeting = 0;
            }


            // Records are copied before this battle's result is added below, so the stats show the
            // totals as they stood going in.
            birdPlayer.w = bp.birdPlayer.win;
            birdPlayer.l = bp.birdPlayer.lose;
            birdPlayer.d = bp.birdPlayer.draw;

            birdOpponent.w = bp.birdOpponent.win;
            birdOpponent.l = bp.birdOpponent.lose;
            birdOpponent.d = bp.birdOpponent.draw;

            
            
            // Win, lose and draw counters rise on both birds; wins and losses also rise on their
            // programs, while draws leave the programs untouched.
            if (bp.draw)
            {
                bp.birdPlayer.draw++;
                bp.birdOpponent.draw++;
            }
            else if (bp.winer == bp.birdPlayer.ownerName)
            {
                bp.birdPlayer.win++;
                bp.birdPlayer.program.win++;
                bp.birdOpponent.lose++;
                bp.birdOpponent.program.lose++;
            }
            else
            {
                bp.birdPlayer.lose++;
                bp.birdPlayer.program.lose++;
                bp.birdOpponent.win++;
                bp.birdOpponent.program.win++;
            }


            


            // Player accuracy is landed hits over all shots, or zero when no shots were counted.
            if (birdPlayer.headShots + birdPlayer.bodyShots > 0)
            {
                birdPlayer.AccuracyProc = (birdPlayer.totalHits * 100) / (birdPlayer.headShots + birdPlayer.bodyShots);
            }
            else
            {
                birdPlayer.AccuracyProc = 0;
            }

        }
        
        /// <summary>
        /// Returns the new streak, where a positive value counts consecutive wins and a negative
        /// one consecutive losses: 3 with a win gives 4, 3 with a loss gives -1, -2 with a loss
        /// gives -3, and 0 with a win gives 1. A zero streakAdd acts as a loss.
        /// </summary>
        private int GetStreak(int streak,int streakAdd)
        {
            var ret = streak;
            if (ret > 0)
            {
                if (streakAdd > 0)
                {
                    ret = streak + 1;
                }
                else
                {
                    ret = -1;
                }
            }
            else
            {
                if (streakAdd > 0)
                {
                    ret = 1;
                }
                else
                {
                    ret = streak - 1;
                }
            }

            return ret;
        }
    }



    /// <summary>
    /// Per-bird tallies for one battle: shots count every hit attempt processed, hits count only
    /// those neither missed nor shielded, and the percentage fields are whole numbers from 0 to
    /// 100.
    /// </summary>
    public class BirdFightStuts
    {

        public int AccuracyProc = 0;       
        public int kos = 0;
        public int w = 0;
        public int l = 0;
        public int d = 0;
        public int headTargeting = 0;        
        public int headHitsLanded = 0;
        public int headShots = 0;
        public int bodyTargeting = 0;
        public int bodyHits = 0;
        public int bodyShots = 0;
        public int totalHits = 0;
        /// <summary>
        /// Streak after this battle, 0 on a draw.
        /// </summary>
        public int Streak = 0;
    }
}
