/*
 * Holds the six text labels that one personal history row fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_UserHistory : MonoBehaviour
{
    public Text Label_Id;
    public Text Label_Time;
    public Text Label_Bet;
    public Text Label_Total;
    public Text Label_Win;
    public Text Label_Des;
}
