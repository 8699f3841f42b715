/*
 * Holds the item data; Awake makes this instance the static Instance.
 */
using UnityEngine;

public class ItemDatabase : MonoBehaviour
{
    public static ItemDatabase Instance;

    public ItemDatabaseData ItemData = new ItemDatabaseData();

    void Awake()
    {
        Instance = this;
    }
}
