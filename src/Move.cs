/*
 * Builds the fixed table of move definitions as a static list of value-type records, one per move
 * number. InitAllMoves must run before allMoves is read, because the list is null until then. Each
 * entry starts from shared defaults, a switch on the index overrides only the fields that differ,
 * and max PP is then set to match the starting PP. Because Move is a struct, an item read from the
 * list is a copy, so changing its pp leaves the stored entry unchanged.
 */
using System.Collections.Generic;

namespace DIGIEVO
{
	public struct Move
	{
		/// <summary>
		/// Number of entries built. The switch has cases for indices 0 through 21, so raising this
		/// count adds entries that keep the "UNKNOWN" name and all default values.
		/// </summary>
		public const int NUMBER_OF_MOVES = 22;
        /// <summary>
        /// Null until InitAllMoves runs, and each call replaces it with a new list.
        /// </summary>
        public static List<Move> allMoves;

		public string name;
        public string description;
		public Element element;
		public DamageType damageType;
		public int damage;
        public int expcost;
        public float dodgechance;
        public float variation;
        /// <summary>
        /// Set to the loop index, so a move's type always equals its position in allMoves; for
        /// example, allMoves[12].type is 12.
        /// </summary>
        public int type;
        public int pp;
        public int maxPP;
        public float rarity;
        public bool canLearn;


