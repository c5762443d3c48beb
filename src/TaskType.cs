/// <summary>
/// Main-line or side task, read by name from the task table's "type".
/// </summary>
public enum TaskType
{
    Main,
    Branch,
    Max,
}
