// Stand-in for the Optimized ScrollView Adapter grid (frame8.Logic.Misc.Visual.UI,
// frame8.ScrollRectItemsAdapter.Util and .GridView): for a page of items from the scroll position it
// makes cell views from the params' prefab under its content (only while the content is live), reuses
// them and hands each to UpdateCellViewsHolder; 0 items removes the views. A drag on the list scrolls
// it by the rows the finger moved.
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace frame8.Logic.Misc.Visual.UI
{
    public abstract class AbstractViewsHolder
    {
        public RectTransform root;
        public int itemIndex;
    }
}

namespace frame8.ScrollRectItemsAdapter.Util
{
    [System.Serializable]
    public class BaseParams
    {
        public RectTransform content;
        public int pageSize = 20;
    }
}

namespace frame8.ScrollRectItemsAdapter.Util.GridView
{
    [System.Serializable]
    public class GridParams : BaseParams
    {
        public GameObject cellPrefab;
    }

    public abstract class CellViewsHolder : AbstractViewsHolder
    {
        public RectTransform views;

        protected virtual RectTransform GetViews() { return root; }
        public virtual void CollectViews() { views = GetViews(); }
    }

    /// <summary>The list's scroll rect: a finger moving up by a row's height shows the next row.</summary>
    public class ListDrag : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        internal System.Action<int> scrollRows;
        internal float rowHeight;
        float pressed;
        int moved;

        public void OnPointerDown(PointerEventData eventData) { pressed = eventData.position.y; moved = 0; }

        public void OnDrag(PointerEventData eventData)
        {
            int rows = (int)System.Math.Round((eventData.position.y - pressed) / rowHeight);
            if (rows != moved) scrollRows(rows - moved);
            moved = rows;
        }
    }

    public abstract class GridAdapter<TParams, TCellVH> where TParams : GridParams where TCellVH : CellViewsHolder, new()
    {
        readonly List<TCellVH> holders = new List<TCellVH>();
        TParams parameters;
        int count, first;

        Vector2 Cell { get { return ((RectTransform)parameters.cellPrefab.transform).sizeDelta; } }
        int Columns { get { return Mathf.Max(1, (int)(parameters.content.sizeDelta.x / Cell.x)); } }

        public void Init(TParams parameters)
        {
            this.parameters = parameters;
            var drag = parameters.content.gameObject.AddComponent<ListDrag>();
            drag.rowHeight = Cell.y;
            drag.scrollRows = rows => ScrollTo(Mathf.Clamp(first + rows * Columns, 0, Mathf.Max(0, count - parameters.pageSize)));
        }

        public void ChangeItemCountTo(int itemsCount)
        {
            count = itemsCount;
            Host.Print("[grid] item count " + count);
            Refresh();
        }

        /// <summary>
        /// This stub ignores normalizedOffsetFromViewportStart, so the item always lands at the top
        /// of the page; the real adapter places it at that fraction of the viewport.
        /// </summary>
        public void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f)
        {
            first = itemIndex;
            Host.Print("[grid] scroll to " + itemIndex);
            Refresh();
        }

        protected abstract void UpdateCellViewsHolder(TCellVH viewsHolder);

        void Refresh()
        {
            int size = Mathf.Min(count, parameters.pageSize), start = Mathf.Clamp(first, 0, count - size);
            for (int i = holders.Count - 1; i >= size; i--)
            {
                Object.Destroy(holders[i].root.gameObject);
                holders.RemoveAt(i);
            }
            if (parameters.content == null || !parameters.content.gameObject.activeInHierarchy) return;
            for (int i = 0; i < size; i++)
            {
                if (i == holders.Count)
                {
                    holders.Add(new TCellVH { root = (RectTransform)Object.Instantiate(parameters.cellPrefab, parameters.content).transform });
                    holders[i].CollectViews();
                }
                Vector2 cell = Cell, area = parameters.content.sizeDelta;
                int columns = Columns;
                holders[i].root.localPosition = new Vector3((i % columns + 0.5f) * cell.x - area.x / 2, area.y / 2 - (i / columns + 0.5f) * cell.y, 0);
                holders[i].itemIndex = start + i;
                UpdateCellViewsHolder(holders[i]);
            }
        }
    }
}
