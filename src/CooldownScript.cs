/*
 * Drains leftImage's fill from full to empty over thirty seconds, once, starting at Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CooldownScript : MonoBehaviour
{
	public Image leftImage;

	private void Start()
	{
		DOVirtual.Float(1f, 0f, 30f, delegate(float x)
		{
			leftImage.fillAmount = x;
		});
	}
}
