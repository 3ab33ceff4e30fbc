/*
 * Renders one row of the table list and joins that room on request. The fields must be filled
 * before Start runs, because Start reads them once to set the labels and seat icons, and later
 * changes are not redrawn. setColor switches the row background between almost transparent and
 * opaque white.
 */
using UnityEngine.UI;
using UnityEngine;

public class tableCell : MonoBehaviour
{

    public int roomId;
    public int maxPlayer;
    public int numPlayer;
    public bool isLocked;
    public int bet;
    public bool started;
    public Text txtBet, txtBetMin, txtStatus;
    public GameObject imgPlayer, imgPlayer9;
    public GameObject[] imgMaxPlayer;
    public GameObject[] imgNumPlayer;
    public GameObject[] imgMaxPlayer9;
    public GameObject[] imgNumPlayer9;
    public GameObject imgLocked;
    public Image bg;

    // Use this for initialization
    void Start()
    {
        txtBet.text = Ultility.FormatNumber(bet).ToString();
        // The minimum shown is ten times the stake, the same factor inviteMessage checks before
        // joining; for example, a stake of 500 shows 5000 formatted.
        txtBetMin.text = Ultility.FormatNumber(bet * 10).ToString();
        // The lock icon is only ever hidden here, so the prefab's own state decides how locked
        // rows look.
        if(!isLocked)
        {
            imgLocked.SetActive(false);
        }    
        if (started)
        {
            txtStatus.text = "Đang chơi";
            txtStatus.color = Color.yellow;
        }
        else
        {
            txtStatus.text = "Đang chờ";
            txtStatus.color = Color.white;
        }
        // Tables with up to four seats use the small seat layout and larger ones use the nine-seat
        // layout. In each, the first maxPlayer icons mark seats and the first numPlayer icons mark
        // taken ones; for example, 4 seats with 3 players shows four seats with three filled.
        if(maxPlayer < 5)
        {
            imgPlayer.SetActive(true);
            imgPlayer9.SetActive(false);
            for (int i = 0; i < imgMaxPlayer.Length; i++)
            {
                if (i < maxPlayer)
                {
                    imgMaxPlayer[i].SetActive(true);
                }
                else
                {
                    imgMaxPlayer[i].SetActive(false);
                }
            }
            for (int i = 0; i < imgNumPlayer.Length; i++)
            {
                if (i < numPlayer)
                {
                    imgNumPlayer[i].SetActive(true);
                }
                else
                {
                    imgNumPlayer[i].SetActive(false);
                }
            }
        }
        else
        {
            imgPlayer.SetActive(false);
            imgPlayer9.SetActive(true);
            for (int i = 0; i < imgMaxPlayer9.Length; i++)
            {
                if (i < maxPlayer)
                {
                    imgMaxPlayer9[i].SetActive(true);
                }
                else
                {
                    imgMaxPlayer9[i].SetActive(false);
                }
            }
            for (int i = 0; i < imgNumPlayer9.Length; i++)
            {
                if (i < numPlayer)
                {
                    imgNumPlayer9[i].SetActive(true);
                }
                else
                {
                    imgNumPlayer9[i].SetActive(false);
                }
            }
        }   
              
    }

    public void joinRoom()
    {
        joinRoomInviteToPlay request = new joinRoomInviteToPlay();
        request.roomId = roomId;
        TemplateWarpRequestBuilder.joinRoomInviteToPlay(request);
    }

    public void setColor(bool hide)
    {
        if (!hide)
            bg.color = new Vector4(1, 1, 1, 0.003921569f);
        else
            bg.color = new Vector4(1, 1, 1, 1);
    }
}
