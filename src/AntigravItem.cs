/// <summary>
/// One item's data: its virtual good's name and whether it is hidden from the player or locked.
/// </summary>
public class AntigravItem
{
    public string VirtualGoodName;
    public bool IsInvisibleToPlayer;
    public bool locked;
}
