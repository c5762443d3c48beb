/// <summary>
/// Crit level of a practice tap (PracticeAgent.CritType): 0 none, 1..3 stronger crits.
/// </summary>
public enum PracticeCritType
{
    None = 0,
    Blue1 = 1,
    Blue2 = 2,
    Blue3 = 3,
}
