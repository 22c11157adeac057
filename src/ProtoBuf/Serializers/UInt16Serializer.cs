/*
 * Adapts 16-bit unsigned values to protobuf-net's IProtoSerializer contract by delegating to
 * ProtoReader.ReadUInt16 and ProtoWriter.WriteUInt16; the model argument is ignored.
 */
using System;
using ProtoBuf.Meta;

namespace ProtoBuf.Serializers
{
    // Serializes/Deserializes a System.UInt16 and outputs a System.UInt16
    internal class UInt16Serializer : IProtoSerializer
    {
        private static readonly System.Type expectedType = typeof(UInt16);

        public System.Type ExpectedType { get { return expectedType; } }

        /// <summary>
        /// Read never looks at the incoming value, so no old value is needed, and the returned box
        /// replaces it.
        /// </summary>
        bool IProtoSerializer.RequiresOldValue { get { return false; } }
        bool IProtoSerializer.ReturnsValue { get { return true; } }

        public UInt16Serializer(ProtoBuf.Meta.TypeModel model)
        {
        }

        public object Read(object value, ProtoBuf.ProtoReader source)
        {
            return source.ReadUInt16();
        }

        public void Write(object value, ProtoBuf.ProtoWriter dest)
        {
            // The value must be a boxed UInt16; a boxed int here throws InvalidCastException when
            // unboxed.
            ProtoWriter.WriteUInt16((UInt16)value, dest);
        }

    }
}
