/// <summary>
/// A task's state; the task table and the save hold it as its number (0 None ... 7 ERR).
/// </summary>
public enum TaskState
{
    None = 0,
    CanAccept = 1,
    Begin = 2,
    Waiting = 3,
    Finish = 4,
    Failed = 5,
    Over = 6,
    ERR = 7,
    Max = 8,
}
