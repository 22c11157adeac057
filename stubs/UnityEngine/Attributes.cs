// Stand-in for UnityEngine's inspector attributes.
namespace UnityEngine
{
    /// <summary>Makes a private field serialized, so Instantiate copies it.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class HeaderAttribute : System.Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }
}
