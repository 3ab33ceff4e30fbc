/*
 * Fills the invite popup with players waiting in the lobby and keeps its empty-list message in
 * sync. Awake asks the server to join the lobbies. show reads the static data, whose users array
 * must already be set, and creates one cellInviteFriend per user. When a row sends an invite and
 * destroys itself, it calls delaySetText, which recounts the remaining rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InviteFriend : MonoBehaviour
{
    public static JSONObject data;
    public cellInviteFriend cellFriend;
    public Transform parrent;
    public static InviteFriend ins;
    public UnityEngine.UI.Text notification;
    // Use this for initialization
    void Awake()
    {
        TemplateWarpRequestBuilder.joinLobbies();
        ins = this;
    }

    IEnumerator loadCell(int index)
    {
        yield return new WaitForSeconds(0f);
        cellInviteFriend cell = Instantiate(cellFriend);
        cell.transform.parent = parrent;
        cell.textChip.text = Ultility.FormatNumber(long.Parse(data["users"][index]["koin"].ToString()));
        cell.textCoin.text = Ultility.FormatNumber(long.Parse(data["users"][index]["gold"].ToString()));
        cell.textName.text = data["users"][index]["displayName"].ToString();
    }

    public void show()
    {
      
        if (data != null)
        {
            if (data["users"].Count > 0)
            {
                notification.text = string.Empty;
                for (int i = 0; i < data["users"].Count; i++)
                {
                    var cell = Instantiate(cellFriend);
                    cell.transform.parent = parrent;
                    cell.ID = int.Parse(data["users"][i]["id"].ToString());
                    // Parenting through transform.parent keeps the world transform, so scale and
                    // local position are reset to fit the list.
                    cell.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    cell.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                    cell.textChip.text = Ultility.FormatNumber(long.Parse(data["users"][i]["koin"].ToString()));
                    cell.textCoin.text = Ultility.FormatNumber(long.Parse(data["users"][i]["gold"].ToString()));
                    string name = data["users"][i]["displayName"].ToString();
                    // Drops the first and last characters, which are the quotes around the JSON
                    // string's text; for example "Lan" becomes Lan.
                    name = name.Substring(1, name.Length - 2);
                    cell.textName.text = name;
                    
                    string url = data["users"][i]["faceBookId"].ToString();
                }
            }
            else
                notification.text = "Không có người chơi nào ngoài phòng chờ";
        }
        else notification.text = "Không có người chơi nào ngoài phòng chờ";
    }
   
    public void onClose()
    {
        GetComponent<Animator>().Play("popup_new_close");
        Destroy(gameObject, 1);
    }
    public void countChild()
    {
        if (parrent.GetChildCount() == 0)
        {
            notification.text = "Không có người chơi nào ngoài phòng chờ";
        }    
        else
        {
            notification.text = string.Empty;
        }
           
    }
    public void delaySetText()
    {
        // Waits 1.1 s, just past the 1 s delayed Destroy of an invited row, so that row is no
        // longer counted.
        Invoke("countChild", 1.1f);
    }
}
