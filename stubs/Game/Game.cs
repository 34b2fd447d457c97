/*
 * Stand-in for the game's own classes that the plugin calls, a host that can't be had here: the local
 * player, its inventory (a live item list) and the items with their grid positions.
 */
using System.Collections.Generic;

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class ItemDrop
{
    public class ItemData
    {
        public Vector2i m_gridPos;
    }
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();
    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
}

public class Player
{
    public static Player m_localPlayer;
    private readonly Inventory m_inventory = new Inventory();
    public Inventory GetInventory() => m_inventory;
}
