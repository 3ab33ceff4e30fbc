/*
 * Scrolling news ticker. Update waits until Global has headlines, then starts headlineHandle once.
 * Each pass clones the text, tweens it left, and on completion destroys the clones and calls
 * itself again, so the loop runs indefinitely. Priority headlines are used first, one per pass;
 * otherwise a random system headline is picked. The ticker is hidden under review or when the
 * location isn't "VN".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class melderia_headline : MonoBehaviour
{
	public GameObject headline, headlineBorder;
	public List<SystemMessage> data;
	public float totalScaleX;
	public bool lineMove2 = false;
	private bool firstHeadline = true;

	void Start()
	{
		if (Global._G.underReview || Global._G.location != "VN")
		{
			headline.SetActive(false);
			headlineBorder.SetActive(false);
			return;
		}
	}

	void Update()
	{
		// firstHeadline lets only one loop start; after that, the tween callbacks keep it running.
		if (Global._G.systemHeadline != null && Global._G.systemHeadline.Count >= 1 && firstHeadline)
		{
			data = Global._G.systemHeadline;
			headlineHandle();
			firstHeadline = false;
		}
	}

	void headlineHandle()
	{
		if (Global._G.underReview || Global._G.location != "VN")
		{
			headline.SetActive(false);
			headlineBorder.SetActive(false);
			return;
		}

		headline.SetActive(true); headlineBorder.SetActive(true);

		Text mainHeadline = headline.GetComponentInChildren<Text>();
		Text firstHe = Instantiate(mainHeadline);
		Text secondHe = Instantiate(mainHeadline);
		int index = 0;
		if (Global._G.piorityHeadline != null && Global._G.piorityHeadline.Count >= 1)
		{
			firstHe.text = Global._G.piorityHeadline[0].content;
			// Removing the priority item means each one is shown a single time.
			Global._G.piorityHeadline.RemoveAt(0);
		}
		else
		{
			// Integer Random.Range excludes the maximum, so index falls in 0..Count-1.
			index = UnityEngine.Random.Range(0, data.Count);
			firstHe.text = data[index].content;
		}

		firstHe.gameObject.transform.SetParent(headline.transform, false);
		Vector3 previousPosition = firstHe.transform.position;
		RectTransform firstHeTransform = firstHe.GetComponent<RectTransform>();
		RectTransform headlineTransform = headline.GetComponent<RectTransform>();
		secondHe.gameObject.transform.SetParent(headline.transform, false);
		// The second clone is placed one text width to the right of the first, trailing it.
		secondHe.gameObject.GetComponent<RectTransform>().localPosition = firstHe.gameObject.GetComponent<RectTransform>().localPosition + new Vector3(firstHe.preferredWidth, 0, 0);

		// With totalScaleX 0.01, headlineLength is 7 and a text 300 wide becomes 3, so the move
		// ends at the headline centre minus 3.5 minus 3, that is centre minus 6.5.
		float headlineLength = 700 * totalScaleX;
		float firstHeWidth = firstHe.preferredWidth * totalScaleX;

		Vector3 secondPosition = secondHe.gameObject.transform.position;

		// The duration is text length divided by 5 seconds, with linear easing; for example, 50
		// characters take 10 s. In the lineMove2 branch, the target is the headline centre shifted
		// left by the gap between the two clones.
		if (!lineMove2)
			firstHeTransform.DOMove(new Vector3(headline.transform.position.x - headlineLength / 2 - firstHeWidth, previousPosition.y, previousPosition.z), firstHe.text.Length / 5f).SetEase(Ease.Linear).OnComplete(() =>
			{
				Destroy(firstHe.gameObject);
				Destroy(secondHe.gameObject);
				headlineHandle();
			});
		else
			firstHeTransform.DOMove(new Vector3(headline.transform.position.x - (secondPosition.x - previousPosition.x), previousPosition.y, previousPosition.z), firstHe.text.Length / 5f).SetEase(Ease.Linear).OnComplete(() =>
			{
				Destroy(firstHe.gameObject);
				Destroy(secondHe.gameObject);
				headlineHandle();
			});

	}
}
