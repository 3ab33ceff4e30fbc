/*
 * A serializable user account and profile: identity, gold and koin balances stored as long,
 * contact details, avatar, owner flag and UserProperties.
 */
using System;

[Serializable]
public class UserData
{
    public int id;
    public string userName;
    public string password;
    public string displayName;
    public long gold;
    public long koin;
    public string passport;
    public string mobile;
    public string avatar;
    public int allLevel;
    public bool owner;
    public string faceBookId;
    public int gender;
    public bool online;
    public UserProperties properties;
    public int remainCardCount;
}
