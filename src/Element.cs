/*
 * Defines two enums: damage categories, including None, and six elemental types.
 */
namespace DIGIEVO
{
    public enum DamageType
    {
        Physical,
        Special,
        None
    }

    public enum Element
    {
        NORMAL, FIRE, WATER, GRASS, LIGHT, DARK
    }
}
