/*
 * Serializable holder for two string fields, oldPassword and newPassword; no logic.
 */
using System;

[Serializable]
public class changepassRequest
{
    public string oldPassword;
    public string newPassword;
}
