/*
 * Drives the create-table popup, where the player picks a seat count, a table currency and a
 * stake, then sends a create request. Start builds the stake cells for both currencies once,
 * selects four seats and the win currency, and then zeroes the two toggle counters. Each dropdown
 * is open while its counter is odd, and opening one bumps the other's counter to even and hides
 * it. Stake cells call back into btnCellValue through the static ins, and createListValueTable
 * refuses to send until a stake is stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateTableControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so ValueTableCell can reach the popup; a second instance would replace it.
    /// </summary>
    public static CreateTableControl ins;
    [SerializeField]
    GameObject[] imgCheckBox;
    [SerializeField]
    GameObject valueGroup, typeRoomGroup;
    /// <summary>
    /// Stake choices: goldTable fills the win-table list and chipTable the chip-table list, and
    /// each entry becomes one ValueTableCell in instanceCell.
    /// </summary>
    int[] goldTable = { 5, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000}, chipTable = { 1000, 2000, 5000, 10000, 20000, 50000, 100000, 500000 , 1000000, 2000000};
    [SerializeField]
    ValueTableCell cellTable;
    Animator valueAnimator, typeRoomAnimator;
    /// <summary>
    /// Click counters for the stake and table-type dropdowns; an odd value means that dropdown is
    /// shown.
    /// </summary>
    int countValue, countTypeTable;
    public static bool isChipTable;
    [SerializeField]
    GameObject parrentGoldGroup, parrentChipGroup;
    [SerializeField]
    Text txtButtonTypeRoom, txtButtonValue;
    [SerializeField]
    Button[] btnSelectType;
    [SerializeField]
    Sprite imgHighlight, imgOff;
    Button btnSave;
    /// <summary>
    /// bet stays 0 until a stake cell is clicked, and 0 blocks table creation. typeRoom is 1 for
    /// win tables and 0 for chip tables, the reverse of the type button index.
    /// </summary>
    int bet, typeRoom;
    /// <summary>
    /// Indexed the same as imgCheckBox: index 0 gives 2 seats and index 1 gives 4.
    /// </summary>
    int[] maxPlayers = { 2, 4};
    public int maxPlayer;



    void Awake()
    {
        ins = this;
    }

    // Use this for initialization
    void Start()
    {
        valueAnimator = valueGroup.GetComponent<Animator>();
        typeRoomAnimator = typeRoomGroup.GetComponent<Animator>();
        numPlayerControl(1);
        instanceCell();
        btnCellTypeRoom(0);
        // btnCellTypeRoom bumps countTypeTable, so both counters are zeroed afterward and both
        // dropdowns start closed.
        countValue = 0;
        countTypeTable = 0;
    }

    public void btnClosePopup()
    {
        gameObject.GetComponent<Animator>().Play("closePopupCreateTable");
        // Disabling waits a second so the close animation can play first.
        Invoke("disableObj", 1f);
    }

    void instanceCell()
    {
        for (int i = 0; i < goldTable.Length; i++)
        {
            ValueTableCell cell = Instantiate(cellTable);
            cell.value = goldTable[i];
            cell.txt.text = Ultility.FormatNumber(goldTable[i]) + " " + textContent.winName;
            // Passing worldPositionStays false keeps the prefab's local layout inside the grid.
            cell.transform.SetParent(parrentGoldGroup.transform,false);
        }

        for (int i = 0; i < chipTable.Length; i++)
        {
            ValueTableCell cell = Instantiate(cellTable);
            cell.value = chipTable[i];
            cell.txt.text = Ultility.FormatNumber(chipTable[i]) + " " + textContent.chipName;
            cell.transform.SetParent(parrentChipGroup.transform, false);
        }
    }

    void disableObj()
    {
        gameObject.SetActive(false);
    }

    public void numPlayerControl(int index)
    {
        for (int i = 0; i < imgCheckBox.Length; i++)
        {
            if (i == index)
            {
                imgCheckBox[i].SetActive(true);
            }
            else
            {
                imgCheckBox[i].SetActive(false);
            }            
        }
        maxPlayer = maxPlayers[index];
    }
    public void btnChooseValue()
    {
        countValue++;
        if (countValue % 2 == 1)
        {
            valueAnimator.Play("createTable");
            valueGroup.SetActive(true);
        }
        else
        {
            valueGroup.SetActive(false);
        }
        // If the type dropdown is open, making its counter even and hiding it leaves only one
        // dropdown visible.
        if (countTypeTable % 2 == 1)
        {
            countTypeTable++;
            typeRoomGroup.SetActive(false);
        }
    }

    public void btnChooseTypeRoom()
    {                     
        countTypeTable++;
        if (countTypeTable % 2 == 1)
        {
            typeRoomAnimator.Play("openTypeRoom");
            typeRoomGroup.SetActive(true);
        }
        else
        {
            typeRoomGroup.SetActive(false);
        }
        // This mirrors btnChooseValue: an open stake dropdown is closed so the two never show
        // together.
        if(countValue % 2 ==1)
        {
            countValue++;
            valueGroup.SetActive(false);
        }
    }

    public void btnCellTypeRoom(int index)
    {
        if(index == 0)
        {
            txtButtonTypeRoom.text = "Bàn "+ textContent.winName;
            typeRoom = 1;
            parrentChipGroup.transform.parent.gameObject.SetActive(false);
            parrentGoldGroup.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            txtButtonTypeRoom.text = "Bàn " + textContent.chipName;
            typeRoom = 0;
            parrentChipGroup.transform.parent.gameObject.SetActive(true);
            parrentGoldGroup.transform.parent.gameObject.SetActive(false);
        }
        // typeRoom equals the other button's index (index 0 gives typeRoom 1), so these two lines
        // highlight the clicked button and dim the other one.
        btnSelectType[index].image.sprite = imgHighlight;
        btnSelectType[typeRoom].image.sprite = imgOff;
        // A currency switch discards the stored stake, because it belongs to the other list, and
        // the button label returns to its placeholder.
        bet = 0;
        txtButtonValue.text = "Mệnh giá";
        countTypeTable++;
        typeRoomGroup.SetActive(false);
    }

    public void btnCellValue(int value, GameObject btn)
    {
        bet = value;
        // btnSave remembers the last highlighted stake cell, so only one stays highlighted.
        if(btnSave != null)
        {
            btnSave.image.sprite = imgOff;
        }
        btn.GetComponent<Button>().image.sprite = imgHighlight;
        btnSave = btn.GetComponent<Button>();
        // The label's currency follows typeRoom: 0 uses chipName and any other value uses winName.
        if (typeRoom == 0)
        {                      
            txtButtonValue.text = Ultility.FormatNumber(bet)+" "+textContent.chipName;
        }
        else
        {            
            txtButtonValue.text = Ultility.FormatNumber(bet) + " " + textContent.winName;
        }
        countValue++;
        valueGroup.SetActive(false);
    }

    public void createListValueTable()
    {
       
        // A bet of 0 means no stake cell was clicked since the last currency switch.
        if (bet == 0)
        {
            UIHelper.Toast("Vui lòng chọn mệnh giá bàn chơi!", -130);
        }
        else
        {            
            createTable request = new createTable();
            request.bet = bet;
            request.type = typeRoom;
            request.emptyRoom = true;
            request.maxPlayer = maxPlayer;
            UIHelper.ShowLoading(true);
            TemplateWarpRequestBuilder.createTable(request);
        }
    }

}
