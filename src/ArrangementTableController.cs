/*
 * Holds tableCell references and clear destroys all of their GameObjects.
 */
using UnityEngine;

public class ArrangementTableController : MonoBehaviour
{
    public tableCell[] tables;
    // Use this for initialization
    void Start()
    {

    }

    public void clear()
    {
        for(int i = 0; i < tables.Length; i++)
        {
            // The array keeps the destroyed references afterwards.
            Destroy(tables[i].gameObject);
        }
    }

    public static void arrangementDefault()
    {

    }
}
