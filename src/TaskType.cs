/// <summary>
/// Main or branch task; named in the task table.
/// </summary>
public enum TaskType
{
    Main = 0,
    Branch = 1,
    Max = 2,
}
