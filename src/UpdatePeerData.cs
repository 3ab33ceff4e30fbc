/*
 * Serializable update carrying a type code and the list of users concerned.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpdatePeerData
{
    public int type;
    public List<UserData> users;
}
