/*
 * Serializable holder for two int fields, status and page; no logic.
 */
using System;

[Serializable]
public class getMessageRequest
{
    public int status;
    public int page;
}
