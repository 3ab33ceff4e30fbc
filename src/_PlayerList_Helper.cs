/*
 * Shows the players in the current room as pooled rows sorted by chip balance. Opening the panel
 * through Show requests the list from the server, and FillData later lays out one row per player.
 * ClearList returns the rows to the pool; FillData itself does not remove earlier rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _PlayerList_Helper : MonoBehaviour
{
    public class PlayerInServer
    {
        public string id;
        public string name;
        public long koin;
    }

    public GameObject playerListView;
    public GameObject playerDetail;
    public GridLayoutGroup contentListView;
    public List<GameObject> objectList;
    private bool isShow;

    void Start()
    {
        // Sets up a pool of fifty rows that Spawn and Recycle draw from and return to.
        ObjectPoolExtensions.CreatePool(playerDetail, 50);
    }

    public void Show()
    {
        isShow = !isShow;
        this.playerListView.GetComponent<Animator>().SetBool("isShow", isShow);

        if (isShow)
        {
            BuildWarpHelper.CASINO_GetPlayerInRoom(() => 
            {
                UIHelper.Log("CASINO_GetPlayerInRoom is time out", true);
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

    public void FillData(List<UserData> playerList, int chipType)
    {
        if (playerList != null && playerList.Any())
        {
            // A chipType of 1 ranks and shows gold; any other value uses koin, highest first.
            var list = playerList.OrderByDescending(x => chipType != 1 ? x.koin : x.gold).ToList();
            foreach (var m in list)
            {
                var playerData = ObjectPoolExtensions.Spawn(playerDetail);
                var playerInListDataRef = playerData.GetComponent<_PlayerInListData>();

                var avaUrl = m.avatar;

                // A Facebook id takes priority over the avatar key; with neither, the pooled row
                // keeps whatever sprite it already had.
                if (!string.IsNullOrEmpty(m.faceBookId))
                {
                    //get facebook avatar
                    Ultility.GetFBProfilePicture(m.faceBookId, playerInListDataRef.AvatarImage);
                }
                else if (ImageSheet.instance.avaDics.ContainsKey(avaUrl))
                {
                    playerInListDataRef.AvatarImage.sprite = ImageSheet.instance.avaDics[avaUrl];
                }

                string disName = m.displayName;
                // A 25-character name becomes its first 20 characters plus "...".
                if (disName.Length > 20)
                {
                    disName = disName.Substring(0, 20) + "...";
                }

                playerInListDataRef.NameTxt.text = disName;
                playerInListDataRef.MoneyTxt.text = Ultility.CoinToStringNoMark(chipType != 1 ? m.koin : m.gold);

                playerData.transform.SetParent(contentListView.transform, false);
                objectList.Add(playerData);
            }

            var sizeDelta = contentListView.GetComponent<RectTransform>().sizeDelta;
            // Unlike the chat panel, no padding is counted: 8 players with 60-unit cells give 9 *
            // 60 = 540.
            sizeDelta.y = ((playerList.Count + 1) * (contentListView.GetComponent<GridLayoutGroup>().cellSize.y));

            contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }
    }
}
