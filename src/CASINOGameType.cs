/// <summary>
/// Serializable casino game kinds; by declaration order, XOCDIA is 0 and BAUCUA is 1.
/// </summary>
[System.Serializable]
public enum CASINOGameType
{
    XOCDIA,
    BAUCUA,
}
