/*
 * Serializable wrapper holding a list of ValueTopup records under value.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootTopup
{
    public List<ValueTopup> value;
}
