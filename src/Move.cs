/*
 * Describes one fight move and builds its stats. GetMoveType(string) parses a MoveType name and
 * passes it to the private overload, which fills a new Move from fixed tables. Energy cost, damage
 * per hit and hit count depend only on the move type, except for Special, where they depend on the
 * boss. DurationMove, TimeHit and WaitHit vary by bird type. Every move it returns targets BODY,
 * so callers such as FightProgramm set HEAD afterwards. Sprite lookups through GameManager and
 * GetNameByType's display labels work from the same type and target fields.
 */
using CockFighter.Client;
using System;
using UnityEngine;

namespace CockFighter
{
    /// <summary>
    /// Only name, targetType and type are plain fields. The six stats are properties marked
    /// ParserIgnore, and FightProgramm.CalculateProgram regenerates them from type whenever a
    /// program is recalculated.
    /// </summary>
    [Serializable]
    public class Move
    {
        public string name;
        public Enumerators.TargetType targetType;
        public Enumerators.MoveType type;

        /// <summary>
        /// The value FightProgramm adds up into totalEnergyCost.
        /// </summary>
        [ParserIgnore]
        public int EnergyCost { get; set; }

        [ParserIgnore]
        public int DamagePerHit { get; set; }

        [ParserIgnore]
        public int HitCount { get; set; }

        /// <summary>
        /// DurationMove, WaitHit and TimeHit are the bird-specific timings from GetMoveType's
        /// nested tables. The other three stats depend on the move type alone.
        /// </summary>
        [ParserIgnore]
        public float DurationMove { get; set; }

        [ParserIgnore]
        public float WaitHit { get; set; }

        [ParserIgnore]
        public float TimeHit { get; set; }


        public Move() { }

        /// <summary>
        /// Copies targetType, type and all six stats, which gives FightProgramm's copy constructor
        /// independent move instances.
        /// </summary>
        public Move(Move move)
        {
            targetType = move.targetType;
            type = move.type;

            EnergyCost = move.EnergyCost;
            DamagePerHit = move.DamagePerHit;
            HitCount = move.HitCount;
            DurationMove = move.DurationMove;
            WaitHit = move.WaitHit;
            TimeHit = move.TimeHit;
        }

        /// <summary>
        /// Changes only targetType. FightProgramm's head/body percentages update only when its
        /// CalculateProgram runs, and FightProgramm.SetTargetType triggers that right after this
        /// call.
        /// </summary>
        public void SetTargetType(Enumerators.TargetType targetType, Sprite sprite)
        {
            this.targetType = targetType;
        }

