/*
 * Sets the slot grid's cell size once in Awake from the current room id: 793 uses 105 by 140, 794
 * uses 125 by 140, and any other room uses 140 by 140.
 */
using UnityEngine.UI;
using UnityEngine;
public class ResizeColumn : MonoBehaviour
{
    GridLayoutGroup grid;
    int SLOT_FRUIT = 793;
    int SLOT_PIKACHU = 794;
    int SLOT_JQK = 795;
    // Use this for initialization
    void Awake()
    {
        grid = gameObject.GetComponent<GridLayoutGroup>();
        if (Global._G.currentRoom.room.id == SLOT_FRUIT)
        {
            grid.cellSize = new Vector2(105, 140);
        }
        else if (Global._G.currentRoom.room.id == SLOT_PIKACHU)
        {
            grid.cellSize = new Vector2(125, 140);
        }
        else
        {
            grid.cellSize = new Vector2(140, 140);
        }
    }
}