        public static void InitAllMoves()
        {
            // A fresh list on each call keeps a second initialization from appending a duplicate
            // set of moves.
            allMoves = new List<Move>();

            for (int i = 0; i < NUMBER_OF_MOVES; i++)
            {
                // Defaults shared by every move. Each case below overrides only what differs, so a
                // field a case leaves out keeps the value set here.
                Move m = new Move();
                m.name = "UNKNOWN";
                m.description = "";
                m.element = Element.NORMAL;
                m.damageType = DamageType.Physical;
                m.damage = 0;
                m.expcost = 50;
                m.dodgechance = 0.1f;
                m.variation = 0.3f;
                m.type = i;
                // This default has no effect, because maxPP is overwritten from pp after the
                // switch.
                m.maxPP = 5;
                m.pp = 5;
                m.rarity = 0.5f;
                m.canLearn = true;

                switch (i)
                {
                    // WAIT keeps the default pp of 5 and damage 0, and its zero dodge chance
                    // differs from the 0.1 default.
                    case 0: m.name = "WAIT"; m.damageType = DamageType.None; m.dodgechance = 0; m.description = "Do nothing for one turn."; break;
                    // TACKLE is the only move with pp 10, so its maxPP also becomes 10.
                    case 1: m.name = "TACKLE"; m.damage = 100; m.description = "A basic attack. Deals average damage."; m.pp = 10; break;
                    case 2: m.name = "FIRE"; m.damage = 100; m.damageType = DamageType.Special;
                        m.element = Element.FIRE; m.description = "A FIRE-element attack that deals average damage."; m.pp = 3; break;
                    case 3: m.name = "WATER"; m.damage = 100; m.damageType = DamageType.Special;
                        m.element = Element.WATER; m.description = "A WATER-element attack that deals average damage."; m.pp = 3; break;
                    case 4: m.name = "GRASS"; m.damage = 100; m.damageType = DamageType.Special;
                        m.element = Element.GRASS; m.description = "A GRASS-element attack that deals average damage."; m.pp = 3; break;
                    case 5: m.name = "LIGHT"; m.damage = 100; m.damageType = DamageType.Special;
                        m.element = Element.LIGHT; m.description = "A LIGHT-element attack that deals average damage."; m.pp = 3; break;
                    case 6: m.name = "DARK"; m.damage = 100; m.damageType = DamageType.Special;
                        m.element = Element.DARK; m.description = "A DARK-element attack that deals average damage."; m.pp = 3; break;
                    // Only the variation differs from a plain attack: 1.8 against the 0.3 default.
                    // The expcost of 50 repeats the default.
                    case 7: m.name = "FLAIL"; m.damage = 100; m.variation = 1.8f; m.expcost = 50; m.description = "Flail wildly. Damage varies strongly."; m.pp = 3; break;
                    case 8: m.name = "HEAL"; m.damage = 0; m.damageType = DamageType.None; m.expcost = 100; m.pp = 1; m.rarity = 0.25f;
                        m.element = Element.LIGHT; m.description = "Fully heals the user's HP."; break;
                    case 9: m.name = "DISABLE"; m.damage = 0; m.damageType = DamageType.None; m.expcost = 100; m.pp = 1; m.rarity = 0.25f;
                        m.element = Element.DARK; m.description = "Disables one of the enemy's moves, chosen at random."; break;
                    // FOCUS sets no description or pp, so it keeps an empty description and 5 PP.
                    // With canLearn false, it is one of two moves marked unlearnable.
                    case 10: m.name = "FOCUS"; m.damage = 0; m.dodgechance = 0; m.damageType = DamageType.None; m.canLearn = false; break;
                    case 11: m.name = "BARRIER"; m.damage = 0; m.damageType = DamageType.None; m.element = Element.LIGHT; m.description = "Prevents all damage of the next attack.";
                        m.pp = 3; m.rarity = 0.4f; m.expcost = 100; break;
                    case 12:
                        m.name = "INFERNO"; m.damage = 250; m.damageType = DamageType.Special; m.element = Element.FIRE;
                        m.description = "Waits a turn, then does massive FIRE damage."; m.pp = 2; m.rarity = 0.3f; m.expcost = 150;
                        break;
                    case 13:
                        m.name = "FLOOD"; m.damage = 250; m.damageType = DamageType.Special; m.element = Element.WATER;
                        m.description = "Waits a turn, then does massive WATER damage."; m.pp = 2; m.rarity = 0.3f; m.expcost = 150;
                        break;
                    case 14:
                        m.name = "HURRICANE"; m.damage = 250; m.damageType = DamageType.Special; m.element = Element.GRASS;
                        m.description = "Waits a turn, then does massive GRASS damage."; m.pp = 2; m.rarity = 0.3f; m.expcost = 150;
                        break;
                    // Unlike cases 12 to 14, this heavy attack is Physical and NORMAL rather than
                    // Special and elemental.
                    case 15: 
                        m.name = "EARTHQUAKE"; m.damage = 250; m.damageType = DamageType.Physical; m.element = Element.NORMAL;
                        m.description = "Waits a turn, then does massive physical damage."; m.pp = 2; m.rarity = 0.3f; m.expcost = 150;
                        break;
                    case 16: m.name = "FIRE PUNCH"; m.damage = 100; m.damageType = DamageType.Physical; m.element = Element.FIRE;
                        m.description = "A punch powered by FIRE."; m.pp = 3; break;
                    case 17: m.name = "WATER PUNCH"; m.damage = 100; m.damageType = DamageType.Physical; m.element = Element.WATER;
                        m.description = "A punch powered by WATER."; m.pp = 3; break;
                    case 18: m.name = "LEAF PUNCH"; m.damage = 100; m.damageType = DamageType.Physical; m.element = Element.GRASS;
                        m.description = "A punch powered by GRASS."; m.pp = 3; break;
                    case 19: m.name = "HOLY PUNCH"; m.damage = 100; m.damageType = DamageType.Physical; m.element = Element.LIGHT;
                        m.description = "A punch powered by LIGHT."; m.pp = 3; break;
                    case 20: m.name = "SHADOW PUNCH"; m.damage = 100; m.damageType = DamageType.Physical; m.element = Element.DARK;
                        m.description = "A punch powered by DARK."; m.pp = 3; break;
                    // With damage 80, this is the only attacking move below 100. It also has zero
                    // dodge chance and canLearn false.
                    case 21: m.name = "CERTAIN STRIKE"; m.damage = 80; m.damageType = DamageType.Physical; m.element = Element.NORMAL;
                        m.dodgechance = 0; m.description = "An attack that can never be dodged."; m.pp = 3; m.canLearn = false; break;
                }

                // Cases set only pp, so copying it here keeps both values equal at start. For
                // example, FIRE sets pp to 3, giving maxPP 3 instead of the default 5, while WAIT
                // and FOCUS keep 5.
                m.maxPP = m.pp;

                // Entries are appended in index order, which keeps list position and type in step.
                allMoves.Add(m);
            }
        }
    }
}
