/*
 * Computes a property id as startId plus offset times offsetMultiplier plus orderId; for example,
 * start 1000, offset 10, multiplier 3 and order 2 give 1032.
 */
namespace Configuration.Generator.Utilities
{
    public static class PropertyIdCalulator
    {
        public static int CalculatePropertyId(int orderId, int offsetMultiplier, int startId, int offset)
        {
            return startId + offset * offsetMultiplier + orderId;
        }
    }
}
