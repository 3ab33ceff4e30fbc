/*
 * The slot reels. columns[c] shows reel c's visible rows. Spin turns every reel and stops them
 * one after another, columnDelay apart, each showing its column of faces (faces[c][r], the room's
 * symbol sprite "slot_{room}_{face}"); SpinDuration is when the last reel stops. ShowLine lights
 * the cells of one paying line after a delay and dims the rest; cells are numbered down each
 * column in turn (cell = column * rows + row). A null line lights every cell again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachine : MonoBehaviour
{
    public LoopingListResult[] columns;
    public float spinTime = 1.5f;
    public float columnDelay = 0.25f;
    public float dimAlpha = 0.4f;

    public float SpinDuration
    {
        get { return spinTime + columnDelay * Mathf.Max(columns.Length - 1, 0); }
    }

    public void Spin(List<int[]> faces)
    {
        ShowLine(null, 0);
        int roomId = Global._G.currentRoom.room.id;

        for (int c = 0; c < columns.Length && c < faces.Count; c++)
        {
            LoopingListResult column = columns[c];
            int[] colFaces = faces[c];
            Sprite[] sprites = new Sprite[Mathf.Min(colFaces.Length, column.resultImages.Length)];
            for (int r = 0; r < sprites.Length; r++)
            {
                string key = string.Format("slot_{0}_{1}", roomId, colFaces[r]);
                sprites[r] = ImageSheet.instance != null && ImageSheet.instance.slotDics.ContainsKey(key) ? ImageSheet.instance.slotDics[key] : column.resultImages[r].sprite;
            }

            // The reel blurs while it turns and settles on its faces when it stops.
            SetColumnAlpha(column, dimAlpha);
            DOVirtual.DelayedCall(spinTime + columnDelay * c, () =>
            {
                column.SetData(sprites);
                SetColumnAlpha(column, 1f);
            }).SetId(SlotUIController.slotMachineDoTweenId);
        }
    }

    public void ShowLine(List<int> matched, float delay)
    {
        if (delay <= 0)
        {
            Highlight(matched);
            return;
        }

        DOVirtual.DelayedCall(delay, () =>
        {
            Highlight(matched);
        }).SetId(SlotUIController.slotMachineDoTweenId);
    }

    private void Highlight(List<int> matched)
    {
        int cell = 0;
        foreach (LoopingListResult column in columns)
        {
            foreach (Image img in column.resultImages)
            {
                Color color = img.color;
                color.a = matched == null || matched.Contains(cell) ? 1f : dimAlpha;
                img.color = color;
                cell++;
            }
        }
    }

    private void SetColumnAlpha(LoopingListResult column, float alpha)
    {
        foreach (Image img in column.resultImages)
        {
            Color color = img.color;
            color.a = alpha;
            img.color = color;
        }
    }
}
