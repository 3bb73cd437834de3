/*
 * Builds and maintains a fight program: an ordered list of Move objects plus cached totals (the
 * energy sum and head/body target percentages) that CalculateProgram derives from that list. Moves
 * come in through three paths: FirstProg's fixed demo list, AddMove and SetTargetType during
 * player editing, or GetFightProgram's random generator, which asks RandomProg how many moves of
 * each kind to draw for a bird type. Every path ends in CalculateProgram. It rebuilds each move's
 * stats for a given bird type but keeps each move's target, so stats and totals always match the
 * list. All randomness comes from the one static random field, shared by GetFightProgram and
 * RandomProg.
 */
using CockFighter.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CockFighter
{
    /// <summary>
    /// totalEnergyCost, chanceOFHead and chanceOfBody reflect moves only as of the last
    /// CalculateProgram call. Assigning to moves directly leaves them stale until it runs again.
    /// </summary>
    [Serializable]
    public class FightProgramm
    {
        public string fpName;
        /// <summary>
        /// Sum of EnergyCost over moves. Only CalculateProgram writes it, and GetEnergy reads it.
        /// </summary>
        public int totalEnergyCost;

        /// <summary>
        /// Whole-number percentages of HEAD and BODY targets among moves that target either one.
        /// Integer division truncates them, so the pair can add up to less than 100, for example 33
        /// and 66.
        /// </summary>
        public int chanceOFHead;
        public int chanceOfBody;

        /// <summary>
        /// Counters that this class only copies, in the copy constructor; nothing here changes
        /// them.
        /// </summary>
        public int win;
        public int lose;

        public int kos;

        /// <summary>
        /// Stays null after the parameterless constructor until AddMove, FirstProg or a direct
        /// assignment fills it. CalculateProgram and the copy constructor both need it non-null.
        /// </summary>
        public List<Move> moves;

        /// <summary>
        /// Leaves moves null; AddMove creates the list on first use.
        /// </summary>
        public FightProgramm()
        {
            fpName = "PROGRAM NAME";
        }

        /// <summary>
        /// Goes through AddMove. Because moves is still null, the move becomes element 0 whatever
        /// moveNum is, and the totals are computed for the player's current bird.
        /// </summary>
        public FightProgramm(Move move, int moveNum)
        {
            fpName = "PROGRAM NAME";
            AddMove(move, moveNum);
        }

        /// <summary>
        /// Deep copy: each move is duplicated with Move's copy constructor, so retargeting a move
        /// in the copy leaves the source program untouched. The source's moves must be non-null.
        /// </summary>
        public FightProgramm(FightProgramm fightProgram)
        {
            fpName = fightProgram.fpName;
            totalEnergyCost = fightProgram.totalEnergyCost;
            chanceOFHead = fightProgram.chanceOFHead;
            chanceOfBody = fightProgram.chanceOfBody;
            win = fightProgram.win;
            lose = fightProgram.lose;
            kos = fightProgram.kos;

            moves = new List<Move>();
            foreach (var item in fightProgram.moves)
            {
                moves.Add(new Move(item));
            }
        }

        /// <summary>
        /// Replaces this program's moves with a fixed six-move SmallBird demo and returns the same
        /// instance, not a new one. Traced through CalculateProgram: energy is 6+1+8+3+10+9 = 37.
        /// Missiles and Cannon target HEAD, and the other four, Dodge included, keep GetMoveType's
        /// BODY default. So chanceOFHead = 200/6 = 33 and chanceOfBody = 400/6 = 66.
        /// </summary>
        public FightProgramm FirstProg()
        {
            var smallBird = Move.GetMoveType(Enumerators.MoveType.Cannon.ToString(), Enumerators.BirdType.SmallBird);
            smallBird.targetType = Enumerators.TargetType.HEAD;

            var smallBird1 = Move.GetMoveType(Enumerators.MoveType.Dodge.ToString(), Enumerators.BirdType.SmallBird);

            var smallBird2 = Move.GetMoveType(Enumerators.MoveType.Missiles.ToString(), Enumerators.BirdType.SmallBird);
            smallBird2.targetType = Enumerators.TargetType.HEAD;

            moves = new List<Move>() { smallBird2, smallBird1, smallBird,
                Move.GetMoveType(Enumerators.MoveType.MachineGun.ToString(), Enumerators.BirdType.SmallBird),
                Move.GetMoveType(Enumerators.MoveType.Melee.ToString(), Enumerators.BirdType.SmallBird),
                Move.GetMoveType(Enumerators.MoveType.GattlingGun.ToString(), Enumerators.BirdType.SmallBird)
            };
            fpName = "DEMO PROGRAM";
            CalculateProgram(Enumerators.BirdType.SmallBird);
            return this;
        }

        /// <summary>
        /// Puts move at slot moveNum. An index inside the list replaces that slot; any index at or
        /// past the end appends, so with three moves both moveNum 3 and moveNum 7 land at index 3.
        /// When the list is still null, it is created and the move goes to index 0.
        /// </summary>
        public void AddMove(Move move, int moveNum)
        {
            if(moves == null)
            {
                moves = new List<Move>();
                moves.Add(move);
            }
            else
            {
                if(moves.Count <= moveNum)
                {
                    moves.Add(move);
                }
                else
                {
                    moves[moveNum] = move;
                }
            }

            // Totals are recomputed for MM_Client's current bird, which must be available here.
            // Recalculating also swaps every stored move for a fresh instance, so the caller's
            // move object is no longer the one held in the list.
            CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);
        }

        public void SetName(string name)
        {
            fpName = name;
        }

        /// <summary>
        /// Plays the target-selection sound and retargets the move at index num, which must be
        /// inside the list. It then recomputes the totals for the current bird so the head/body
        /// percentages follow the change.
        /// </summary>
        public void SetTargetType(int num, Enumerators.TargetType targetType, Sprite sprite)
        {
            MM_Client.SoundManager.PlaySound(Enumerators.SFXCode.SelectingTarget);
            moves[num].SetTargetType(targetType,sprite);

            CalculateProgram(MM_Client.PlayerManager.GetCurrentBird.birdType);
        }

        /// <summary>
        /// One pass re-creates every move from its type for birdType, carries its targetType across
        /// and replaces the list entry. Costs and timings therefore match the bird passed in, even
        /// if the moves were built for another. The same pass counts BODY and HEAD targets and sums
        /// EnergyCost, then turns the counts into percentages. With an empty list, both chances and
        /// the energy are 0.
        /// </summary>
        public void CalculateProgram(Enumerators.BirdType birdType)
        {
            int numBirdAttack = 0;
            int numHeadAttack = 0;
            int totalEnergy = 0;

            for (int i = 0; i < moves.Count; i++)
            {
                // Move.GetMoveType always returns a BODY target, hence the copy on the next line.
                // Without it, every HEAD move would fall back to BODY on each recalculation.
                var move = Move.GetMoveType(moves[i].type.ToString(), birdType);
                move.targetType = moves[i].targetType;

                // Replacing the entry means a Move instance listed twice becomes two independent
                // instances after this loop.
                moves[i] = move;

                totalEnergy += moves[i].EnergyCost;

                if (moves[i].targetType == Enumerators.TargetType.BODY)
                {
                    numBirdAttack++;
                }

                if (moves[i].targetType == Enumerators.TargetType.HEAD)
                {
                    numHeadAttack++;
                }
            }

            // Each percentage is computed only when its own count is positive, which also keeps
            // the divisor non-zero. Example: 3 HEAD and 1 BODY give 300/4 = 75 and 100/4 = 25.
            // Moves with any other target count toward neither.
            if (numHeadAttack > 0)
            {
                chanceOFHead = (numHeadAttack * 100) / (numHeadAttack + numBirdAttack);
            }
            else
            {
                chanceOFHead = 0;
            }

            if (numBirdAttack > 0)
            {
                chanceOfBody = (numBirdAttack * 100) / (numHeadAttack + numBirdAttack);
            }
            else
            {
                chanceOfBody = 0;
            }

            totalEnergyCost = totalEnergy;
        }

        /// <summary>
        /// Returns the cached total, which is current only after the latest CalculateProgram.
        /// </summary>
        public int GetEnergy()
        {
            return totalEnergyCost;
        }

        /// <summary>
        /// Generates a random program for birdType. It builds candidate pools: body attacks, head
        /// attacks, defences, and each boss's special in BODY and HEAD variants. It then asks
        /// RandomProg how many to draw from each, picks with replacement, shuffles the picks and
        /// calls CalculateProgram so every move gets birdType's stats. isFirst shrinks the attack
        /// pools for every bird type; only non-boss types also use smaller counts for it.
        /// </summary>
        public static FightProgramm GetFightProgram(Enumerators.BirdType birdType, bool isFirst = false)
        {
            FightProgramm fightProgramm = new FightProgramm();

            var bodyAttacks = new List<Move>();
            var headAttacks = new List<Move>();
            var defenseType = new List<Move>();
            var bodySpecials = new List<Move>();
            var headSpecials = new List<Move>();
            var optional = new List<Move>();

            #region Near

            // With isFirst, Cannon and Missiles are left out, so the body pool holds only
            // GattlingGun, MachineGun and Melee. The head pool below follows the same rule.
            if (!isFirst)
            {
                // Pools are built with SmallBird stats; the final CalculateProgram replaces them
                // with birdType's.
                bodyAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Cannon.ToString(), Enumerators.BirdType.SmallBird));
                bodyAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Missiles.ToString(), Enumerators.BirdType.SmallBird));
            }

            bodyAttacks.Add(Move.GetMoveType(Enumerators.MoveType.GattlingGun.ToString(), Enumerators.BirdType.SmallBird));
            bodyAttacks.Add(Move.GetMoveType(Enumerators.MoveType.MachineGun.ToString(), Enumerators.BirdType.SmallBird));
            bodyAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Melee.ToString(), Enumerators.BirdType.SmallBird));

            foreach (var item in bodyAttacks)
            {
                item.targetType = Enumerators.TargetType.BODY;
            }
            #endregion

            #region Player
            if (!isFirst)
            {
                headAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Cannon.ToString(), Enumerators.BirdType.SmallBird));
                headAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Missiles.ToString(), Enumerators.BirdType.SmallBird));
            }

            headAttacks.Add(Move.GetMoveType(Enumerators.MoveType.GattlingGun.ToString(), Enumerators.BirdType.SmallBird));
            headAttacks.Add(Move.GetMoveType(Enumerators.MoveType.MachineGun.ToString(), Enumerators.BirdType.SmallBird));
            headAttacks.Add(Move.GetMoveType(Enumerators.MoveType.Melee.ToString(), Enumerators.BirdType.SmallBird));

            // Every head-pool entry is switched to HEAD, because GetMoveType returns BODY.
            foreach (var item in headAttacks)
            {
                item.targetType = Enumerators.TargetType.HEAD;
            }

            #endregion

            // Four equally likely defence picks: a BODY Shield, a HEAD Shield and two Dodges that
            // keep GetMoveType's BODY target. A Dodge is drawn half the time and each Shield a
            // quarter, and a Dodge counts toward chanceOfBody.
            defenseType.Add(Move.GetMoveType(Enumerators.MoveType.Shield.ToString(), Enumerators.BirdType.SmallBird));
            defenseType.Add(Move.GetMoveType(Enumerators.MoveType.Shield.ToString(), Enumerators.BirdType.SmallBird));
            defenseType.Add(Move.GetMoveType(Enumerators.MoveType.Dodge.ToString(), Enumerators.BirdType.SmallBird));
            defenseType.Add(Move.GetMoveType(Enumerators.MoveType.Dodge.ToString(), Enumerators.BirdType.SmallBird));

            defenseType[0].targetType = Enumerators.TargetType.BODY;
            defenseType[1].targetType = Enumerators.TargetType.HEAD;

            // Index i holds boss i+1's special, so RandomProg.SpecialType 0..4 selects the
            // Boss1..Boss5 special in both this list and headSpecials.
            bodySpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss1));
            bodySpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss2));
            bodySpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss3));
            bodySpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss4));
            bodySpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss5));

            foreach (var item in bodySpecials)
            {
                item.targetType = Enumerators.TargetType.BODY;
            }

            headSpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss1));
            headSpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss2));
            headSpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss3));
            headSpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss4));
            headSpecials.Add(Move.GetMoveType(Enumerators.MoveType.Special.ToString(), Enumerators.BirdType.Boss5));

            foreach (var item in headSpecials)
            {
                item.targetType = Enumerators.TargetType.HEAD;
            }

            // A bird type with no case below keeps this empty RandomProg, whose counts are all 0,
            // so the returned program has no moves and zero totals.
            RandomProg randomprog = new RandomProg();

            // After random, the arguments are the upper bounds for the body, head and defence
            // counts, then whether specials are used, the bound on special count, and the special
            // index. RandomProg draws the actual counts. Example, SmallBird not first: 1..3 body,
            // 0..1 head and 0..1 defence, giving 1 to 5 moves.
            switch (birdType)
            {
                case Enumerators.BirdType.SmallBird:
                    if (isFirst)
                    {
                        randomprog = new RandomProg(random, 1, 0, 2, false, 0, 0);
                    }
                    else
                    {
                        randomprog = new RandomProg(random, 3, 1, 1, false, 0, 0);
                    }
                    break;
                case Enumerators.BirdType.MedBird:
                    if (isFirst)
                    {
                        randomprog = new RandomProg(random, 1, 0, 2, false, 0, 0);
                    }
                    else
                    {

                        randomprog = new RandomProg(random, 4, 1, 1, false, 0, 0);

                    }
                    break;
                case Enumerators.BirdType.HugeBird:
                    if (isFirst)
                    {
                        randomprog = new RandomProg(random, 1, 0, 2, false, 0, 0);
                    }
                    else
                    {

                        randomprog = new RandomProg(random, 5, 2, 2, false, 0, 0);

                    }
                    break;
                // Boss cases ignore isFirst when setting counts. Each adds 1..2 specials, and the
                // last argument picks that boss's own special.
                case Enumerators.BirdType.Boss1:

                    randomprog = new RandomProg(random, 5, 2, 2, true, 2, 0);
                    break;
                case Enumerators.BirdType.Boss2:

                    randomprog = new RandomProg(random, 5, 4, 2, true, 2, 1);
                    break;
                case Enumerators.BirdType.Boss3:

                    randomprog = new RandomProg(random, 6, 3, 2, true, 2, 2);
                    break;
                case Enumerators.BirdType.Boss4:

                    randomprog = new RandomProg(random, 5, 4, 2, true, 2, 3);
                    break;
                case Enumerators.BirdType.Boss5:

                    randomprog = new RandomProg(random, 6, 4, 2, true, 2, 4);
                    break;
            }


            // Draws are with replacement, so one pool entry can be picked several times. The same
            // Move instance then sits in optional more than once until CalculateProgram replaces
            // each slot.
            for (int i = 0; i < randomprog.AttackBodyCount; i++)
                optional.Add(bodyAttacks[random.Next(0, bodyAttacks.Count)]);
            for (int i = 0; i < randomprog.AttackHeadCount; i++)
                optional.Add(headAttacks[random.Next(0, headAttacks.Count)]);
            for (int i = 0; i < randomprog.DefenceCount; i++)
                optional.Add(defenseType[random.Next(0, defenseType.Count)]);
            // Each special targets BODY when Next(0, 3) returns 1 or 2 and HEAD when it returns 0,
            // so about two in three aim at the body.
            for (int i = 0; i < randomprog.SpecialCount; i++)
                if (random.Next(0, 3) != 0)
                    optional.Add(bodySpecials[randomprog.SpecialType]);
                else
                    optional.Add(headSpecials[randomprog.SpecialType]);

            Move[] resultMoves = new Move[optional.Count];

            for (int i = 0; i < optional.Count; i++)
                resultMoves[i] = optional[i];

            // Sorting by a fresh random key per element puts the picks in random order, using the
            // same shared generator.
            resultMoves = resultMoves.OrderBy(x => random.Next()).ToArray();

            fightProgramm.moves = new List<Move>();
            for (int i = 0; i < resultMoves.Length; i++)
                fightProgramm.moves.Add(resultMoves[i]);

            // Here birdType decides the final stats and re-creates each special for birdType. For
            // a boss, that is the same special chosen through SpecialType.
            fightProgramm.CalculateProgram(birdType);

            return fightProgramm;
        }

        /// <summary>
        /// Shared by every GetFightProgram call and passed into RandomProg, so the draws in one
        /// call depend on all earlier draws. It is seeded once from the millisecond part of the
        /// clock, a value from 0 to 999.
        /// </summary>
        public static System.Random random = new System.Random(DateTime.Now.Millisecond);
    }

    /// <summary>
    /// Holds the per-kind move counts for one generated program, drawn once in the constructor from
    /// the given bounds.
    /// </summary>
    public class RandomProg
    {
        public int AttackBodyCount, AttackHeadCount, DefenceCount, SpecialCount, SpecialType;
        public bool Special;
        public RandomProg() { }
        /// <summary>
        /// Bounds are inclusive. The body count is 1..AttackBodyCount, so a generated program has
        /// at least one body attack; head is 0..AttackHeadCount and defence 0..DefenceCount.
        /// Example: bounds 5, 2, 2 yield 1..5, 0..2 and 0..2. Specials are drawn as 1..SpecialCount
        /// only when Special is true; otherwise SpecialCount and SpecialType stay 0.
        /// </summary>
        public RandomProg(System.Random rand, int AttackBodyCount, int AttackHeadCount, int DefenceCount, bool Special = false, int SpecialCount = 0, int SpecialType = 0)
        {
            // Draws happen in the order body, head, defence, special, each taking the next value
            // from the shared generator.
            this.AttackBodyCount = rand.Next(1, AttackBodyCount + 1);
            this.AttackHeadCount = rand.Next(0, AttackHeadCount + 1);
            this.DefenceCount = rand.Next(0, DefenceCount + 1);
            this.Special = Special;

            if (Special)
            {
                this.SpecialCount = rand.Next(1, SpecialCount + 1);
                this.SpecialType = SpecialType;
            }
        }
    }
}