        /// <summary>
        /// Both lookups go to GameManager, keyed by the current type and targetType, so they follow
        /// any later change to either field.
        /// </summary>
        public Sprite SpriteWeapon()
        {
            return CockFighter.Client.GameManager.GetSpriteWeapon(type);
        }
        public Sprite SpriteType()
        {
            return CockFighter.Client.GameManager.GetSpriteTarget(targetType);
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
        /// MoveType member; callers pass MoveType.ToString(). bType defaults to SmallBird and is
        /// always forwarded. Example: GetMoveType("Cannon", HugeBird) yields cost 8, 2 hits of 25,
        /// DurationMove 4.06, TimeHit 0.66, WaitHit 0.81 and target BODY.
        /// </summary>
        public static Move GetMoveType(string name, Enumerators.BirdType bType = Enumerators.BirdType.SmallBird)
        {
            var moveType = (Enumerators.MoveType)Enum.Parse(typeof(Enumerators.MoveType), name);

            return GetMoveType(moveType, bType);
        }

        /// <summary>
        /// Builds a fresh Move on each call, so callers can retarget the result without affecting
        /// others. For most types, the case sets cost, damage per hit and hit count once, then a
        /// nested switch on bType picks the timings. A MoveType without a case leaves every stat at
        /// 0 and type at the enum's default value.
        /// </summary>
        private static Move GetMoveType(Enumerators.MoveType type, Enumerators.BirdType bType = Enumerators.BirdType.Boss1)
        {
            Move move = new Move();
            switch (type)
            {
                // Costs 3 energy for 30 hits of 1, so DamagePerHit × HitCount is 30, or 10 per
                // energy point. TimeHit is 0.06 for SmallBird through Boss2 and 0.1 for Boss3
                // through Boss5.
                case Enumerators.MoveType.MachineGun:
                    move.EnergyCost = 3;
                    move.DamagePerHit = 1;
                    move.HitCount = 30;

                    move.type = Enumerators.MoveType.MachineGun;
                    switch (bType)
                    {
                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 3.8f;
                            move.TimeHit = 0.06f;
                            move.WaitHit = 1.04f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 3.3f;
                            move.TimeHit = 0.06f;
                            move.WaitHit = 0.8f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 4.32f;
                            move.TimeHit = 0.06f;
                            move.WaitHit = 1.32f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 4.38f;
                            move.TimeHit = 0.06f;
                            move.WaitHit = 1.54f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 4.17f;
                            move.TimeHit = 0.06f;
                            move.WaitHit = 1.25f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 4.58f;
                            move.TimeHit = 0.1f;
                            move.WaitHit = 1.54f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 3.82f;
                            move.TimeHit = 0.1f;
                            move.WaitHit = 1.01f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 3.82f;
                            move.TimeHit = 0.1f;
                            move.WaitHit = 1.08f;
                            break;
                        // Reached only by a BirdType with no case above. Every move type's
                        // fallback DurationMove is 4.35 except GattlingGun's, which is 4.85.
                        default:
                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.1f;
                            break;
                    }
                    break;

                // Costs 9 energy for 50 hits of 1, a total of 50, or about 5.6 per energy point.
                // SmallBird and MedBird share identical timings, and TimeHit is 0.04 for every
                // bird type, fallback included.
                case Enumerators.MoveType.GattlingGun:
                    move.EnergyCost = 9;
                    move.DamagePerHit = 1;
                    move.HitCount = 50;


                    move.type = Enumerators.MoveType.GattlingGun;
                    switch (bType)
                    {

                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 3.8f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.9f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 3.8f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.9f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 3.675f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.7f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 3.74f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.86f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 3.76f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.61f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 3.755f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.9f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 3.745f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.9f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 3.78f;
                            move.TimeHit = 0.04f;
                            move.WaitHit = 0.7f;
                            break;
                        default:
                            move.DurationMove = 4.85f;
                            move.TimeHit = 0.04f;
                            break;
                    }

                    break;
                // Costs 6 energy for 6 hits of 8, a total of 48, or 8 per energy point. TimeHit is
                // 0.3 for every bird type. Among the named birds, DurationMove runs from 2.02
                // (SmallBird) to 4.25 (HugeBird).
                case Enumerators.MoveType.Missiles:
                    move.EnergyCost = 6;
                    move.DamagePerHit = 8;
                    move.HitCount = 6;


                    move.type = Enumerators.MoveType.Missiles;
                    switch (bType)
                    {
                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 2.02f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 0.47f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 2.4f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 0.76f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 4.25f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.83f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 3.73f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.42f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 3.79f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.48f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 3.07f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.08f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 2.74f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.03f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 2.74f;
                            move.TimeHit = 0.3f;
                            move.WaitHit = 1.04f;
                            break;
                        default:
                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.3f;
                            break;
                    }
                    break;
                // Costs 8 energy for 2 hits of 25, a total of 50, or 6.25 per energy point.
                // TimeHit runs from 0.46 (Boss3, Boss4) to 0.66 (HugeBird).
                case Enumerators.MoveType.Cannon:
                    move.EnergyCost = 8;
                    move.DamagePerHit = 25;
                    move.HitCount = 2;

                    move.type = Enumerators.MoveType.Cannon;

                    switch (bType)
                    {
                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 1.8f;
                            move.TimeHit = 0.5f;
                            move.WaitHit = 0.07f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 2.8f;
                            move.TimeHit = 0.5f;
                            move.WaitHit = 0.47f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 4.06f;
                            move.TimeHit = 0.66f;
                            move.WaitHit = 0.81f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 3.31f;
                            move.TimeHit = 0.6f;
                            move.WaitHit = 0.33f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 3.32f;
                            move.TimeHit = 0.5f;
                            move.WaitHit = 0.50f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 2.89f;
                            move.TimeHit = 0.46f;

                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 2.73f;
                            move.TimeHit = 0.46f;

                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 2.73f;
                            move.TimeHit = 0.51f;

                            break;
                        default:

                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.5f;

                            break;
                    }

                    break;
                // Costs 10 energy for a single hit of 30. WaitHit is 0 for every bird type; the
                // fallback does not assign it, so it keeps the new Move's 0.
                case Enumerators.MoveType.Melee:
                    move.EnergyCost = 10;
                    move.DamagePerHit = 30;
                    move.HitCount = 1;

                    move.type = Enumerators.MoveType.Melee;

                    switch (bType)
                    {

                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 1.56f;
                            move.TimeHit = 0.73f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 1.63f;
                            move.TimeHit = 0.58f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 1.65f;
                            move.TimeHit = 0.87f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 1.65f;
                            move.TimeHit = 0.87f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 1.67f;
                            move.TimeHit = 0.8f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 1.61f;
                            move.TimeHit = 0.81f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 1.64f;
                            move.TimeHit = 0.63f;
                            move.WaitHit = 0f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 1.64f;
                            move.TimeHit = 0.78f;
                            move.WaitHit = 0f;
                            break;
                        default:
                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.3f;
                            break;
                    }

                    break;
                // Stats depend entirely on the boss: each step from Boss1 to Boss5 adds 1 energy
                // and 5 damage per hit, from 10 and 35 up to 14 and 55, always with one hit. A
                // non-boss bird type matches no branch and gets a Special whose stats are all 0.
                case Enumerators.MoveType.Special:

                    move.type = Enumerators.MoveType.Special;


                    // An if/else chain rather than a switch, because Special's cost and damage
                    // also change with the boss and not just its timings.
                    if (bType == Enumerators.BirdType.Boss1)
                    {
                        move.EnergyCost = 10;
                        move.DamagePerHit = 35;
                        move.HitCount = 1;

                        move.DurationMove = 2.66f;
                        move.TimeHit = 0.2f;
                        move.WaitHit = 1f;

                    }
                    else
                    if (bType == Enumerators.BirdType.Boss2)
                    {

                        move.EnergyCost = 11;
                        move.DamagePerHit = 40;
                        move.HitCount = 1;

                        move.DurationMove = 2.86f;
                        move.TimeHit = 0.2f;
                        move.WaitHit = 1.01f;
                    }
                    else
                    if (bType == Enumerators.BirdType.Boss3)
                    {
                        move.EnergyCost = 12;
                        move.DamagePerHit = 45;
                        move.HitCount = 1;

                        move.DurationMove = 3.14f;
                        move.TimeHit = 0.2f;
                        move.WaitHit = 1.02f;
                    }
                    else
                    if (bType == Enumerators.BirdType.Boss4)
                    {
                        move.EnergyCost = 13;
                        move.DamagePerHit = 50;
                        move.HitCount = 1;

                        move.DurationMove = 4.02f;
                        move.TimeHit = 0.55f;
                        move.WaitHit = 1.51f;
                    }
                    else
                    if (bType == Enumerators.BirdType.Boss5)
                    {
                        move.EnergyCost = 14;
                        move.DamagePerHit = 55;
                        move.HitCount = 1;

                        move.DurationMove = 3.02f;
                        move.TimeHit = 0.3f;
                        move.WaitHit = 1f;
                    }

                    break;
                // Defensive moves set only cost, DurationMove and TimeHit, so DamagePerHit,
                // HitCount and WaitHit stay 0. Dodge costs 1, its DurationMove stays between 0.77
                // and 0.83 for every named bird type, and TimeHit is 0.1 everywhere.
                case Enumerators.MoveType.Dodge:
                    move.EnergyCost = 1;


                    move.type = Enumerators.MoveType.Dodge;
                    switch (bType)
                    {
                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 0.82f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 0.77f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 0.82f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 0.83f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 0.83f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 0.81f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 0.83f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 0.82f;
                            move.TimeHit = 0.1f;
                            break;
                        default:
                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.1f;
                            break;
                    }
                    break;
                // Costs 3, with the same zero damage and hit count as Dodge. DurationMove stays
                // between 5.32 and 5.46 for the named bird types, and TimeHit is 0.1 throughout.
                case Enumerators.MoveType.Shield:
                    move.EnergyCost = 3;

                    move.type = Enumerators.MoveType.Shield;
                    switch (bType)
                    {
                        case Enumerators.BirdType.SmallBird:
                            move.DurationMove = 5.35f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.MedBird:
                            move.DurationMove = 5.39f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.HugeBird:
                            move.DurationMove = 5.42f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss1:
                            move.DurationMove = 5.32f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss2:
                            move.DurationMove = 5.42f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss3:
                            move.DurationMove = 5.46f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss4:
                            move.DurationMove = 5.39f;
                            move.TimeHit = 0.1f;
                            break;
                        case Enumerators.BirdType.Boss5:
                            move.DurationMove = 5.42f;
                            move.TimeHit = 0.1f;
                            break;
                        default:
                            move.DurationMove = 4.35f;
                            move.TimeHit = 0.1f;
                            break;
                    }
                    break;
                default:
                    break;
            }

            // Every built move starts as BODY. FightProgramm.CalculateProgram copies the previous
            // target back after rebuilding, and callers that want HEAD set it afterwards.
            move.targetType = Enumerators.TargetType.BODY;

            return move;
        }

        /// <summary>
        /// Display label for a move type; any value without a case returns an empty string. The
        /// label is spelled GATLING while the enum member is GattlingGun, so a text search for one
        /// will not find the other.
        /// </summary>
        public static string GetNameByType(Enumerators.MoveType type)
        {
            switch (type)
            {
                case Enumerators.MoveType.MachineGun:
                    return "MACHINE GUN";
                case Enumerators.MoveType.GattlingGun:
                    return "GATLING GUN";
                case Enumerators.MoveType.Missiles:
                    return "MISSILES";
                case Enumerators.MoveType.Cannon:
                    return "CANNON";
                case Enumerators.MoveType.Melee:
                    return "MELEE";
                case Enumerators.MoveType.Special:
                    return "SPECIAL ATTACK";
                case Enumerators.MoveType.Dodge:
                    return "DODGE";
                case Enumerators.MoveType.Shield:
                    return "SHIELD";
                default:
                    return string.Empty;
            }
        }
    }
}
