/*
 * Shows the player's own history for three games in one list of pooled rows. Get_Data requests
 * slot history when its toggle turns on. Each Fill method is given the reply; it replaces the old
 * rows, fills id, time and amounts, picks a result word from list_desc, shades alternate rows and
 * sizes the grid. The three methods differ only in which field feeds the win column and how the
 * result word is chosen. UpdateStatus writes the loading or "--" status into the row template.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _UserHistory_BehaviourScript : MonoBehaviour
{
    public class UserHistoryDataInServer
    {
        public string id;
        public string time;
        public long bet;
        public long total;
        public long win;
        public string des;
    }

    public GameObject listView;
    public GameObject detailView;
    public GridLayoutGroup contentListView;
    /// <summary>
    /// Result words read by index. Mini poker and lucky spin use 0 when the player is behind, 3
    /// when ahead and 4 when even; slot history indexes by the server code directly.
    /// </summary>
    public readonly string[] list_desc = new string[] { "Thua", "Đập hũ", "Miễn phí", "Thắng", "Hòa" };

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
            // The loading text stays up until a Fill method hides it.
            UpdateStatus("Đang tải...", true);
            BuildWarpHelper.SLOT_GetUserHistory(() => 
            {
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
        if (detailView != null)
        {
            // detailView also serves as the pooled row template, so this toggles the template
            // itself.
            detailView.SetActive(show);

            var text = detailView.GetComponentsInChildren<Text>().FirstOrDefault();

            if (text != null)
            {
                text.text = status;
            }
        }
    }

    /// <summary>
    /// Slot rows fill every label, including total, and take the result word straight from the
    /// server code.
    /// </summary>
    public void FillSlotHistoryData(List<SlotHistory> dataList)
    {
        UpdateStatus("Đang tải...", true);
        if (dataList != null && dataList.Any())
        {
            // Rows are cleared only after non-empty data arrives; an empty reply keeps the old
            // rows and hides the status with "--".
            ClearList();
            UpdateStatus("Đang tải...", false);
            foreach (var m in dataList)
            {
                var objectRef = ObjectPoolExtensions.Spawn(detailView);
                var row = objectRef.GetComponent<Control_UserHistory>();

                row.Label_Id.text = m.id + "";
                row.Label_Time.text = DateTimeConverter.ToNow(m.time);
                row.Label_Bet.text = LongConverter.ToK(m.bet);
                row.Label_Total.text = LongConverter.ToK(m.total);
                row.Label_Win.text = LongConverter.ToK(m.win);
                // Out-of-range codes give an empty label: code 1 shows list_desc[1], while code 7
                // or -1 shows nothing.
                row.Label_Des.text = m.code >= 0 && m.code < list_desc.Length ? list_desc[m.code] : string.Empty;

                objectRef.transform.SetParent(contentListView.transform, false);
                objectRef.SetActive(true);

                // Count is taken before Add, so rows 1, 3, 5 and so on become transparent.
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
            // The grid gets one extra cell of height: 12 rows of 40 units give 13 * 40 = 520.
            sizeDelta.y = ((dataList.Count + 1) * (contentListView.GetComponent<GridLayoutGroup>().cellSize.y));

            contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;

            Debug.Log(sizeDelta.y);
        }
        else
        {
            UpdateStatus("--", false);
        }
    }

    public void FillMiniPokerHistoryData(List<SlotHistory> dataList)
    {
        UpdateStatus("Đang tải...", true);
        if (dataList != null && dataList.Any())
        {
            ClearList();
            UpdateStatus("Đang tải...", false);
            foreach (var m in dataList)
            {
                var objectRef = ObjectPoolExtensions.Spawn(detailView);
                var row = objectRef.GetComponent<Control_UserHistory>();

                row.Label_Id.text = m.id + "";
                row.Label_Time.text = DateTimeConverter.ToNow(m.time);
                row.Label_Bet.text = LongConverter.ToK(m.bet);
                // Mini poker shows total in the win column.
                row.Label_Win.text = LongConverter.ToK(m.total);
                // A zero or positive total reads as list_desc[3] and a negative one as
                // list_desc[0]; a total of -500 gives list_desc[0].
                row.Label_Des.text = (m.total >= 0) ? list_desc[3] : list_desc[0];

                objectRef.transform.SetParent(contentListView.transform, false);
                objectRef.SetActive(true);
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
            sizeDelta.y = ((dataList.Count + 1) * (contentListView.GetComponent<GridLayoutGroup>().cellSize.y));

            contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;

            Debug.Log(sizeDelta.y);
        }
        else
        {
            UpdateStatus("--", false);
        }
    }

    /// <summary>
    /// Uses the same layout as the other fills; only the win source and the result rule differ.
    /// </summary>
    public void FillLuckySpinHistoryData(List<SlotHistory> dataList)
    {
        UpdateStatus("Đang tải...", true);
        if (dataList != null && dataList.Any())
        {
            ClearList();
            UpdateStatus("Đang tải...", false);
            foreach (var m in dataList)
            {
                var objectRef = ObjectPoolExtensions.Spawn(detailView);
                var row = objectRef.GetComponent<Control_UserHistory>();

                row.Label_Id.text = m.id + "";
                row.Label_Time.text = DateTimeConverter.ToNow(m.time);
                row.Label_Bet.text = LongConverter.ToK(m.bet);
                // Lucky spin shows gold in the win column.
                row.Label_Win.text = LongConverter.ToK(m.gold);
                // Compares bet with gold: bet 100 and gold 50 give list_desc[0], 100 and 100 give
                // list_desc[4], and 100 and 300 give list_desc[3].
                row.Label_Des.text = m.bet > m.gold ? list_desc[0] : (m.bet == m.gold) ? list_desc[4] : list_desc[3];
                objectRef.transform.SetParent(contentListView.transform, false);
                objectRef.SetActive(true);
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
            sizeDelta.y = ((dataList.Count + 1) * (contentListView.GetComponent<GridLayoutGroup>().cellSize.y));

            contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;

            Debug.Log(sizeDelta.y);
        }
        else
        {
            UpdateStatus("--", false);
        }
    }
}
