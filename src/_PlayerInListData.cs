/*
 * Holds the name, balance text and avatar of one player row.
 */
using UnityEngine;
using UnityEngine.UI;

public class _PlayerInListData : MonoBehaviour
{
    public Text NameTxt;
    public Text MoneyTxt;
    public Image AvatarImage;
}
