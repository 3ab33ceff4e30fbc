/// <summary>
/// Chat entry kinds numbered from 1: plain chat is 1 and emotion is 2.
/// </summary>
public enum CHATTYPE
{
    CHAT = 1,
    EMOTION = 2
}
