using System.Collections.Generic;

namespace DIGIEVO
{
    /// <summary>
    /// Describes one trait preset: a name and description, an optional element override, and five
    /// stat factors (HP, ATK, SPC, DEF, AGI). Because Trait is a struct, allTraits holds copies.
    /// Editing a preset means reading an entry out, changing it and writing it back by index, since
    /// a field of allTraits[i] can't be assigned directly.
    /// </summary>
    public struct Trait
    {

        /// <summary>
        /// Sets how many presets InitAllTraits builds. The switch has a case for every index from 0
        /// to 31. If this is raised without adding cases, the extra entries keep the defaults:
        /// named "UNKNOWN", group None, all factors 1.
        /// </summary>
        public const int NUMBER_OF_TRAITS = 32;

        /// <summary>
        /// Group membership comes from the switch. Indices 0–5 are Nature, 6–11 are Body, and 12–31
        /// keep the default None.
        /// </summary>
        public enum TraitGroup : int
        {
            None = 0,
            Nature = 1,
            Body = 2
        }
        //stores all presets of traits. Access the presets with the trait's int "type".
        public static List<Trait> allTraits;

        /// <summary>
        /// Matches the entry's index in allTraits, because InitAllTraits sets type to the loop
        /// counter and appends in loop order. allTraits[5].type is 5.
        /// </summary>
        public int type;
        public TraitGroup group;
        public string name;
        /// <summary>
        /// No case overrides the defaults for expCost, canForget or rarity. Every preset gets
        /// expCost 100, canForget true and rarity 0.5.
        /// </summary>
        public int expCost;
        public bool canForget;
        public string description;
        public float rarity;
        /// <summary>
        /// Only when this is true is elementToChange read. For traits 6–31 elementToChange is left
        /// at its default value, and ApplyTrait ignores it because this flag stays false.
        /// </summary>
        public bool elementChange;
        public Element elementToChange;
        /// <summary>
        /// The five factors sit around 1, which the "does not affect STATS" preset uses for all
        /// five. In the descriptions, "+" pairs with 1.2 and "-" with 0.8. "++" pairs with 1.5,
        /// "+++" with 3, and "--" with 0.5 or 0.6.
        /// </summary>
        public float HPChange;
        public float ATKChange;
        public float SPCChange;
        public float DEFChange;
        public float AGIChange;

        /// <summary>
        /// Writes only the creature's element, and only for traits whose elementChange is set (the
        /// Nature group, 0–5). The stat factors are not read here, so a Body trait leaves the
        /// creature unchanged through this call.
        /// </summary>
        public void ApplyTrait(Creature creature)
        {
            if (elementChange)
                creature.element = elementToChange;
        }

