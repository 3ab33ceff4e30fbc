/// <summary>
/// Message kinds: 0 is normal and 1 is claimable; NORMAL is also the default value.
/// </summary>
public enum MessageType
{
    NORMAL = 0,
    CLAIMABLE = 1
}
