/*
 * Combines field hash codes into one (DeviceKey.GetHashCode uses it); no file declared it.
 */
internal static class HashCodeUtilityBl
{
    public const int SEED = 17;

    public static int Hash(int seed, object value)
    {
        unchecked { return seed * 31 + (value == null ? 0 : value.GetHashCode()); }
    }
}
