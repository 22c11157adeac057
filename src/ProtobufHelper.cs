/*
 * Converts message objects to and from protobuf-net byte arrays through in-memory streams.
 * Deserialization failures are logged and yield default(T). Serialization errors propagate to the
 * caller.
 */
using ProtoBuf;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 协议结构体序列化辅助类
/// </summary>
public class ProtobufHelper
{
    public ProtobufHelper() { }

    /// <summary>
    /// 将收到的消息反系列化成对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="MsgData"></param>
    /// <returns></returns>
	public static T DeSerialize<T>(byte[] MsgData)
	{
		// This call sits outside the try, so a T without a parameterless constructor throws here
		// instead of being logged.
		T t = Activator.CreateInstance<T>();
		try {		
			using (MemoryStream pStream = new MemoryStream(MsgData)) {
				t = Serializer.Deserialize<T> (pStream);
            }
        }
        catch (Exception) {
            // A null MsgData also ends up here because MemoryStream rejects null, and the log then
            // reports a size of 0.
            t = default(T);
			Debug.LogError("DeSerialize catch exception, Response Type:" + typeof(T) + ",message data size:" + (MsgData!=null ? MsgData.Length : 0));			
        }		
        return t;
	}

    /// <summary>
    /// 将消息序列化为二进制的方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="ProtoStruct"></param>
    /// <returns></returns>
	public static byte[] Serialize<T>(T ProtoStruct)
    {
		byte[] bytes = null;
        using (MemoryStream memory = new MemoryStream())
        {
            Serializer.Serialize<T>(memory, ProtoStruct);
            bytes = memory.ToArray();
        }
        return bytes;
    }
}
