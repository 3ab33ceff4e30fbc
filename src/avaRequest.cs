/*
 * Serializable holder for a single string field, avatar; it has no behaviour.
 */
using System;

[Serializable]
public class avaRequest
{
    public string avatar;
}
