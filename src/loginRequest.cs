/*
 * Serializable holder for four string fields: username, password, fbId and fbToken.
 */
using System;

[Serializable]
public class loginRequest
{
    public string username;
    public string password;
    public string fbId;
    public string fbToken;
}
