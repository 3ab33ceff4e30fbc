/*
 * A serializable system message whose contentDisplayType takes one of the nested constants, TEXT
 * (0) or URL (1).
 */
using System;

[Serializable]
public class SystemMessage
{
    public string title;
    public string content;
    public int contentDisplayType;
    public string contentData;
    public string createdDate;

    public class SystemMessageContentDisplayType
    {
        public const int TEXT = 0;
        public const int URL = 1;
    }
}
