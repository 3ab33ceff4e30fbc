/*
 * Static console logger: Show prefixes each message with an arrow marker and writes it through
 * Debug.Log unless ENABLE_LOG is false.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public sealed class Log : MonoBehaviour
{
    private static bool ENABLE_LOG = true;

    /// <summary>
    /// show log debug
    /// </summary>
    /// <param name="log"></param>
    public static void Show(object log)
    {        
        if (!Log.ENABLE_LOG)
        {
            return;
        }
        UnityEngine.Debug.Log("=========================>: " + log);
    }
    
}
