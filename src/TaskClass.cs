/// <summary>
/// What a task checks (its Task* class); named in the task table; Max is none.
/// </summary>
public enum TaskClass
{
    BodyLevel = 0,
    ConstructionCount = 1,
    Max = 2,
}
