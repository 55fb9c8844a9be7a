/// <summary>
/// Lists tournament formats; None is zero, so it is the default value.
/// </summary>
public enum VELDAREXTournamentType
{
    None,
    SingleElimination,
    TripleElimination,
    BestOfTen
}
