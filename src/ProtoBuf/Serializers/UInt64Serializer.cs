/*
 * Adapts 64-bit unsigned values to protobuf-net's IProtoSerializer contract through
 * ProtoReader.ReadUInt64 and ProtoWriter.WriteUInt64; the constructor keeps nothing from the
 * model.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    // Serializes/Deserializes a System.UInt64 and outputs a System.UInt64
    internal sealed class UInt64Serializer : IProtoSerializer
    {
        private static readonly System.Type expectedType = typeof(UInt64);

        public System.Type ExpectedType { get { return expectedType; } }

        /// <summary>
        /// Read discards its value argument, so callers need not supply an old value and use the
        /// returned box instead.
        /// </summary>
        bool IProtoSerializer.RequiresOldValue { get { return false; } }
        bool IProtoSerializer.ReturnsValue { get { return true; } }

        public UInt64Serializer(ProtoBuf.Meta.TypeModel model)
        { }

        public object Read(object value, ProtoBuf.ProtoReader source)
        {
            return source.ReadUInt64();
        }

        public void Write(object value, ProtoBuf.ProtoWriter dest)
        {
            // Only a boxed UInt64 unboxes here; any other boxed numeric type throws
            // InvalidCastException.
            ProtoWriter.WriteUInt64((UInt64)value, dest);
        }

    }
}
