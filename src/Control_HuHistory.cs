/*
 * Holds the four text labels of one slot history row.
 */
using UnityEngine;
using UnityEngine.UI;

public class Control_HuHistory : MonoBehaviour
{
    public Text Label_DisplayName;
    public Text Label_Time;
    public Text Label_Bet;
    public Text Label_Win;
}
