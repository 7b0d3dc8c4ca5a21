/// <summary>
/// What Palo is doing; Moving comes first, so a new Palo starts by moving.
/// </summary>
public enum PaloState
{
    Moving,
    Attacking
}
