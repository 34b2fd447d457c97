/*
 * Stand-in for the storage add-on, outside code that can't be had here. The plugin finds it by name:
 * StorageUI builds its player grid, one slot for each cell of the 8 by 8 player inventory, and a
 * storage container takes in every item of the local player's inventory on DepositAll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace StorageCore
{
    public class StorageUI
    {
        private const int Columns = 8, Rows = 8;
        private static RectTransform _playerGrid;

        public void RefreshPlayer()
        {
            if (_playerGrid != null) return;
            _playerGrid = new GameObject(typeof(RectTransform)).transform as RectTransform;
            var layout = _playerGrid.gameObject.AddComponent<GridLayoutGroup>();
            layout.constraintCount = Columns;
            layout.cellSize = new Vector2(64f, 64f);
            for (int i = 0; i < Columns * Rows; i++)
            {
                var slot = new GameObject(typeof(RectTransform), typeof(CanvasRenderer));
                slot.transform.SetParent(_playerGrid);
            }
        }
    }

    public class StorageContainer
    {
        public readonly List<ItemDrop.ItemData> m_items = new List<ItemDrop.ItemData>();

        public void DepositAll()
        {
            var playerItems = Player.m_localPlayer.GetInventory().GetAllItems();
            m_items.AddRange(playerItems);
            playerItems.Clear();
        }
    }
}
