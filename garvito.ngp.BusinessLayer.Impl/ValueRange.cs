/*
 * Immutable pair of integer bounds; the constructor does not check that min ≤ max.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    internal class ValueRange
    {
        public ValueRange(int min, int max)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; private set; }

        public int Max { get; private set; }
    }
}
