/*
 * Serializable set of four counts: countAchi, countTask, countCons and countMsg.
 */
using System;

[Serializable]
public class UserMessageCount
{
    public int countAchi;
    public int countTask;
    public int countCons;
    public int countMsg;
}
