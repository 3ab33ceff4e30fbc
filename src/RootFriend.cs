/*
 * Serializable wrapper holding the friends list as UserData records.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootFriend
{
    public List<UserData> friends;
}
