/// <summary>
/// The buff table's "type" numbers; Charactor2D.AddBuff maps type N to the class Buff_N (type 1 to
/// Buff_Nothing).
/// </summary>
public enum BuffType
{
    BT_MoveSpeed = 1,
    BT_SpeedUp = 2,
    BT_MoveSpeedDown = 3,
    BT_ATKUp = 4,
    BT_Protected = 5,
    BT_Dizziness = 6,
    BT_GodHand = 7,
    BT_LabaStandingAttack = 8,
    BT_BeAttacked = 9,
    BT_Penetrate = 10,
    BT_Silent = 11,
    BT_ForbidingRun = 12,
    BT_SpeedDownUpRatio = 13,
    BT_GoingCrazy = 14,
    BT_Bloodsucking = 15,
    BT_Invincibility = 16,
    BT_CritialRatio = 23,
}
