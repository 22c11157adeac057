using System;

/// <summary>
/// One server address as message 180 carries it: a 16-byte ASCII IP, an Int16 port and an 80-byte
/// key.
/// </summary>
public struct tagServerData
{
    public string ip;
    public Int16 port;
    public byte[] key;
}
