/*
 * Serializable wrapper whose only field holds a DailyLogin object named data.
 */
using System;

[Serializable]
public class PromotionConfig
{
    public DailyLogin data;
}
