/*
 * Serializable holder for eight string fields and nothing else: no defaults, no checks and no
 * methods.
 */
using System;

[Serializable]
public class iapRequest
{
    public string item;
    public string transId;
    public string transDate;
    public string packageName;
    public string productId;
    public string receipt;
    public string token;
    public string provider;
}
