/*
 * Wraps one IPv4 UDP socket with two background threads and two locked queues, so callers never
 * block on the network. Send copies the data into a packet on the send queue, and SendThread
 * drains that queue in order with SendTo. In server mode RecvThread also blocks on ReceiveFrom and
 * appends each datagram to the receive queue, which callers poll with GetPacket. Close releases
 * both threads, closes the socket and empties both queues, and any socket error in Send or either
 * thread calls Close.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class UDPSocket
{
	public class tagPacket
	{
		public IPEndPoint m_Remote = null;
		public byte[] m_Buff = null;
	}
	
	private Socket m_Socket;
	private byte[] m_RecvBuff = new byte[65535]; // Send takes up to 65535 bytes, so any datagram fits whole
	private List<tagPacket> m_listRecvPacket = new List<tagPacket>();
	private List<tagPacket> m_listSendPacket = new List<tagPacket>();
	private object m_objRecvLock = new object();
	private object m_objSendLock = new object();
	private Thread m_hSendThread = null;
	private Thread m_hRecvThread = null;
	
	private int mProt = -1;//设置开启的端口，为-1表示不设置
		
	private int m_nPort = -1;
	private List<string> m_listLastErrMsg = new List<string>();
	
	~UDPSocket()
	{
		Close();
	}
	
	public List<string> GetLastErrMsg()
	{
		return m_listLastErrMsg;
	}
	
	private void MsgError(string msg)
	{
		m_listLastErrMsg.Add(msg);
		UnityEngine.Debug.LogError(msg);
	}
	
	private void MsgDebug(string msg)
	{
		UnityEngine.Debug.Log(msg);
	}
	
	/// <summary>
	/// Removes and returns the oldest received packet, first in first out, or null when the queue
	/// is empty, so callers poll it.
	/// </summary>
	public tagPacket GetPacket()
	{
		tagPacket packet = null;
		lock (m_objRecvLock)
		{
			if (m_listRecvPacket.Count > 0)
			{
				packet = m_listRecvPacket[0];
				m_listRecvPacket.RemoveAt(0);
			}
		}
		return packet;
	}
	
	public void Send(string strHost, int nPort, byte[] pBuff, int nBufLen)
	{
		// The cast keeps only the low 16 bits, so a length of 70000 becomes 4464 and 65536 becomes
		// 0, which sends nothing.
		Send(strHost, nPort, pBuff, (ushort)nBufLen);
	}
	
	public void Send(string strHost, int nPort, byte[] pBuff, ushort nBufLen)
	{
		try
		{
			// The length is unsigned, so this only skips a zero-length send.
			if (nBufLen <= 0)
			{
				return;
			}
			// The bytes are copied here, so the caller may reuse pBuff as soon as Send returns.
			byte[] buff = new byte[nBufLen];
			Buffer.BlockCopy(pBuff, 0, buff, 0, nBufLen);
			tagPacket packet = new tagPacket();
			// IPAddress.Parse takes only a numeric address, not a host name; a parse failure lands
			// in the catch below and closes the whole socket.
			packet.m_Remote = new IPEndPoint(IPAddress.Parse(strHost), nPort);
			packet.m_Buff = buff;
			lock (m_objSendLock)
			{
				m_listSendPacket.Add(packet);
			}
		}
		catch (Exception e)
		{
			MsgError(e.Message);
			Close();
		}
	}
	
	public bool StartServer(int nPort)
	{
		if (m_Socket != null)
		{
			Close();
		}

		try
		{
			m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_nPort = nPort;
			IPEndPoint lep = new IPEndPoint(IPAddress.Any, m_nPort);
			m_Socket.Bind(lep);
		}
		catch (Exception e)
		{
			MsgError(e.Message);
			Close();
			return false;
		}

		m_hSendThread = new Thread(SendThread);
		m_hSendThread.Priority = ThreadPriority.Highest;
		m_hRecvThread = new Thread(RecvThread);
		m_hRecvThread.Priority = ThreadPriority.Highest;
		m_hSendThread.Start();
		m_hRecvThread.Start();

		// The error list is cleared only on success, so messages from a failed start stay readable
		// through GetLastErrMsg.
		m_listLastErrMsg.Clear();
		return true;
	}
	
	public bool StartClient()
	{
		if (m_Socket != null)
		{
			Close();
		}

		// No local port is bound and no receive thread is started, so in client mode GetPacket
		// only ever returns null.
		m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );

		m_hSendThread = new Thread( SendThread );
		m_hSendThread.Priority = ThreadPriority.Highest;
		m_hSendThread.Start();
					
		m_listLastErrMsg.Clear();
		
		return true;
		
	}
	
	public void Close()
	{
		// .NET has no Thread.Abort: the receive thread ends when its socket closes, the send
		// thread when it is no longer m_hSendThread. Both are let go before the socket closes, so
		// a thread woken by this Close does not close a socket started after it.
		m_hSendThread = null;
		m_hRecvThread = null;

		if (m_Socket != null)
		{
			if (m_Socket.Connected)
			{
				m_Socket.Shutdown(SocketShutdown.Both);
			}
			
			m_Socket.Close();
			m_Socket = null;
		}

		lock (m_objRecvLock)
		{
			m_listRecvPacket.Clear();
		}
		lock (m_objSendLock)
		{
			m_listSendPacket.Clear();
		}
	}

	public bool IsOpen()
	{
		// A UDP socket here is never connected, so it is open while it exists.
		if (m_Socket == null)
		{
			return false;
		}

		return true;
	}

	private void RecvThread()
	{
		try
		{
			while (true)
			{
				EndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
				// Blocks until a datagram arrives; the only exit from this loop is the exception
				// thrown once Close closes the socket.
				int nBufLen = m_Socket.ReceiveFrom(m_RecvBuff, ref endpoint);
				
				// m_RecvBuff is reused on the next pass, so each datagram gets its own
				// exact-length copy.
				byte[] buff = new byte[nBufLen];
				Buffer.BlockCopy(m_RecvBuff, 0, buff, 0, nBufLen);

				tagPacket packet = new tagPacket();
				packet.m_Remote = endpoint as IPEndPoint;
				packet.m_Buff = buff;
				
				lock (m_objRecvLock)
				{
					m_listRecvPacket.Add(packet);
				}
			}
		}
		catch (Exception e)
		{
			MsgError(e.Message);
			// After Close has run, m_hRecvThread no longer points at this thread, so a socket
			// opened by a later start is left alone.
			if (m_hRecvThread == Thread.CurrentThread)
			{
				Close();
			}
		}
	}
	
	private void SendThread()
	{
		while (m_hSendThread == Thread.CurrentThread)
		{
			tagPacket packet = null;
			lock (m_objSendLock)
			{
				if (m_listSendPacket.Count > 0)
				{
					packet = m_listSendPacket[0];
					m_listSendPacket.RemoveAt(0);
				}
			}

			if (packet == null)
			{
				// Polls the queue every millisecond; this check also lets the loop see within
				// about that time that Close has released the thread.
				Thread.Sleep(1);
				continue;
			}


			try
			{
				int nBufLen = m_Socket.SendTo(packet.m_Buff, packet.m_Remote);
				
				if (nBufLen <= 0)
				{
					MsgError("Close() because m_Socket.SendTp <= 0");
					Close();
					return;
				}
			}
			catch (Exception e)
			{
				MsgError(e.Message);
				if (m_hSendThread == Thread.CurrentThread)
				{
					Close();
				}
				return;
			}
		}
	}
	
	public string getSocketIp()
	{
	  IPEndPoint IP;
	  
	  try
	  {
		   if( IsOpen() )
		   {
		   		
		  	  	// On failure, such as a null end point making IP.Address throw, the empty catch
		  	  	// leads to the null return below.
		  	  	IP = m_Socket.RemoteEndPoint as IPEndPoint;
			  	return IP.Address.ToString();
		   }
		
	  }
	  catch( System.Exception )
	  {
	  }
		
		return null;
	}
	
	public string getSocketPort()
	{
	   IPEndPoint IP;
	  
	   try
	   {
		 	 if( IsOpen() )
		   	{
			  	IP = m_Socket.RemoteEndPoint as IPEndPoint;
			  	return IP.Port.ToString();
		    }		  
	   }
	   catch(System.Exception)
	   {
	   }
	   
	   return null;
	}
}
