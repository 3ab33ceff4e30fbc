/*
 * Serializable wrapper holding a list of Achievement records in the data field.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootAchievement
{
    public List<Achievement> data;
}
