/*
 * Serializable record carrying a single text field named message.
 */
using System;

[Serializable]
public class GeneralMessage
{
    public string message;
}
