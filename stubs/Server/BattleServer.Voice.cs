// Stand-in for the game's battle server: voice chat. UIBattle_Voice's message 1540 (speaker, clip
// chunks, last chunk) goes as sent to the other players of the sender's room; the sender shows and
// plays its own clip itself.
public partial class BattleServer
{
    partial void InitVoice()
    {
        m_Handlers[1540] = (player, body) =>
        {
            if (player.m_Room != null)
                SendRoom(player.m_Room, 1540, body, player);
        };
    }
}
