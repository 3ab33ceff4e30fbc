/*
 * Serializable holder for one int field, zone_id, named with an underscore.
 */
using System;

[Serializable]
public class getTopRequest
{
    public int zone_id;
}
