/*
 * Records where a drag starts, then on drag end measures the straight-line distance to the release
 * point and compares it with maxDistance, which defaults to 10.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class melderia_scrollview : MonoBehaviour, IBeginDragHandler, IEndDragHandler  {
	public GameObject itemPrefab;
	public Vector3 startPos;
	public float maxDistance = 10;

	public void OnBeginDrag( PointerEventData data ){
		startPos = data.position;
	}

	public  void OnEndDrag( PointerEventData data ){
		float distance = Vector2.Distance(startPos, data.position);
		if ( distance < maxDistance ){
		}
	}

}
