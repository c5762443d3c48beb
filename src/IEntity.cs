/// <summary>
/// Anything with an identity in the game world. Role data (race, mode, quality...) is on IRole.
/// </summary>
public interface IEntity
{
    long ID { get; }
    string Name { get; }
    string Icon { get; }
    string Desc { get; }
    long Level { get; }
}
