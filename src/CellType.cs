/// <summary>
/// What a board cell holds: energy, or one of the suit's systems.
/// </summary>
public enum CellType
{
    ENERGY,
    LEFT,
    RIGHT,
    GUN,
    JUMP,
    GRENADE,
    REPAIR,
    DASH,
    SHIELD
}
