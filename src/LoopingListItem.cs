/*
 * Declares a component with no fields or behavior.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LoopingListItem : MonoBehaviour
{
}
