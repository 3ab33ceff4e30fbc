/*
 * Drives the table screen for the three-card game. On each room update it either shows the shared
 * pot, flying a chip burst from every seated player into it whenever the pot amount changes, or
 * shows the room bet and the bet slider. Handlers send card submissions, bet changes, folds, calls
 * and raises through BuildWarpHelper; their timeout callbacks hide the loading overlay or put the
 * bet back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BacayUIController : GameUIController
{
	public const string SetBetTweenId = "BacayUIController-setbet";

	public static BacayUIController Instance;

	public Image sliderChipTypeImg;

	public Image iconGameImage;

	public Text betValueTxt;

	public Text valueCardTxt;

	public Text gaMoneyTxt;

	public Slider sliderBet;

	public int currentBet;

	public GameObject chipTypePrefab;

	public override void Awake()
	{
		base.Awake();
		// Static handle, overwritten by whichever instance woke last; the pot animation spawns its
		// effect through it.
		Instance = this;
	}

	public override void UpdateRoom(RoomInfo roomData)
	{
		base.UpdateRoom(roomData);
		if (roomData != null)
		{
			Dictionary<int, Gamer_Script> playersOnBoard = GetPlayersOnBoard();
			if (Global._G.lobbyName == "BACAY_GA")
			{
				iconGameImage.gameObject.SetActive(false);
				gaMoneyTxt.gameObject.transform.parent.gameObject.SetActive(true);
				sliderBet.gameObject.SetActive(false);
				string text = Ultility.CoinToStringNoMark(roomData.koinGA);
				// Only a changed pot amount gets past here, so the chip animation never replays
				// for an unchanged pot.
				if (!(gaMoneyTxt.text != text))
				{
					return;
				}
				gaMoneyTxt.text = text;
				if (roomData.koinGA == 0)
				{
					return;
				}
				{
					foreach (int userId in playersOnBoard.Keys)
					{
						// Each burst flies to the pot in 0.5 seconds and is destroyed at 0.6, just
						// after its move ends.
						GameObject coinBurst = ObjectPoolExtensions.Spawn(Instance.coinBusrtEfxPrefab);
						coinBurst.transform.SetParent(Instance.transform, false);
						if (userId == Global._G.user.id)
						{
							if (gameManager.cardsOnHand.Any())
							{
								GameUIController.SetButtonActive("BACAY_submit_btn", true);
							}
							coinBurst.transform.position = chipTypeImg.transform.position;
						}
						else
						{
							coinBurst.transform.position = playersOnBoard[userId].chipTypeImage.transform.position;
							// Other players' bursts start at 0.4 scale and grow to full size while
							// flying.
							coinBurst.transform.localScale = Vector3.one * 0.4f;
							coinBurst.transform.DOScale(Vector3.one, 0.5f);
						}
						coinBurst.transform.DOMove(gaMoneyTxt.gameObject.transform.parent.position, 0.5f);
						UnityEngine.Object.Destroy(coinBurst, 0.6f);
					}
					return;
				}
			}
			// The chip type image is hidden when chipType is 1.
			sliderChipTypeImg.gameObject.SetActive(roomData.chipType != 1);
			betValueTxt.text = Ultility.CoinToStringNoMark(roomData.bet);
			// The slider is shown only before the game starts and only to a player who is not the
			// owner.
			sliderBet.gameObject.SetActive(!roomData.started && !Global._G.user.owner);
			iconGameImage.gameObject.SetActive(true);
			gaMoneyTxt.gameObject.transform.parent.gameObject.SetActive(false);
		}
	}

    public void BACAY_submit_btn_click()
    {
        // Marking every card in hand as selected makes the submission send the whole hand.
        foreach (string key in gameManager.cardsOnHand.Keys)
        {
            gameManager.cardsOnHand[key].isSelected = true;
        }

        List<CardData> submitCards = gameManager.GetSubmitCards();
        if (submitCards.Any())
        {
            UIHelper.Loading(true);
            BuildWarpHelper.TLMN_SubmitTurnRequest(submitCards, delegate {
                UIHelper.Log("BACAY_submit_btn_click request is time out", true);
                UIHelper.Loading(false);
            });
        }
        else
        {
            UIHelper.Toast("Hạ bài không hợp lệ");
        }
    }

	public void BACAY_slider_value_changed()
	{
		// The slider gives a multiplier of the room bet: value 3 with bet 100 shows and sends 300.
		int multiplier = (int)sliderBet.value;
		int bet = GameUIController.GetRoomData().bet;
		betValueTxt.text = Ultility.CoinToStringNoMark(multiplier * bet);
		if (!(gameManager is LIENG_GameManager))
		{
			// Killing the pending call by id means only the last slider value held for one second
			// is sent.
			DOTween.Kill(SetBetTweenId);
			DOVirtual.DelayedCall(1f, delegate
			{
				BuildWarpHelper.BACAY_SetBet(multiplier * bet, delegate
				{
					UIHelper.Log("BACAY_SetBet is timeout", true);
					betValueTxt.text = Ultility.CoinToStringNoMark(currentBet);
					// On timeout the slider returns to currentBet divided by bet in integer math,
					// e.g. 350 / 100 gives 3.
					sliderBet.value = currentBet / bet;
				});
			}).SetId(SetBetTweenId);
		}
	}

    public void LIENG_fold_btn_click()
    {
        UIHelper.Loading(true);
       BuildWarpHelper.LIENG_UserFold(delegate
       {
           UIHelper.Log("LIENG_fold_btn_click request is time out", true);
           UIHelper.Loading(false);
       });
    }

    public void LIENG_call_btn_click()
    {
        UIHelper.Loading(true);
        BuildWarpHelper.LIENG_UserCall(delegate
        {
            UIHelper.Log("LIENG_call_btn_click request is time out", true);
            UIHelper.Loading(false);
        });
    }

    public void LIENG_raise_btn_click()
    {
        // The multiplier is kept between 1 and 10: slider value 12 with bet 100 raises by 1000.
        float bet = Mathf.Clamp(sliderBet.value, 1f, 10f) * GameUIController.GetRoomData().bet;
        UIHelper.Loading(true);
        BuildWarpHelper.LIENG_UserRaise(bet, delegate
        {
            UIHelper.Log("LIENG_raise_btn_click request is time out", true);
            UIHelper.Loading(false);
        });


    }
}
