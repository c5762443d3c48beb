/// <summary>
/// Race of a role: 0 is none (a role without one draws 1..5 at random, Role.RandomRace), 1..5
/// are the rows of racetype_configs.
/// </summary>
public enum RaceType
{
    None = 0,
    Ren = 1,
    Yao = 2,
    Mo = 3,
    Gui = 4,
    Xian = 5,
}
