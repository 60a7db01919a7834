/*
 * Fills a grid scroll view with the numbers 1 to 1000 each time the component is enabled, then
 * empties it when disabled. The nested adapter stores the numbers in a list and sets the grid's
 * item count after each change, and each shown cell is built from its number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI;
using frame8.ScrollRectItemsAdapter.Util;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using System.Linq;

public class MapEditorScroll : MonoBehaviour
{
	public GridParams _params;
	public MyGridAdapter gridAdapter;

	void Awake()
	{
		// The adapter is created here because OnEnable uses it, and Unity runs Awake before
		// OnEnable.
		gridAdapter = new MyGridAdapter(_params);
	}

	void OnEnable()
	{
		gridAdapter.Clear();
		List<int> datas = new List<int>();
		for (int i = 1; i <= 1000; i++)
		{
			datas.Add(i);
		}
		gridAdapter.AddRange(datas);
		gridAdapter.ChangeItemCountTo(datas.Count);
		// The stored value is integer-divided by 5, then 1 is subtracted, with a floor of 0. For
		// example, 23 gives 3, and the default 1 gives 0.
		gridAdapter.ScrollTo(Mathf.Max(0, PlayerPrefs.GetInt("EDITOR_LAST_EDIT", 1) / 5 - 1), 0f);
	}

	void OnDisable()
	{
		gridAdapter.Clear();
	}

	public sealed class ItemViewHolder : CellViewsHolder
	{
		/// <summary>
		/// A cell's views are found under its child named "Views".
		/// </summary>
		protected override RectTransform GetViews() { return root.Find("Views") as RectTransform; }

		public override void CollectViews()
		{
			base.CollectViews();
		}
	}

	public class MyGridAdapter : GridAdapter<GridParams, ItemViewHolder>
	{
		List<int> rowList = new List<int>();
		public MyGridAdapter(GridParams parms) { Init(parms); }

		protected override void UpdateCellViewsHolder(ItemViewHolder newOrRecycled)
		{
			EditorStageButton button = newOrRecycled.root.GetComponent<EditorStageButton>();
			if (button != null)
			{
				// The item index reads straight from the list, so the item count must match the
				// list length. Cells that have no EditorStageButton are left unchanged.
				button.Build(rowList[newOrRecycled.itemIndex]);
			}
		}
		public void Add(int newModel)
		{
			rowList.Add(newModel);
			ChangeItemCountTo(rowList.Count);
		}
		public void AddRange(IEnumerable<int> newModels)
		{
			rowList.AddRange(newModels);
			ChangeItemCountTo(rowList.Count);
		}
		public void Clear()
		{
			rowList.Clear();
			ChangeItemCountTo(rowList.Count);
		}
	}
}
