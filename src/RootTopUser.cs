/*
 * Serializable record: the topUsers list plus a separate myPosition entry.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootTopUser
{
    public List<TopUserItem> topUsers;
    public TopUserItem myPosition;
}
