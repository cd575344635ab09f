/// <summary>
/// Home furniture config types (home_furniture.type) for the room surfaces rather than pieces:
/// floor skins and wall skins. Both are at or above FurnitureConst.FURNITURE_TYPE_HOME, the
/// first type that covers a whole room.
/// </summary>
public enum furnitureType
{
    Floor = Furniture.FurnitureConst.FURNITURE_TYPE_HOME,
    PutOnWall = Furniture.FurnitureConst.FURNITURE_TYPE_HOME + 1,
}

/// <summary>
/// Ids of the default floor and wall a home starts with. They are not bag items, so the decorate
/// screen never counts them against the bag. The default wall id 1 is sent to the server as 0
/// (FurnitureDataManager's save request).
/// </summary>
public enum furnitureID
{
    IDFloor = 0,
    IDWall = 1,
}
