/// <summary>
/// The stat that an item's stat buff (Buff_16) changes, read from the buff row's "param3".
/// </summary>
public enum eModulusType
{
    AttackRatio = 1,
    BeAttackedRatio = 2,
    DodgeRatio = 3,
    CritialRatio = 4,
    Speed = 5,
    MP = 6,
}
