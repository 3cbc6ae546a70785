/// <summary>
/// The colour of a player or an item; Gray is the default and means "no colour chosen".
/// </summary>
public enum ObjectColor
{
    Gray,
    Rose,
    Bleu
}
