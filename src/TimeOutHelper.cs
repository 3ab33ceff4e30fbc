using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running request timeouts of TemplateWarpClient, keyed by the name of the request (or notify)
/// code that settles them.
/// </summary>
public class TimeOutHelper : Dictionary<string, Coroutine>
{
    public bool IsWorking(string key)
    {
        return ContainsKey(key);
    }

    public void Start(string key, Coroutine coroutine)
    {
        this[key] = coroutine;
    }
}