        //fills the "allTraits" list with preset traits.
        public static void InitAllTraits()
        {
            // A fresh list replaces any earlier one. Calling this again rebuilds all presets from
            // scratch and drops any edits made to the old entries.
            allTraits = new List<Trait>();
            for (int i = 0; i < NUMBER_OF_TRAITS; i++)
            {
                // Each iteration first fills neutral defaults, then lets the switch override only
                // the fields that differ. Any field a case doesn't touch keeps the default below.
                Trait t = new Trait();
                t.type = i;
                t.group = TraitGroup.None;
                t.name = "UNKNOWN";
                t.description = "";
                t.elementChange = false;
                t.expCost = 100;
                t.canForget = true;
                // Factor 1 is the neutral value. Case 7 (ROUND BODY) sets no factors and is
                // described as not affecting stats.
                t.HPChange = 1;
                t.ATKChange = 1;
                t.SPCChange = 1;
                t.DEFChange = 1;
                t.AGIChange = 1;
                t.rarity = 0.5f;
                // The case number becomes the trait's type. Reordering or renumbering cases
                // changes which preset a stored type refers to.
                switch (i) // each case defines how each trait will look like (which trait it is)
                {
                    // Cases 0–5 are the Nature group. Each sets elementChange and picks one
                    // Element, leaving all stat factors at 1.
                    case 0:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: NORMAL";
                        t.elementChange = true;
                        t.elementToChange = Element.NORMAL;
                        t.description = "CREATURE's element is NORMAL.";
                        break;
                    case 1:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: FIRE";
                        t.elementChange = true;
                        t.elementToChange = Element.FIRE;
                        t.description = "CREATURE's element is FIRE.";
                        break;
                    case 2:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: WATER";
                        t.elementChange = true;
                        t.elementToChange = Element.WATER;
                        t.description = "CREATURE's element is WATER.";
                        break;
                    case 3:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: GRASS";
                        t.elementChange = true;
                        t.elementToChange = Element.GRASS;
                        t.description = "CREATURE's element is GRASS.";
                        break;
                    case 4:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: LIGHT";
                        t.elementChange = true;
                        t.elementToChange = Element.LIGHT;
                        t.description = "CREATURE's element is LIGHT.";
                        break;
                    case 5:
                        t.group = TraitGroup.Nature;
                        t.name = "NATURE: DARK";
                        t.elementChange = true;
                        t.elementToChange = Element.DARK;
                        t.description = "CREATURE's element is DARK.";
                        break;
                    // Cases 6–11 are the Body group and change several factors at once. For
                    // example, SMALL ROUND BODY scales ATK, DEF and HP by 0.8 and AGI by 1.5.
                    case 6:
                        t.group = TraitGroup.Body;
                        t.name = "SMALL ROUND BODY";
                        t.ATKChange = 0.8f;
                        t.DEFChange = 0.8f;
                        t.HPChange = 0.8f;
                        t.AGIChange = 1.5f;
                        t.description = "Small but agile body.\nAGI++   ATK-   DEF-   HP-";
                        break;
                    case 7:
                        t.group = TraitGroup.Body;
                        t.name = "ROUND BODY";
                        t.description = "Average body.\n(Does not affect STATS.)";
                        break;
                    case 8:
                        t.group = TraitGroup.Body;
                        t.name = "SMALL ARMORED BODY";
                        t.ATKChange = 0.8f;
                        t.DEFChange = 1.2f;
                        t.HPChange = 0.8f;
                        t.AGIChange = 1.2f;
                        t.description = "Hard and fast body. Slightly lacking in strength.\nDEF+   AGI+   HP-   ATK-";
                        break;
                    case 9:
                        t.group = TraitGroup.Body;
                        t.name = "ARMORED BODY";
                        t.DEFChange = 1.5f;
                        t.HPChange = 0.8f;
                        t.AGIChange = 0.8f;
                        t.description = "Hard and heavy body. Not very durable.\nDEF++   HP-   AGI-";
                        break;
                    case 10:
                        t.group = TraitGroup.Body;
                        t.name = "TINY BODY";
                        t.ATKChange = 0.5f;
                        t.DEFChange = 0.5f;
                        t.HPChange = 0.5f;
                        // The largest factor in the table: AGI tripled, while the other three
                        // non-SPC stats are halved.
                        t.AGIChange = 3;
                        t.description = "Weak but very agile body.\nAGI+++   ATK--   DEF--   HP--";
                        break;
                    case 11:
                        t.group = TraitGroup.Body;
                        t.name = "LARGE BODY";
                        t.ATKChange = 1.5f;
                        t.DEFChange = 0.8f;
                        t.HPChange = 1.5f;
                        t.AGIChange = 0.6f;
                        t.description = "Large, slow, strong body.\nATK++   HP++   DEF-   AGI--";
                        break;
                    // Cases 12–31 stay in group None. They cover every ordered pair of two
                    // different stats out of ATK, DEF, SPC, AGI and HP, raising the first to 1.2
                    // and lowering the second to 0.8. That is five stats times four others, 20
                    // traits. For example, case 12 gives ATK 1.2 and DEF 0.8.
                    case 12:
                        t.name = "AGGRESSIVE";
                        t.description = "ATK+   DEF-";
                        t.ATKChange = 1.2f;
                        t.DEFChange = 0.8f;
                        break;
                    case 13:
                        t.name = "PHYSICAL";
                        t.description = "ATK+   SPC-";
                        t.ATKChange = 1.2f;
                        t.SPCChange = 0.8f;
                        break;
                    case 14:
                        t.name = "MUSCLED";
                        t.description = "ATK+   AGI-";
                        t.ATKChange = 1.2f;
                        t.AGIChange = 0.8f;
                        break;
                    case 15:
                        t.name = "GLASS CANNON";
                        t.description = "ATK+   HP-";
                        t.ATKChange = 1.2f;
                        t.HPChange = 0.8f;
                        break;
                    case 16:
                        t.name = "DEFENSIVE";
                        // From here on, the descriptions separate the two stats with one space
                        // instead of three. The factors follow the same 1.2 / 0.8 pattern.
                        t.description = "DEF+ ATK-";
                        t.DEFChange = 1.2f;
                        t.ATKChange = 0.8f;
                        break;
                    case 17:
                        t.name = "NATURAL";
                        t.description = "DEF+ SPC-";
                        t.DEFChange = 1.2f;
                        t.SPCChange = 0.8f;
                        break;
                    case 18:
                        t.name = "ROCK SOLID";
                        t.description = "DEF+ AGI-";
                        t.DEFChange = 1.2f;
                        t.AGIChange = 0.8f;
                        break;
                    case 19:
                        t.name = "RESISTING";
                        t.description = "DEF+ HP-";
                        t.DEFChange = 1.2f;
                        t.HPChange = 0.8f;
                        break;
                    case 20:
                        t.name = "ELEMENTAL";
                        t.description = "SPC+ ATK-";
                        t.SPCChange = 1.2f;
                        t.ATKChange = 0.8f;
                        break;
                    case 21:
                        t.name = "MYSTIC";
                        t.description = "SPC+ DEF-";
                        t.SPCChange = 1.2f;
                        t.DEFChange = 0.8f;
                        break;
                    case 22:
                        t.name = "OTHERWORLDLY";
                        t.description = "SPC+ AGI-";
                        t.SPCChange = 1.2f;
                        t.AGIChange = 0.8f;
                        break;
                    case 23:
                        t.name = "MAGUS";
                        t.description = "SPC+ HP-";
                        t.SPCChange = 1.2f;
                        t.HPChange = 0.8f;
                        break;
                    case 24:
                        t.name = "QUICK";
                        t.description = "AGI+ ATK-";
                        t.AGIChange = 1.2f;
                        t.ATKChange = 0.8f;
                        break;
                    case 25:
                        t.name = "NIMBLE";
                        t.description = "AGI+ DEF-";
                        t.AGIChange = 1.2f;
                        t.DEFChange = 0.8f;
                        break;
                    case 26:
                        t.name = "AGILE";
                        t.description = "AGI+ SPC-";
                        t.AGIChange = 1.2f;
                        t.SPCChange = 0.8f;
                        break;
                    case 27:
                        t.name = "DODGER";
                        t.description = "AGI+ HP-";
                        t.AGIChange = 1.2f;
                        t.HPChange = 0.8f;
                        break;
                    case 28:
                        t.name = "PASSIVE";
                        t.description = "HP+ ATK-";
                        t.HPChange = 1.2f;
                        t.ATKChange = 0.8f;
                        break;
                    case 29:
                        t.name = "ENDURING";
                        t.description = "HP+ DEF-";
                        t.HPChange = 1.2f;
                        t.DEFChange = 0.8f;
                        break;
                    case 30:
                        t.name = "TOUGH";
                        t.description = "HP+ SPC-";
                        t.HPChange = 1.2f;
                        t.SPCChange = 0.8f;
                        break;
                    case 31:
                        t.name = "TANK";
                        t.description = "HP+ AGI-";
                        t.HPChange = 1.2f;
                        t.AGIChange = 0.8f;
                        break;
                }
                // Appending in loop order keeps the invariant allTraits[i].type == i that lookups
                // by type rely on.
                allTraits.Add(t);
            }
        }
    }

