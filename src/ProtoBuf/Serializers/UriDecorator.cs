using System;
using ProtoBuf.Meta;
namespace ProtoBuf.Serializers
{
#if PLAIN_CLI
#else
    sealed class UriDecorator : ProtoDecoratorBase
    {
        private static readonly System.Type expectedType = typeof(System.Uri);
        public UriDecorator(ProtoBuf.Meta.TypeModel model, IProtoSerializer tail)
            : base(tail)
        {
        }

        public override System.Type ExpectedType { get { return expectedType; } }
        public override bool RequiresOldValue { get { return false; } }
        public override bool ReturnsValue { get { return true; } }

        public override void Write(object value, ProtoBuf.ProtoWriter dest)
        {
            Tail.Write(((System.Uri)value).AbsoluteUri, dest);
        }

        public override object Read(object value, ProtoBuf.ProtoReader source)
        {
            string s = (string)Tail.Read(null, source);
            return s.Length == 0 ? null : new System.Uri(s);
        }

    }
#endif    
}
