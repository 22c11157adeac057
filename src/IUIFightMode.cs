/// <summary>
/// The mode overlay of the battle screen (UIMeleeMode or UIEscapeMode) as UIBattle drives it.
/// </summary>
public interface IUIFightMode
{
    void OnStartGame();
    void ShowPollutiHurtEffect();
    void RefreshPlayerInfo(int weight, int killNum, int playerCount);
}
