/// <summary>
/// Kind of buff; the number is the "type" column of buff_configs.
/// </summary>
public enum BuffType
{
    Other = 0,
}