    /// <summary>
    /// Holds one shared, process-wide set of combat values, paired per side (host and join) plus a
    /// single playerOrder. Every field starts at -1.
    /// </summary>
    public static class PreDefinedCombatResults
    {
        /// <summary>
        /// Puts all 17 fields back to -1, the same value their initializers give. After Reset the
        /// class is in the same state as at startup. A field added to the class but not listed here
        /// would keep its last value across Reset calls.
        /// </summary>
        public static void Reset()
        {
            hostMove = -1;
            joinMove = -1;
            hostStored = -1;
            joinStored = -1;
            playerOrder = -1;
            hostPP = -1;
            joinPP = -1;
            hostFailure = -1;
            joinFailure = -1;
            hostMissed = -1;
            joinMissed = -1;
            hostDamage = -1;
            joinDamage = -1;
            hostDisabled = -1;
            joinDisabled = -1;
            hostRecover = -1;
            joinRecover = -1;
        }
        /// <summary>
        /// These static fields are shared by every caller. Any code that writes them affects all
        /// readers until the next Reset.
        /// </summary>
        public static int hostMove = -1;
        public static int joinMove = -1;
        public static int hostStored = -1;
        public static int joinStored = -1;
        /// <summary>
        /// The only field without a host/join pair. It is still cleared to -1 along with the rest.
        /// </summary>
        public static int playerOrder = -1;
        public static int hostPP = -1;
        public static int joinPP = -1;
        public static int hostFailure = -1;
        public static int joinFailure = -1;
        public static int hostMissed = -1;
        public static int joinMissed = -1;
        public static int hostDamage = -1;
        public static int joinDamage = -1;
        public static int hostDisabled = -1;
        public static int joinDisabled = -1;
        public static int hostRecover = -1;
        public static int joinRecover = -1;
    }
}
