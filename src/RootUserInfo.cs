/*
 * Holds a user's data with passport, mobile number and friend flag.
 */
using System;

[Serializable]
public class RootUserInfo
{
    public UserData user;
    public string passport;
    public string mobile;
    public bool isFriend;
}
