/// <summary>
/// MAUBINH turn kinds with implicit codes, from NONE as 0 up to TPS as 9.
/// </summary>
public enum MAUBINH_TurnKind
{
    NONE,
    MT,
    D,
    HD,
    SC,
    S,
    T,
    CL,
    TQ,
    TPS
}
