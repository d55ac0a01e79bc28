/*
 * A plain value type that bundles the floats _u and _s with the int _segment, all three set
 * together by its constructor.
 */
namespace Aether
{
    public struct ArcLengthEntry
    {
        public float _u;
        public float _s;
        public int _segment;

        public ArcLengthEntry(float u, float s, int segment)     // Constructor 
        {
            _u = u;
            _s = s;
            _segment = segment;
        }
    }
}
