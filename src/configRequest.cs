/*
 * Serializable holder for a single int field, type; it has no behaviour.
 */
using System;

[Serializable]
public class configRequest
{
    public int type;
}
