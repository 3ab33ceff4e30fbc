/*
 * Holds the text and image slots of one chat row.
 */
using UnityEngine;

using UnityEngine.UI;

public class _ChatInListData : MonoBehaviour
{
    public Text NameTxt;
    public Text ChatTxt;
    public Text TimeTxt;
    public Image AvatarImage;
    public Image BackgroundImage;
}
