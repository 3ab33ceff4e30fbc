/*
 * Serializable holder for an int userId, four strings and an int type.
 */
using System;

[Serializable]
public class feedbackRequest
{
    public int userId;
    public string clientVersion;
    public string platform;
    public string model;
    public string content;
    public int type;
}
