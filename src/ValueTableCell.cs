/*
 * A stake option cell; a click passes its value and itself to CreateTableControl.
 */
using UnityEngine;
using UnityEngine.UI;
public class ValueTableCell : MonoBehaviour
{
    public int value;
    public Text txt;
    public void click()
    {       
        CreateTableControl.ins.btnCellValue(value, gameObject);
    }
}
