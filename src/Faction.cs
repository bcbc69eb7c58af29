/// <summary>
/// Team of a lobby player or spawn set; Spectator is the default value.
/// </summary>
public enum Faction
{
    Spectator,
    Human,
    Robot
}
