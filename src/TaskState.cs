/// <summary>
/// State of a task; saved as its number.
/// </summary>
public enum TaskState
{
    None = 0,
    CanAccept = 1,
    Begin = 2,
    Waiting = 3,
    Finish = 4,
    Over = 5,
    Failed = 6,
    ERR = 7,
    Max = 8,
}
