/// <summary>
/// Battle-royale tip on the lobby: UIChooseRole.SetEscapeTip(int) maps a server invite (a
/// positive value) to 0, which shows the tip.
/// </summary>
public enum eEscapeTip
{
    Match = 0,
    StartGame = 1,
}
