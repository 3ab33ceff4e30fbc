/*
 * A persistent singleton that gives static helpers for pooled toasts and message popups, a loading
 * overlay, and canvas lookup. It also reports screen-size changes through OnSizeChanged. Awake
 * keeps only the newest instance across scenes and sets frame rate and sleep settings. Start
 * builds the name-keyed prefab table that the toast and popup helpers read, so those helpers
 * return null until it exists. Init is called by each screen to show or reset the minigame and to
 * set pixelsPerUnit from the canvas height.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class UIHelper : MonoBehaviour
{
    public delegate void ScreenSizeChangedDelegate();

    /// <summary>
    /// The newest UIHelper; every static helper returns early while it is null.
    /// </summary>
    public static UIHelper instance;
    public GameObject[] uiPrefabs;
    public GameObject currentCanvas;
    public Transform toastArea;
    public Minigame minigame;
    public GameObject loadingGO;
    public Image iconLoading;

    private Dictionary<string, GameObject> prefabsDic;

    private float currentScreenWidth;
    private float currentScreenHeight;
    private float timeCheckScreenSize;

    /// <summary>
    /// Canvas pixels per world unit, derived in Init. Screens multiply sprite sizes by it.
    /// </summary>
    public static float pixelsPerUnit = 1;

    public event ScreenSizeChangedDelegate OnSizeChanged;

    private void Awake()
    {
        if (instance != null)
        {
            // An earlier instance is destroyed, so the one from the newly loaded scene takes over.
            Destroy(instance.gameObject);
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        DOTween.Init();

        currentScreenWidth = Screen.width;
        currentScreenHeight = Screen.height;
        timeCheckScreenSize = 0;

        Application.targetFrameRate = 50;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // đếm số lần vào
        Global._G.timeLogin = PlayerPrefs.GetInt("timeLogin", 0);
        
        // The stored count only grows while it is 0 or 1, so it never goes past 2.
        if (Global._G.timeLogin <= 1) // 1 vì lần đầu mở game author sẽ tắt app vài lần để test
        {
            Global._G.timeLogin++;
            PlayerPrefs.SetInt("timeLogin", Global._G.timeLogin);
        }
    }

    private void Start()
    {
        prefabsDic = new Dictionary<string, GameObject>();
        foreach (GameObject item in uiPrefabs)
        {
            // Prefabs are keyed by object name; two prefabs with the same name make Add throw.
            prefabsDic.Add(item.name, item);
        }

        // uiPrefabs must contain prefabs named exactly "Toast" and "PopupMessage", or these
        // lookups throw.
        ObjectPoolExtensions.CreatePool(prefabsDic["Toast"], 10);
        ObjectPoolExtensions.CreatePool(prefabsDic["PopupMessage"], 3);
        if (minigame != null)
        {
            minigame.Reset();
        }
        else
        {
            UIHelper.Log("minigame is null");
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Unity's Time.deltaTime gives the fixed step.
        timeCheckScreenSize += Time.deltaTime;
        if (currentScreenWidth != Screen.width || currentScreenHeight != Screen.height)
        {
            // Reports a change at most once a second. The timer keeps running while the size stays
            // the same, so the first change after a quiet second is reported at once.
            if (timeCheckScreenSize >= 1)
            {
                UIHelper.Log("screen size changed");
                timeCheckScreenSize = 0;
                if (OnSizeChanged != null)
                {
                    OnSizeChanged();
                }
                // Stored only after a report, so a change inside the one-second window is caught
                // on a later step.
                currentScreenWidth = Screen.width;
                currentScreenHeight = Screen.height;
            }
        }
    }

    public static void Log(string str, bool isError = true)
    {
    }
    
    public static void Init(GameObject canvas)
    {

        if(instance == null)
        {
            return;
        }

        // The login scene resets the minigame; every other scene shows it.
        if (instance.minigame == null)
        {
            UIHelper.Log("minigame is null");
        }
        else if (SceneManager.GetActiveScene().name == Global._G.login)
        {
            instance.minigame.Reset();
        }
        else
        {
            instance.minigame.gameObject.SetActive(true);
        }
        
        // phát triển dựa trên tỷ lệ chiều cao baseHeight pixels = 1 trong khi SlotObject Scale = 1 | trên chiều cao này là fill sprite theo size của popup còn cắt bỏ bên ngoài
        pixelsPerUnit = canvas.GetComponent<RectTransform>().sizeDelta.y / 2 / Camera.main.orthographicSize;
    }

    /// <summary>
    /// Create popup 
    /// </summary>
    /// <param name="title">Title of popup</param>
    /// <param name="detail">Detail of popup</param>
    /// <param name="button_1">Right button name</param>
    /// <param name="action_1">Callback action when press button 1</param>
    /// <param name="button_2">Left button name</param>
    /// <param name="action_2">Callback action when press button 2</param>
    /// <returns>Instance of popup</returns>
    public static _PopupMessage ShowPopup(string title, string detail = "", string button_1 = "", Action action_1 = null, string button_2 = "", Action action_2 = null, string button_3 = "", Action action_3 = null)
    {
        if(instance == null)
        {
            return null;
        }

        if (instance.prefabsDic == null || !instance.prefabsDic.ContainsKey("PopupMessage"))
        {
            return null;
        }

        // A popup is not opened when the detail matches _PopupMessage.curDetail; null is returned
        // then.
        if (_PopupMessage.curDetail == detail)
        {
            Log("Popup is existed");
            return null;
        }

        GameObject go = instance.prefabsDic["PopupMessage"].Spawn();
        go.transform.SetParent(instance.currentCanvas.transform, false);
        _PopupMessage popup = go.GetComponent<_PopupMessage>();
        popup.Show(title, detail, button_1, action_1, button_2, action_2, true);
        return popup;
    }

    /// <summary>
    /// Create Systemtoast and display toast with any string
    /// </summary>
    /// <param name="str"></param>
    /// <param name="postionY"></param>
    /// <param name="parent"></param>
    /// <returns>Instance of systemtoast</returns>
    public static SystemToast Toast(string str, int postionY = -130, Transform parent = null)
    {
        if(instance == null)
        {
            return null;
        }

        if (instance.prefabsDic == null || !instance.prefabsDic.ContainsKey("Toast"))
        {
            return null;
        }

        GameObject go = instance.prefabsDic["Toast"].Spawn();
        go.transform.SetParent(parent ?? instance.toastArea, false);

        // Moves the toast vertically by postionY after parenting. The default -130 puts it below
        // the parent's origin.
        Vector3 position = go.transform.position;
        position.y += postionY;
        go.transform.position = position;

        SystemToast toast = go.GetComponent<SystemToast>();
        toast.SetData(str);

        return toast;
    }

    public static void Loading(bool show)
    {
        if(instance == null)
        {
            return;
        }

        // Kills a delayed darkening left from an earlier call, so it cannot darken the overlay
        // after a hide or a new show.
        DOTween.Kill("UIloading");

        instance.loadingGO.SetActive(show);
        if (show)
        {
            Image img = instance.loadingGO.GetComponent<Image>();
            Color col = img.color;
            // The overlay and icon start almost invisible and turn dark after 1.5 s, so short
            // loads barely flash.
            col.a = 1 / 255f;
            img.color = col;
            instance.iconLoading.color = col;
            DOVirtual.DelayedCall(1.5f, () => {
                col.a = 200 / 255f;
                img.color = col;
                instance.iconLoading.color = Color.white;
            }).SetId("UIloading");
        }
    }
    /// <summary>
    /// Show loading
    /// </summary>
    /// <param name="show">Toggle</param>
    public static void ShowLoading(bool show)
    {
        if(instance == null)
        {
            return;
        }

        // Stops a pending Loading fade so it does not later change this overlay's colour.
        DOTween.Kill("UIloading");

        instance.loadingGO.SetActive(show);
        if (show)
        {
            Image img = instance.loadingGO.GetComponent<Image>();
            Color col = img.color;
            // Unlike Loading, the overlay is dimmed at once, to alpha 150/255.
            col.a = 150 / 255f;
            img.color = col;
            instance.iconLoading.color = Color.white;
        }
    }

    public static Transform GetCurrentCanvas() {
        return UIHelper.instance.currentCanvas.transform;
    }
}
