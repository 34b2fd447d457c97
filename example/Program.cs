// The start: does the loader's and the game's part. It loads the add-on, gives the local player one item
// at each grid position given as x,y, adds the plugin (its Awake attaches the patches), then refreshes
// the storage panel, lays it out as the engine does before drawing, deposits all, as the player's clicks
// would, and prints what came back.
using System;
using System.Linq;
using HarmonyLib;
using StorageCore;
using StorageCoreSeneaLBridge;
using UnityEngine;
using UnityEngine.UI;

var ui = new StorageUI();
var container = new StorageContainer();
Player.m_localPlayer = new Player();
var playerItems = Player.m_localPlayer.GetInventory().GetAllItems();
foreach (var arg in args)
{
    var xy = arg.Split(',').Select(int.Parse).ToArray();
    playerItems.Add(new ItemDrop.ItemData { m_gridPos = new Vector2i(xy[0], xy[1]) });
}

new GameObject().AddComponent<Plugin>();

ui.RefreshPlayer();
var grid = AccessTools.StaticFieldRefAccess<RectTransform>(typeof(StorageUI), "_playerGrid");
LayoutRebuilder.ForceRebuildLayoutImmediate(grid);
var layout = grid.GetComponent<GridLayoutGroup>();
var slots = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).ToList();
int shown = slots.Count(s => s.GetComponent<RectTransform>().sizeDelta.x == 51f && s.GetComponent<CanvasRenderer>().GetAlpha() == 1f);
int hidden = slots.Count(s => s.localPosition.x == -9999f && s.GetComponent<CanvasRenderer>().GetAlpha() == 0f);
Console.WriteLine($"player grid at ({grid.localPosition.x}, {grid.localPosition.y}); {layout.constraintCount} columns, cell {layout.cellSize.x}x{layout.cellSize.y}, spacing {layout.spacing.x}x{layout.spacing.y}");
Console.WriteLine($"slots shown: {shown}; hidden: {hidden}");

container.DepositAll();
string Positions(System.Collections.Generic.IEnumerable<ItemDrop.ItemData> items) =>
    string.Join(" ", items.Select(i => i.m_gridPos.x + "," + i.m_gridPos.y));
Console.WriteLine("deposited: " + Positions(container.m_items));
Console.WriteLine("left with the player: " + Positions(playerItems));
