/// <summary>
/// Battle-server message ids used as plain ints (battle server to client).
/// </summary>
public static class eBattleMsg
{
    public const int ESCAPE_MATCH_COMPLETE = 153;
}
