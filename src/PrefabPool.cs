/*
 * Holds prefab references assigned in the scene, in one singleton, so other scripts can
 * instantiate them through DGSingleton<PrefabPool>.Instance without fields of their own.
 * LevelButton, for example, places PREFAB_LAST_LEVEL this way. It covers blocks and board items,
 * their effects, and popup windows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : DGSingleton<PrefabPool>
{
    public GameObject PREFAB_BLOCK;
    public GameObject PREFAB_LAST_LEVEL;
    public GameObject PREFAB_ITEM_BOMB;
    public GameObject PREFAB_ITEM_ROCKET_H;
    public GameObject PREFAB_ITEM_ROCKET_V;
    /// <summary>
    /// A list rather than one prefab, so callers must choose an entry by index.
    /// </summary>
    public List<GameObject> PREFAB_ITEM_COLOR_BOMB;
    public GameObject PREFAB_ITEM_RAINBOW_BOMB;
    public GameObject PREFAB_TRAIL_BEAM;
    public GameObject PREFAB_LASER_HIT;
    public GameObject PREFAB_LASER_HIT_ITEM;
    public GameObject PREFAB_EFFECT_ROCKET_H;
    public GameObject PREFAB_EFFECT_ROCKET_V;
    public GameObject PREFAB_EFFECT_ROCKET_C;
    public GameObject PREFAB_EFFECT_BOMB;
    public GameObject PREFAB_EFFECT_SUPER_BOMB;
    public GameObject PREFAB_EFFECT_CROSS_BOMB;
    /// <summary>
    /// Also a list, so callers pick the entry.
    /// </summary>
    public List<GameObject> PREFAB_EFFECT_COLOR_BOMB;
    public GameObject PREFAB_EFFECT_RAINBOW_BOMB;
    public GameObject PREFAB_EFFECT_BRUSH;
    public GameObject PREFAB_BRUSH_PICKER;
    public GameObject PREFAB_POPUP_SETTING;
    public GameObject PREFAB_POPUP_CHEST;
    public GameObject PREFAB_POPUP_NO_CHEST;
    public GameObject PREFAB_POPUP_SUPPORTER;
    public GameObject PREFAB_POPUP_CLEAR;
    public GameObject PREFAB_POPUP_FAIL;
    public GameObject PREFAB_POPUP_BUNDLE_SHOP;
    public GameObject PREFAB_POPUP_CROSS_ADS;
    public GameObject PREFAB_POPUP_ADS_FREE_SHOP;
    public GameObject PREFAB_POPUP_REVIEW;
    public GameObject PREFAB_POPUP_EXIT;
}
