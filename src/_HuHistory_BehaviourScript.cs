/*
 * Lists recent slot history rows built from pooled objects. Get_Data asks the server for data when
 * its toggle turns on. FillData is fed with the reply; it replaces the old rows, formats time and
 * amounts, shades alternate rows and sizes the grid. UpdateStatus writes a status line into the
 * row template itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _HuHistory_BehaviourScript : MonoBehaviour
{
    public class HuHistoryDataInServer
    {
        public string displayName;
        public string time;
        public long bet;
        public long win;
    }

    public GameObject listView;
    public GameObject detailView;
    public GridLayoutGroup contentListView;

    private List<GameObject> objectList = new List<GameObject>();

    void Start()
    {
        ObjectPoolExtensions.CreatePool(detailView, 20);
    }

    void Update()
    {

    }

    public void Get_Data(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // Shows the loading text before the request; the timeout callback only logs.
            UpdateStatus("Đang tải...", true);
            BuildWarpHelper.SLOT_GetSlotHistory(() => {
                UIHelper.Log("SLOT_GetSlotHistory is time out", true);
            });
        }
    }

    public void ClearList()
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            ObjectPoolExtensions.Recycle(objectList[i]);
        }

        objectList.Clear();
    }

    public void UpdateStatus(string status, bool show)
    {
        // The status goes into the first Text found in detailView and toggles that object, which
        // is also the pooled row template.
        if (detailView != null)
        {
            detailView.SetActive(show);

            var text = detailView.GetComponentsInChildren<Text>().FirstOrDefault();

            if (text != null)
            {
                text.text = status;
            }
        }
    }

    public void FillData(List<SlotHistory> dataList)
    {
        UpdateStatus("Đang tải...", true);
        if (dataList != null && dataList.Any())
        {
            UpdateStatus("Đang tải...", false);
            // Old rows go back to the pool only when new data has arrived, so an empty reply
            // leaves them on screen.
            ClearList();
            foreach (var m in dataList)
            {
                var objectRef = ObjectPoolExtensions.Spawn(detailView);
                var row = objectRef.GetComponent<Control_HuHistory>();

                row.Label_DisplayName.text = m.displayName;
                row.Label_Time.text = DateTimeConverter.ToNow(m.time);
                row.Label_Bet.text = LongConverter.ToK(m.bet);
                row.Label_Win.text = LongConverter.ToK(m.win);

                objectRef.transform.SetParent(contentListView.transform, false);
                objectRef.SetActive(true);
                // Count is read before Add, so the first, third and fifth rows get a fully
                // transparent background.
                if (objectList.Count % 2 == 0)
                {
                    var bgImage = objectRef.GetComponent<Image>();
                    if (bgImage != null)
                    {
                        bgImage.color = new Color32(0, 0, 0, 0);
                    }
                }
                else
                {
                    var bgImage = objectRef.GetComponent<Image>();
                    if (bgImage != null)
                    {
                        bgImage.color = detailView.GetComponent<Image>().color;
                    }
                }
                objectList.Add(objectRef);
            }

            var sizeDelta = contentListView.GetComponent<RectTransform>().sizeDelta;
            // The grid gets one extra cell of height: 5 rows with a cell of 30 give 6 * 30 = 180.
            sizeDelta.y = ((dataList.Count + 1) * (contentListView.GetComponent<GridLayoutGroup>().cellSize.y));

            contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }
        else
        {
            // Null or empty data hides the status object and sets "--" as its text.
            UpdateStatus("--", false);
        }
    }
}
