/*
 * Shows a modal message with a title, a body and up to two buttons; each button closes the popup
 * before running its own action. Show fills in the texts and wires up the buttons. Hide plays the
 * hide animation, then after half a second deactivates the object, runs the action and, when
 * destroy is set, returns the object to the pool. curDetail holds the shown body until Hide clears
 * it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class _PopupMessage : MonoBehaviour
{
    public static string curDetail;

    public GameObject fade;

    public Text txtTitle;
    public Text txtDetail;

    public Text Btn_1_Content;
    public Text Btn_2_Content;

    public Button Btn_1;
    public Button Btn_2;

    private Animator popUpAnimator;

    void Awake()
    {
        if(popUpAnimator == null)
        {
            popUpAnimator = GetComponent<Animator>();
        }
        // Starts hidden; Show activates it.
        gameObject.SetActive(false);
    }

    public void Show(string title, string detail = "", string button_1 = "", Action action_1 = null, string button_2 = "", Action action_2 = null, bool destroy = true)
    {
        curDetail = detail;
        gameObject.SetActive(true);

        if (txtTitle != null)
        {
            txtTitle.text = title.ToUpper();
        }
        if (txtDetail != null)
        {
            txtDetail.text = detail;
            // A body over 200 characters moves the text to a world y of -1000.
            if(detail.Length > 200)
            {
                var pos = txtDetail.transform.position;
                pos.y = -1000;
                txtDetail.transform.position = pos;
            }
        }
        if (Btn_1 != null)
        {
            // An empty first label falls back to a default caption.
            if (string.IsNullOrEmpty(button_1))
                Btn_1_Content.text = "ĐỒNG Ý";
            else
                Btn_1_Content.text = button_1.ToUpper();
            
            Btn_1.onClick.RemoveAllListeners();
            Btn_1.onClick.AddListener(() => 
            {
                Hide(action_1, destroy);
            });
        }
        if (Btn_2 != null)
        {
            // Without a second label, the second button is hidden.
            if (string.IsNullOrEmpty(button_2))
            {
                Btn_2.gameObject.SetActive(false);
            }
            else
            {
                Btn_2.gameObject.SetActive(true);
                Btn_2_Content.text = button_2.ToUpper();
            }

            Btn_2.onClick.RemoveAllListeners();
            Btn_2.onClick.AddListener(() =>
            {
                Hide(action_2, destroy);
            });
        }

        if (popUpAnimator == null)
        {
            popUpAnimator = GetComponent<Animator>();
        }

        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Show");
        }
    }

    public void Hide(Action action, bool destroy = true)
    {
        curDetail = string.Empty;
        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Hide");
        }

        // The action and the recycling wait 0.5 s so the hide animation can play first.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            gameObject.SetActive(false);

            if (action != null)
            {
                action();
            }

            if (destroy)
                ObjectPoolExtensions.Recycle(gameObject);
        });
    }

}
