/*
 * Drives a recycling scroll view of leaderboard rows whose data lives in _Params.Data. Each add or
 * remove changes that list first and then tells the adapter which positions changed, so both stay
 * aligned. UpdateViewsHolder then hands the entry at a holder's ItemIndex to its LeaderboardRow,
 * and OnItemsUpdated fires after every change.
 */
using System;
using System.Collections.Generic;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class MyParams : frame8.ScrollRectItemsAdapter.Util.BaseParamsWithPrefabAndData<RankModel>
{
}

public class MyItemViewsHolder : BaseItemViewsHolder
{
}

public class LeaderboardScroll : SRIA<MyParams, MyItemViewsHolder> {

    public UnityEvent OnItemsUpdated;
    
    public int leaderboardMax;
    public bool isLoading = false;

    protected override void Start()
    {
        base.Start();
    }

    protected override MyItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new MyItemViewsHolder();
        instance.Init(_Params.itemPrefab, itemIndex, true, true);

        return instance;
    }

    protected override void UpdateViewsHolder(MyItemViewsHolder newOrRecycled)
    {
        // ItemIndex indexes straight into Data, so Data must already hold the change before
        // InsertItems or RemoveItems runs.
        var rankData = _Params.Data[newOrRecycled.ItemIndex];

        LeaderboardRow row = newOrRecycled.root.GetComponent<LeaderboardRow>();
        if (row != null)
        {
            row.SetData(rankData);
        }
    }

    public void AddItem(RankModel rankData)
    {
        // The index is read before Add, so with 10 rows the new one is inserted at position 10.
        var index = _Params.Data.Count;
        _Params.Data.Add(rankData);
        InsertItems(index, 1);
        if (OnItemsUpdated != null) {
            OnItemsUpdated.Invoke();
        }
    }

    public void AddItemRange(List<RankModel> rankDatas)
    {
        // An empty list changes nothing and raises no event.
        if (rankDatas.Count > 0)
        {
            var index = _Params.Data.Count;
            _Params.Data.AddRange(rankDatas);
            InsertItems(index, rankDatas.Count);
            if (OnItemsUpdated != null) {
                OnItemsUpdated.Invoke();
            }
        }
    }

    public void RemoveItem(RankModel rankData)
    {
        if (_Params.Data.Count == 0)
        {
            return;
        }

        // The position is found before removal so RemoveItems knows which slot went; Remove
        // deletes the same first equal entry.
        var index = _Params.Data.IndexOf(rankData);
        if (index < 0)
        {
            return;
        }
        _Params.Data.Remove(rankData);
        RemoveItems(index, 1);
        if (OnItemsUpdated != null) {
            OnItemsUpdated.Invoke();
        }
    }
    
    void ItemCountChange(int newCount)
    {
        // Rebuilds the views from the current Data count.
        ResetItems(_Params.Data.Count);
        if (OnItemsUpdated != null) {
            OnItemsUpdated.Invoke();
        }
    }
}
