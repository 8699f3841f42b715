using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The hangar's items, three of each kind: the first owned from the start, the others bought as
/// the virtual good of their name; the third is hidden until then.
/// </summary>
public class ItemDatabaseData
{
    public List<AntigravItem> SkinsList = Items("Skin");
    public List<AntigravItem> ShipList = Items("Ship");
    public List<AntigravItem> WingList = Items("Wing");
    public List<AntigravItem> TransList = Items("Trans");
    public List<AntigravItem> PlatingList = Items("Plating");

    private static List<AntigravItem> Items(string kind)
    {
        return Enumerable.Range(1, 3).Select(i => new AntigravItem { VirtualGoodName = kind + "_0" + i, locked = i > 1, IsInvisibleToPlayer = i == 3 }).ToList();
    }
}
