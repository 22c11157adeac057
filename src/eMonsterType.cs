/// <summary>
/// Monster type ids beyond MonsterAI.typeId's 1 to 4 (plain, red name, surprise, ecstasy fish):
/// ice and fire monsters take no blood effect and give no hurt flash.
/// </summary>
public enum eMonsterType
{
    IceMonster = 5,
    FireMonster = 6,
}
