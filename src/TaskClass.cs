/// <summary>
/// Which TaskAgent runs a task, read by name from the task table's "class": Normal is done by
/// talking (TaskManager.Over), BodyLevel by the body level, ConstructionCount by repairs.
/// </summary>
public enum TaskClass
{
    Normal,
    BodyLevel,
    ConstructionCount,
    Max,
}
