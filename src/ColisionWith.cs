/// <summary>
/// Which player colours an item accepts: any, the item's own, or the other one.
/// </summary>
public enum ColisionWith
{
    AllColor,
    SameColor,
    DifferentColor
}
