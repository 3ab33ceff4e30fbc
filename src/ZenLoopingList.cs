/*
 * Base of a scrolling reel of pooled items laid out by a GridLayoutGroup. Awake caches the reel's
 * RectTransform and cell size, pools the item prefab and fills allItems with visibleCount items,
 * so a spin started in the same frame the reel is first shown already finds them. DoSpin appends
 * the results and scrolls them into view; subclasses give the scroll its shape.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZenLoopingList : MonoBehaviour
{
    public GameObject itemPrefab;
    public GameObject resultPanel;
    public int visibleCount = 5;

    [HideInInspector]
    public List<GameObject> allItems = new List<GameObject>();
    [HideInInspector]
    public RectTransform rect;
    [HideInInspector]
    public Vector2 cellSize;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();
        if (grid != null)
        {
            cellSize = grid.cellSize;
        }

        ObjectPoolExtensions.CreatePool(itemPrefab, visibleCount * 3);
        while (allItems.Count < visibleCount)
        {
            GameObject item = itemPrefab.Spawn();
            item.transform.SetParent(transform, false);
            allItems.Add(item);
        }
    }

    public virtual void Start()
    {
    }

    public virtual IEnumerator DoSpin(float time, int[] results)
    {
        yield break;
    }
}
