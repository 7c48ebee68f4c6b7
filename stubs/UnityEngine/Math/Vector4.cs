// Stand-in for Unity: UnityEngine.Vector4.
namespace UnityEngine
{
    public struct Vector4
    {
        /// <summary>
        /// Unity makes these fields public.
        /// </summary>
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }
}
