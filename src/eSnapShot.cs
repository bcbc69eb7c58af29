/// <summary>
/// The slots of the snapshot buffers, by the name each script uses them under.
/// </summary>
public enum eSnapShot_bool
{
    ServerBatchMode = 1,
    Key_Use = 2,
}

public enum eSnapShot_short
{
    ActiveSlot_Bullet = 1,
    ActiveSlot_Ammo = 2,
    Inventory_ActiveSlotIndex = 4,
}

public enum eSnapShot_float
{
    Time_ServerTimePredictedByClient = 1,
    ServerTime = 2,
    LocalPlayerTime = 3,
    Health = 5,
    Movement_Pos_X = 6,
    Movement_Pos_Y = 7,
    Movement_Angle = 8,
    Shoot_Angle = 9,
    Shoot_Pos_X = 10,
    Shoot_Pos_Y = 11,
}

public enum eSnapShot_gameObject
{
    Inventory_Slot1 = 1,
    Inventory_Slot2 = 2,
    Inventory_Slot3 = 3,
    Inventory_Slot4 = 4,
    Shoot_Weapon = 5,
}
