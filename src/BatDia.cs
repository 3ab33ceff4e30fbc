/*
 * The dealer's dish on the Xoc Dia and Bau Cua tables. SetTime shows the round's countdown and
 * counts it down each second, hiding it at 0. StartShake and StopShake run the shaking animation
 * of the covered dish. SetVis puts the round's pieces under the lid: Xoc Dia coins by side (0
 * white, 1 red) or Bau Cua dice by face (1 to 6), from visSprites in that order. Open lifts the
 * lid to show them and Close puts it back and clears them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BatDia : MonoBehaviour
{
    public CASINOGameType gameType;
    public Text timeTxt;
    public Transform lid;
    public Animator shakeAnim;
    public Image[] visImages;
    public Sprite[] visSprites;
    public float openHeight = 200f;

    public bool isShaking;
    public bool isOpen;

    private Vector3 lidOrigin;
    private int visCount;
    private Coroutine countDown;

    private void Awake()
    {
        lidOrigin = lid.localPosition;
        timeTxt.gameObject.SetActive(false);
        ShowVis();
    }

    public void SetTime(int time)
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
            countDown = null;
        }

        if (time <= 0)
        {
            timeTxt.gameObject.SetActive(false);
            return;
        }

        timeTxt.gameObject.SetActive(true);
        countDown = StartCoroutine(CountDown(time));
    }

    private IEnumerator CountDown(int time)
    {
        for (int t = time; t > 0; t--)
        {
            timeTxt.text = t.ToString();
            yield return new WaitForSeconds(1f);
        }
        timeTxt.text = "0";
        timeTxt.gameObject.SetActive(false);
        countDown = null;
    }

    public void StartShake()
    {
        // A new round starts with the dish covered.
        Close();
        isShaking = true;
        shakeAnim.SetBool("isShake", true);
    }

    public void StopShake()
    {
        isShaking = false;
        shakeAnim.SetBool("isShake", false);
    }

    public void Open()
    {
        StopShake();
        isOpen = true;
        ShowVis();
        lid.DOKill();
        lid.DOLocalMoveY(lidOrigin.y + openHeight, 0.5f, false).SetEase(Ease.OutCubic);
    }

    public void Close()
    {
        isOpen = false;
        lid.DOKill();
        lid.DOLocalMoveY(lidOrigin.y, 0.3f, false).SetEase(Ease.OutCubic);
        visCount = 0;
        ShowVis();
    }

    public void SetVis(List<int> vis)
    {
        visCount = vis == null ? 0 : Mathf.Min(vis.Count, visImages.Length);
        for (int i = 0; i < visCount; i++)
        {
            int index = gameType == CASINOGameType.XOCDIA ? vis[i] : vis[i] - 1;
            if (visSprites != null && index >= 0 && index < visSprites.Length)
            {
                visImages[i].sprite = visSprites[index];
            }
        }
        ShowVis();
    }

    /// <summary>
    /// The pieces are seen only while the lid is up.
    /// </summary>
    private void ShowVis()
    {
        for (int i = 0; i < visImages.Length; i++)
        {
            visImages[i].gameObject.SetActive(isOpen && i < visCount);
        }
    }

    private void OnDestroy()
    {
        if (lid != null)
        {
            lid.DOKill();
        }
    }
}
