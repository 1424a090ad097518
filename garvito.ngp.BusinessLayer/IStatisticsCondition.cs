
/*
 * Condition data: a statistics point and item, a value, a delta and a Statistics.Trend.
 */
namespace garvito.ngp.BusinessLayer
{
    public interface IStatisticsCondition
    {
        string Point { get; set; }
        string Item { get; set; }
        double Value { get; set; }
        double Delta { get; set; }
        Statistics.Trend Trend { get; set; }
    }
}
