/*
 * Serializable pair of an int sessionid and a UserData under desc.
 */
using System;

[Serializable]
public class RootUserData
{
    public int sessionid;
    public UserData desc;
}
