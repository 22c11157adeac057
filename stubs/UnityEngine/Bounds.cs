// Stand-in for UnityEngine.Bounds: an axis-aligned box.
namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        /// <summary>
        /// Read-only here; Unity's extents also has a setter.
        /// </summary>
        public Vector3 extents { get { return size * 0.5f; } }
    }
}
