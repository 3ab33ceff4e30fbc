/*
 * Serializable holder for three string fields: pin, serial and provider.
 */
using System;

[Serializable]
public class topupRequest
{
    public string pin;
    public string serial;
    public string provider;
}
