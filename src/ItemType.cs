/// <summary>
/// Pickup types in the order of InventoryController.CollectItem's types 0, 1 and 2.
/// </summary>
public enum ItemType
{
    Coin,
    Key,
    Potion
}
