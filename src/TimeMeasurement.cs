/// <summary>
/// Units of the world calendar; the numbers are the rows of time_value (named by "id").
/// </summary>
public enum TimeMeasurement
{
    Hour = 1,
    Day = 2,
    Month = 3,
    Year = 4,
    Century = 5,
    KalpaYin = 6,
    KalpaYang = 7,
    Max = 8,
}
