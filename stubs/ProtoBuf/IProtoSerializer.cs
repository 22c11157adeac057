// Stand-in for protobuf-net's internal IProtoSerializer (internal in the NuGet package): only the
// members that the serializer copies under src/ProtoBuf/Serializers use.
namespace ProtoBuf.Serializers
{
    internal interface IProtoSerializer
    {
        System.Type ExpectedType { get; }
        bool RequiresOldValue { get; }
        bool ReturnsValue { get; }
        void Write(object value, ProtoWriter dest);
        object Read(object value, ProtoReader source);
    }
}
