/*
 * Serializable money update: change amount, chip type, total and type code.
 */
using System;

[Serializable]
public class UpdatedMoneyData
{
    public long change;
    public int chipType;
    public long total;
    public int type;
}
