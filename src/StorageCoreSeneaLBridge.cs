/*
 * Fits the storage add-on's player inventory panel into the reworked interface and keeps bulk
 * deposits away from the lower inventory rows. Awake looks up the add-on's UI type by name and
 * attaches a layout postfix to its RefreshPlayer method. It also attaches a prefix/postfix pair to
 * every deposit-style method it finds. The deposit prefix lifts items out of the local player's
 * item list, parks them in a shared static list, and the postfix restores them. The layout postfix
 * restyles the add-on's static player grid after each refresh.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace StorageCoreSeneaLBridge
{
    /// <summary>
    /// Both dependencies are hard, so the loader skips this plugin unless both are present.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("seneaL.valheim.ui", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("valheim.storagecore", BepInDependency.DependencyFlags.HardDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.telsarix.storagecoresenealbridge";
        public const string PluginName = "StorageCore SeneaL UI Bridge";
        public const string PluginVersion = "1.3.0";
        public static BepInEx.Logging.ManualLogSource Log;

        /// <summary>
        /// Every lookup is by name, so a missing type or method just means that patch is never
        /// attached. Any exception is logged and swallowed, which can leave patches attached before
        /// the failure in place.
        /// </summary>
        private void Awake()
        {
            Log = Logger;
            Log.LogInfo("Plugin " + PluginName + " v" + PluginVersion + " loaded! Applying reflection-free direct patches...");

            try
            {
                var harmony = new Harmony(PluginGUID);
                // A null result here skips all patching, including the deposit protection.
                Type storageUIType = AccessTools.TypeByName("StorageCore.StorageUI");
                if (storageUIType != null)
                {
                    MethodInfo refreshMethod = AccessTools.Method(storageUIType, "RefreshPlayer");
                    if (refreshMethod != null)
                    {
                        harmony.Patch(refreshMethod,
                            postfix: new HarmonyMethod(typeof(StorageUI_Refresh_Patch), nameof(StorageUI_Refresh_Patch.Postfix)));
                    }
                    
                    // Scan StorageCore types for bulk deposit methods
                    // Every method named DepositAll, StoreAll or MoveAll is patched, static or
                    // instance and every overload, provided its type's name contains Container,
                    // Storage or Inventory. The prefix and postfix take no parameters, so they
                    // attach to any signature.
                    foreach (var t in storageUIType.Assembly.GetTypes())
                    {
                        if (t.Name.Contains("Container") || t.Name.Contains("Storage") || t.Name.Contains("Inventory"))
                        {
                            var methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                            foreach (var m in methods)
                            {
                                if (m.Name == "DepositAll" || m.Name == "StoreAll" || m.Name == "MoveAll")
                                {
                                    harmony.Patch(m, 
                                        prefix: new HarmonyMethod(typeof(StorageCore_Deposit_Patch), nameof(StorageCore_Deposit_Patch.Prefix)),
                                        postfix: new HarmonyMethod(typeof(StorageCore_Deposit_Patch), nameof(StorageCore_Deposit_Patch.Postfix)));
                                }
                            }
                        }
                    }

                    Log.LogInfo("Successfully attached direct layout and item deposit protection safeguards.");
                }
            }
            catch (Exception ex)
            {
                Log.LogError("Bridge layout initialization encountered an error: " + ex);
            }
        }
    }

    public static class StorageCore_Deposit_Patch
    {
        /// <summary>
        /// Holds the items Prefix took out until Postfix puts them back. It is a single static
        /// list, so each Prefix must be followed by its Postfix before the next deposit.
        /// </summary>
        private static List<ItemDrop.ItemData> _shelteredItems = new List<ItemDrop.ItemData>();

        public static void Prefix()
        {
            try
            {
                if (Player.m_localPlayer == null) return;
                var inventory = Player.m_localPlayer.GetInventory();
                if (inventory == null) return;

                // The list returned here is edited in place, so removed items are missing from the
                // inventory while the deposit method runs.
                var allItems = inventory.GetAllItems();
                if (allItems == null) return;

                // Walking backwards keeps RemoveAt from shifting entries not yet visited. If items
                // at indexes 3 and 4 are both protected, index 4 goes first and index 3 still
                // points at the right item.
                for (int i = allItems.Count - 1; i >= 0; i--)
                {
                    var item = allItems[i];
                    if (item == null) continue;

                    // Hide safe/sheltered row (Row 7 and above) from vanilla collection
                    if (item.m_gridPos.y >= 7)
                    {
                        _shelteredItems.Add(item);
                        allItems.RemoveAt(i);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Items are appended at the end, so list order can change, but each item keeps its own
        /// m_gridPos. With nothing parked, it returns at once.
        /// </summary>
        public static void Postfix()
        {
            try
            {
                if (_shelteredItems.Count == 0 || Player.m_localPlayer == null) return;
                var inventory = Player.m_localPlayer.GetInventory();
                if (inventory == null) return;

                var allItems = inventory.GetAllItems();
                if (allItems == null) return;

                foreach (var item in _shelteredItems)
                {
                    allItems.Add(item);
                }
                // Clearing stops the next deposit from adding the same items a second time.
                _shelteredItems.Clear();
            }
            catch { }
        }
    }

    public static class StorageUI_Refresh_Patch
    {
        /// <summary>
        /// Runs after every RefreshPlayer and re-reads the grid each time, so the layout is
        /// reapplied whenever the add-on rebuilds its slots.
        /// </summary>
        public static void Postfix()
        {
            try
            {
                Type storageUIType = AccessTools.TypeByName("StorageCore.StorageUI");
                if (storageUIType == null) return;

                // The grid is read as a static field of the UI type, so there is one shared grid,
                // not one per instance.
                RectTransform playerGrid = AccessTools.StaticFieldRefAccess<RectTransform>(storageUIType, "_playerGrid");
                if (playerGrid == null) return;

                int childCount = playerGrid.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = playerGrid.GetChild(i);
                    if (child == null || child.gameObject == null) continue;

                    // The layout group places every slot that does not ignore layout, so the slots
                    // past the viewport are left out of it and stay where they are moved below.
                    (child.GetComponent<LayoutElement>() ?? child.gameObject.AddComponent<LayoutElement>()).ignoreLayout = i >= 56;

                    // 56 is 8 columns times 7 rows, counted by child order under the grid, not by
                    // inventory position.
                    if (i >= 56) // Clean layout: index 0 to 55 represents the 8x7 viewport
                    {
                        // Slots beyond the viewport are hidden using alpha and moved off-screen.
                        foreach (var renderer in child.gameObject.GetComponentsInChildren<CanvasRenderer>())
                        {
                            if (renderer != null) renderer.SetAlpha(0f);
                        }
                        // Move off-screen
                        RectTransform rt = child.GetComponent<RectTransform>();
                        // Checking x first avoids rewriting the position of slots already moved
                        // off-screen on every refresh.
                        if (rt != null && rt.localPosition.x != -9999f)
                        {
                            rt.localPosition = new Vector3(-9999f, -9999f, 0f);
                        }
                    }
                    else
                    {
                        // Compactify visible slots
                        RectTransform rt = child.GetComponent<RectTransform>();
                        // Sets each visible slot to 51 by 51, the same cell size the grid layout
                        // below uses.
                        if (rt != null && rt.sizeDelta.x != 51f)
                        {
                            rt.sizeDelta = new Vector2(51f, 51f);
                        }

                        foreach (var renderer in child.gameObject.GetComponentsInChildren<CanvasRenderer>())
                        {
                            if (renderer != null) renderer.SetAlpha(1f);
                        }
                    }
                }

                // Replace a GridLayoutGroup that uses a different cell size
                GridLayoutGroup gridLayout = playerGrid.GetComponent<GridLayoutGroup>();
                // A layout whose cell size is already 51 is treated as this code's own and kept.
                if (gridLayout != null && gridLayout.cellSize.x != 51f)
                {
                    UnityEngine.Object.DestroyImmediate(gridLayout);
                }

                // A newly added layout starts with a cell size other than 51, so it always gets
                // configured. The finished grid is 8×51+7×4 = 436 wide and 7×51+6×4 = 381 tall.
                GridLayoutGroup glg = playerGrid.GetComponent<GridLayoutGroup>() ?? playerGrid.gameObject.AddComponent<GridLayoutGroup>();
                if (glg != null && glg.cellSize.x != 51f)
                {
                    glg.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    glg.constraintCount = 8;
                    glg.cellSize = new Vector2(51f, 51f);
                    glg.spacing = new Vector2(4f, 4f);
                    glg.startCorner = GridLayoutGroup.Corner.UpperLeft;
                    glg.startAxis = GridLayoutGroup.Axis.Horizontal;
                }

                // Re-anchor the player grid panel
                if (playerGrid.localPosition.y != -36f)
                {
                    playerGrid.localPosition = new Vector3(12f, -36f, playerGrid.localPosition.z);
                }
            }
            catch (Exception ex)
            {
                // Log is set in Awake, so it is checked here in case that has not happened.
                if (Plugin.Log != null)
                {
                    Plugin.Log.LogError("Refresh bridge patch encountered an execution error: " + ex);
                }
            }
        }
    }
}
