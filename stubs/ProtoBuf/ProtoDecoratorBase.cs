// Stand-in for protobuf-net's internal ProtoDecoratorBase (internal in the NuGet package): a
// serializer that wraps another one, as the UriDecorator copy uses it.
namespace ProtoBuf.Serializers
{
    internal abstract class ProtoDecoratorBase : IProtoSerializer
    {
        protected readonly IProtoSerializer Tail;

        protected ProtoDecoratorBase(IProtoSerializer tail)
        {
            Tail = tail;
        }

        public abstract System.Type ExpectedType { get; }
        public abstract bool RequiresOldValue { get; }
        public abstract bool ReturnsValue { get; }
        public abstract void Write(object value, ProtoWriter dest);
        public abstract object Read(object value, ProtoReader source);
    }
}
