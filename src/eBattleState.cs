/// <summary>
/// Where the local player is in a battle: room matched, round started, or watching another fish.
/// </summary>
public enum eBattleState
{
    MATCH_COMPLETE,
    START_GAME,
    WATCH_GAME,
}
