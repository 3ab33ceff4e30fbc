/*
 * Holds a popup reference and an empty handler for showing history.
 */
using DG.Tweening;
using UnityEngine;

public class TopMenuBehaviourScript : MonoBehaviour
{
    public GameObject popUp;

    public void Show_History()
    {
    }
}
