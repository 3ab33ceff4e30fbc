/*
 * Calls a callback that any code can assign when OnTransitionDone is invoked, and does nothing if
 * none is set. The callback stays assigned afterwards, so it runs again on every later call.
 */
using System;
using UnityEngine;

public class transitionController : MonoBehaviour
{
    public Action OnTransitionDoneAction = null;

    public void OnTransitionDone()
    {
        if (OnTransitionDoneAction != null)
            OnTransitionDoneAction();
    }
}
