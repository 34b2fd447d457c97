using System.Linq;
using HarmonyLib;
using StorageCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StorageCoreSeneaLBridge.Tests
{
    /// <summary>
    /// Harmony patches are process-wide, so the add-on is loaded and the plugin added once, as the
    /// loader does, before the first test; the tests share one class and so run one after another.
    /// </summary>
    public class BridgeTests
    {
        private static readonly StorageUI Ui;

        static BridgeTests()
        {
            Ui = new StorageUI();
            // AddComponent runs Awake, so the patches are attached before any test method runs.
            new GameObject().AddComponent<Plugin>();
        }

        [Fact]
        public void AwakeAttachesLayoutAndDepositPatches()
        {
            var refresh = Harmony.GetPatchInfo(AccessTools.Method(typeof(StorageUI), nameof(StorageUI.RefreshPlayer)));
            Assert.Contains(refresh.Postfixes, p => p.PatchMethod.DeclaringType == typeof(StorageUI_Refresh_Patch));
            var deposit = Harmony.GetPatchInfo(AccessTools.Method(typeof(StorageContainer), nameof(StorageContainer.DepositAll)));
            Assert.Contains(deposit.Prefixes, p => p.PatchMethod.DeclaringType == typeof(StorageCore_Deposit_Patch));
            Assert.Contains(deposit.Postfixes, p => p.PatchMethod.DeclaringType == typeof(StorageCore_Deposit_Patch));
        }

        [Fact]
        public void RefreshGivesThePlayerGridAnEightBySevenLayoutAndKeepsIt()
        {
            Ui.RefreshPlayer();
            var grid = AccessTools.StaticFieldRefAccess<RectTransform>(typeof(StorageUI), "_playerGrid");
            var layout = grid.GetComponent<GridLayoutGroup>();
            Ui.RefreshPlayer();
            // Slot positions are only set by this layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(grid);

            Assert.Same(layout, grid.GetComponent<GridLayoutGroup>());
            Assert.Single(grid.gameObject.GetComponentsInChildren<GridLayoutGroup>());
            Assert.Equal(GridLayoutGroup.Constraint.FixedColumnCount, layout.constraint);
            Assert.Equal(8, layout.constraintCount);
            Assert.Equal(new Vector2(51f, 51f), layout.cellSize);
            Assert.Equal(new Vector2(4f, 4f), layout.spacing);
            Assert.Equal(GridLayoutGroup.Corner.UpperLeft, layout.startCorner);
            Assert.Equal(GridLayoutGroup.Axis.Horizontal, layout.startAxis);
            Assert.Equal(new Vector3(12f, -36f, 0f), grid.localPosition);

            Assert.Equal(64, grid.childCount);
            for (int i = 0; i < 64; i++)
            {
                var slot = grid.GetChild(i);
                // Hidden or shown follows child order: 56 is 8 columns times 7 rows.
                Assert.Equal(i < 56 ? 1f : 0f, slot.GetComponent<CanvasRenderer>().GetAlpha());
                if (i >= 56) Assert.Equal(new Vector3(-9999f, -9999f, 0f), slot.localPosition);
                else
                {
                    Assert.Equal(new Vector2(51f, 51f), slot.GetComponent<RectTransform>().sizeDelta);
                    // Each step is 51 cell plus 4 spacing, 55 in all; slot 9 sits at column 1, row
                    // 1, so (55, -55).
                    Assert.Equal(new Vector3(i % 8 * 55f, -(i / 8) * 55f, 0f), slot.localPosition);
                }
            }
        }

        [Fact]
        public void DepositAllLeavesRowsSevenAndBelowWithThePlayer()
        {
            Player.m_localPlayer = new Player();
            var playerItems = Player.m_localPlayer.GetInventory().GetAllItems();
            // Rows 0 and 6 fall below the cutoff of 7, and rows 7 and 8 fall at or above it.
            var items = new[] { 0, 6, 7, 8 }.Select(y => new ItemDrop.ItemData { m_gridPos = new Vector2i(1, y) }).ToArray();
            playerItems.AddRange(items);
            var container = new StorageContainer();

            container.DepositAll();
            // A second deposit only finds the protected items, and it must neither store them nor
            // add them back twice.
            container.DepositAll();

            Assert.Equal(new[] { items[0], items[1] }, container.m_items);
            // Postfix appends the returned items, so the order is not fixed and is sorted before
            // comparing.
            Assert.Equal(new[] { items[2], items[3] }, playerItems.OrderBy(i => i.m_gridPos.y));
        }
    }
}
