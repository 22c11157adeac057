// Stand-in for the game's battle server: answers the ping.
using System;

public class BattleServer
{
    public void Accept(Conn conn)
    {
        conn.Run(OnPacket, c => { });
    }

    void OnPacket(Conn conn, int msgId, byte[] body)
    {
        switch (msgId)
        {
            case (int)eGameMessage.CMSG_PING:
                conn.Send(msgId, body);
                break;
            default:
                Console.WriteLine("[battle] message " + msgId + " (" + body.Length + " bytes)");
                break;
        }
    }
}
