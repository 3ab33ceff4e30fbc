/*
 * Initializes OneSignal push notifications with the serialized app key on Start and registers an
 * open-notification handler. The delegate is cached in a static field so later scene loads reuse
 * it, and the handler's body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneSignalManager : MonoBehaviour 
{
    [SerializeField]
    private string APP_KEY;
    private static OneSignal.NotificationOpened _cachedAction = null;

    // Use this for initialization
    void Start () 
    {
        var unityBuilder = OneSignal.StartInit(APP_KEY);
        if (_cachedAction == null)
            _cachedAction = new OneSignal.NotificationOpened(HandleNotificationOpened);
        unityBuilder.HandleNotificationOpened(_cachedAction);        
        unityBuilder.EndInit();
    }
    
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

}
