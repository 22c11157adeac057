/*
 * Adapts 32-bit unsigned values to protobuf-net's IProtoSerializer contract, passing reads to
 * ProtoReader.ReadUInt32 and writes to ProtoWriter.WriteUInt32; the model argument goes unused.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    // Serializes/Deserializes a System.UInt32 and outputs a System.UInt32
    internal sealed class UInt32Serializer : IProtoSerializer
    {
        private static readonly System.Type expectedType = typeof(UInt32);

        public System.Type ExpectedType { get { return expectedType; } }

        /// <summary>
        /// No old value is needed, since Read ignores its value argument and returns a fresh boxed
        /// UInt32.
        /// </summary>
        bool IProtoSerializer.RequiresOldValue { get { return false; } }
        bool IProtoSerializer.ReturnsValue { get { return true; } }

        public UInt32Serializer(ProtoBuf.Meta.TypeModel model)
        { }

        public object Read(object value, ProtoBuf.ProtoReader source)
        {
            return source.ReadUInt32();
        }

        public void Write(object value, ProtoBuf.ProtoWriter dest)
        {
            // Unboxing needs exactly a UInt32; a boxed int or long throws InvalidCastException.
            ProtoWriter.WriteUInt32((UInt32)value, dest);
        }

    }
}
