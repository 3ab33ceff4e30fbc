/*
 * Low-balance prompt: both buttons play the close animation and destroy the prompt after a second,
 * and OK also opens top-up through list_game.
 */
using UnityEngine.UI;
using UnityEngine;

public class notMoneyPopup : MonoBehaviour
{
    
    public void btnOKPopupNotMoney()
    {
        GetComponent<Animator>().Play("popup_new_close");
        Destroy(gameObject, 1);
        list_game.instance.OnTopUp();
    }

    public void btnCancelPopupNotMoney()
    {
        GetComponent<Animator>().Play("popup_new_close");
        Destroy(gameObject, 1);
    }


}
