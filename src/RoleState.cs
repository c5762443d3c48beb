/// <summary>
/// What a role in the world is doing.
/// </summary>
public enum RoleState
{
    Idle = 0,
    Move = 1,
    Fight = 2,
    Death = 3,
}
