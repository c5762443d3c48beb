/// <summary>
/// Body states a role has.
/// </summary>
public enum RoleBodyState
{
    Death = 0,
}
