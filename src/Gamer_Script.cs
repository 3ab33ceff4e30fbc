/*
 * Controls one seat's view. Most calls are passed on to playerUI. Only this class tracks the
 * remaining card count, keeping the on-screen number and playerUI.Data in step. SetData shows or
 * hides the seat depending on whether a user is present. Reset clears the card count, turn, effect
 * and chip change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
public class Gamer_Script : MonoBehaviour
{
	public Text remainCardTxt;
	public GameObject CardUI;

	public _PlayerScript playerUI;

	public Vector3 showCardDirection;
	public Transform PHOM_submitCardsTransform;
	public Transform[] PHOM_suitesTransform;
	public int suiteCount;

	public Image chipTypeImage;
	public Text BACAY_BetTxt;

	/// <summary>
	/// Moves two units toward the seat's side, based on the object's name, with "Left" checked
	/// first; for example, a "Left" seat at (5,0,0) gives (3,0,0). Any other name gives the
	/// transform position unchanged.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			Vector3 position = Vector3.zero;
			string objName = gameObject.name;
			if (objName.Contains("Left"))
				position = Vector3.left * 2;
			else if (objName.Contains("Right"))
				position = Vector3.right * 2;
			else if (objName.Contains("Top"))
				position = Vector3.up * 2;

			return gameObject.transform.position + position;
		}
	}

	void SetEnable(bool enable)
	{
		gameObject.SetActive(enable);
		// The object is marked static only while it is hidden.
		gameObject.isStatic = !enable;
	}

	public void Reset()
	{
		SetRemainCard(0);
		SetTurn(false);
		SetEffect(string.Empty, false, false);
		SetChipChange(0, null , 0);
	}

	public void SetData(UserData userData)
	{
		SetEnable(userData != null);
		playerUI.SetData(userData, true);
	}

	public void SetReady(bool ready)
	{
		playerUI.SetReady(ready);
	}

	public void SetCoin(long coin)
	{
		playerUI.SetCoin(coin);
	}

	public void SetRemainCard(int remainCardCount)
	{
		// Zero or negative counts hide the card icon and store 0, so Data never holds a negative
		// count.
		if (remainCardCount <= 0)
		{
			if (CardUI != null)
				CardUI.SetActive(false);
			if (playerUI.Data != null)
				playerUI.Data.remainCardCount = 0;
		}
		else
		{
			if (CardUI != null)
				if (!CardUI.activeSelf)
					CardUI.SetActive(true);
			if (remainCardTxt != null)
				remainCardTxt.text = remainCardCount + string.Empty;
			if (playerUI.Data != null)
				playerUI.Data.remainCardCount = remainCardCount;
		}
	}
	public void SetStatus(string str)
	{
		playerUI.SetStatus(str);
	}
	public void SetTurn(bool isTurn, float interval = 0, float maxInterval = 30)
	{
		playerUI.SetTurn(isTurn, interval, maxInterval);
	}

	public void SetChipChange(int coin, UserData userData,int chipType, bool isAutoHide = true)
	{
		playerUI.SetChipChange(coin, userData, chipType, isAutoHide);
	}

	public void SetEffect(string content, bool hasEfxBg, bool win)
	{
		playerUI.SetEffect(content, hasEfxBg, win);
	}

	public void SetOwner(bool owner)
	{
		playerUI.SetOwner(owner);
	}

	public void SetBACAYBet(int bet,int chipType)
	{
		if (BACAY_BetTxt != null)
		{
			BACAY_BetTxt.text = Ultility.CoinToStringNoMark(bet);
			// The bet's parent container shows only for positive bets. Its text is still updated
			// when the bet is zero.
			BACAY_BetTxt.gameObject.transform.parent.gameObject.SetActive(bet > 0);
		}
		if (chipTypeImage != null)
		{
			// The chip image is hidden only when chipType is 1.
			chipTypeImage.gameObject.SetActive(chipType != 1);
		}
	}
}
