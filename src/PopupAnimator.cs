/*
 * Fires named triggers on an assigned Animator, with show and hide sending the fixed "Show" and
 * "Hide" triggers. Every call does nothing when no Animator is assigned.
 */
using UnityEngine;
using DG.Tweening;

public class PopupAnimator : MonoBehaviour {
	[SerializeField] private Animator curAnim;

	// Use this for initialization
	void Start () {
		
	}

	public void show() {
		Debug.Log ("=======================> ANIMATOR: " + curAnim);
		Debug.Log ("=======================> ANIMATOR 1: " + curAnim);
		if(curAnim != null)
			curAnim.SetTrigger("Show");
	}

	public void hide() {
		if (curAnim != null)
			curAnim.SetTrigger("Hide");
	}

	public void setAnimation(string action) {
		if(curAnim != null)
			curAnim.SetTrigger(action);
		
	}
}
