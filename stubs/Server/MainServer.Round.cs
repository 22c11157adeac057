// Stand-in for the game's main server, round part: the season stars a round's result gives, with
// SMSG_GAME_OVER_WORLD_RANK and the world weight share. The client tells the main server nothing at
// the end of a round, so the battle server hands each player's result on in-process. The GUID travels
// on the main connection only: the account is the known player (known from its main connection's connect,
// or from the GUID it sent) whose main connection comes from the same address as the battle connection.
using System.Net;

public partial class MainServer
{
    /// <summary>Stars for a round: 2 for the first, 1 for the rest of the better half, none below.</summary>
    public static int StarsFor(int rank, int players)
    {
        return rank == 1 ? 2 : rank <= players / 2 ? 1 : 0;
    }

    /// <summary>
    /// For the player whose battle connection comes from the address: adds the stars of its rank among
    /// the players of its round and sends its new season rank (RankData: global rank, total stars, the
    /// stars added), then its weight share.
    /// </summary>
    public void OnRoundResult(IPAddress address, int rank, int players, int weight)
    {
        LobbyPlayer player;
        lock (m_Lock)
        {
            player = m_LobbyPlayers.Find(p => p.m_Conn != null && address != null && address.Equals((p.m_Conn.m_Client.Client?.RemoteEndPoint as IPEndPoint)?.Address));
            if (player == null)
                return;
            int stars = StarsFor(rank, players);
            player.m_nStars += stars;
            int place = 1 + m_LobbyPlayers.FindAll(p => p.m_nStars > player.m_nStars).Count;
            EatGameMsg.RankData data = RankData(player, place);
            data.addStarAmount = stars;
            player.m_Conn.Send((int)eGameMessage.SMSG_GAME_OVER_WORLD_RANK, ProtobufHelper.Serialize(data));
        }
        SendMassNumber(player.m_GUID, weight);
    }
}
