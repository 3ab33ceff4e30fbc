/*
 * Serializable holder for one string, msgIds, kept as a single string.
 */
using System;

[Serializable]
public class deleteMessRequest
{
    public string msgIds;
}
