// Stand-in for SRIA (frame8's ScrollRect Items Adapter): one views holder per data item, no recycling.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using frame8.ScrollRectItemsAdapter.Util;

namespace frame8.ScrollRectItemsAdapter.Util
{
	public class BaseParams { }

	public class BaseParamsWithPrefabAndData<T> : BaseParams
	{
		public GameObject itemPrefab;
		public List<T> Data = new List<T>();
	}
}

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
	public class BaseItemViewsHolder
	{
		public Transform root;
		public int ItemIndex;

		/// <summary>
		/// callCollectViews is ignored, as this stub has no CollectViews step, which the real Init
		/// calls after instantiating the prefab.
		/// </summary>
		public void Init(GameObject prefab, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
		{
			root = Object.Instantiate(prefab).transform;
			ItemIndex = itemIndex;
			if (activateRootGameObject) root.gameObject.SetActive(true);
		}
	}

	public abstract class SRIA<TParams, TItemViewsHolder> : MonoBehaviour
		where TParams : BaseParams, new()
		where TItemViewsHolder : BaseItemViewsHolder
	{
		public TParams _Params;
		readonly List<TItemViewsHolder> views = new List<TItemViewsHolder>();

		protected virtual void Awake() { if (_Params == null) _Params = new TParams(); }
		protected virtual void Start() { }
		protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
		protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

		public int GetItemsCount() => views.Count;

		public void InsertItems(int index, int count)
		{
			for (int i = index; i < index + count; i++) views.Insert(i, CreateViewsHolder(i));
			Refresh(index);
		}

		public void RemoveItems(int index, int count)
		{
			for (int i = index; i < index + count; i++) Destroy(views[i].root.gameObject);
			views.RemoveRange(index, count);
			Refresh(index);
		}

		public void ResetItems(int count)
		{
			RemoveItems(0, views.Count);
			InsertItems(0, count);
		}

		// Rows from `from` on are renumbered, re-appended in item order under the content (SetParent moves a child last) and redrawn.
		void Refresh(int from)
		{
			var sr = GetComponent<ScrollRect>();
			Transform parent = sr != null && sr.content != null ? sr.content : transform;
			for (int i = from; i < views.Count; i++)
			{
				var v = views[i];
				v.ItemIndex = i;
				v.root.SetParent(parent, false);
				UpdateViewsHolder(v);
			}
		}
	}
}
