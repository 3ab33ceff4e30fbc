/*
 * Shows slot result images. Start loads each image from ImageSheet by the current room id and a
 * 1-based position; for example, room 793, slot 0 uses key slot_793_1. SetData replaces the first
 * sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopingListResult : MonoBehaviour
{
    public Image[] resultImages;
    // Use this for initialization
    void Start()
    {
        var roomid = Global._G.currentRoom.room.id;

        for (int i = 0; i < resultImages.Length; i++)
        {
            var key = string.Format("slot_{0}_{1}", roomid, (i + 1));
            resultImages[i].sprite = ImageSheet.instance.slotDics[key];
        }
    }

    public void SetData(params Sprite[] sprites)
    {
        for (var i = 0; i < sprites.Length; i++)
        {
            resultImages[i].sprite = sprites[i];
        }
    }
}
