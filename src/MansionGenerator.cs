/*
 * Registers itself as MasterManager.Generator and, in Awake, gathers every DemoConnection and
 * DemoItem on itself and its descendants, inactive ones included. Generate then creates all door
 * connections before placing any item. The three key items are what DemoConnection hands out for
 * master locks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MansionGenerator : MonoBehaviour
{
    [Space]
    private List<DemoConnection> connections = new List<DemoConnection>();
    private List<DemoItem> items = new List<DemoItem>();

    public ItemObject TreeKey;
    public ItemObject HourglassKey;
    public ItemObject PhoenixKey;

    public void Awake()
    {
        MasterManager.Generator = this;
        foreach (Transform child in gameObject.GetComponentsInChildren<Transform>(true))
        {
            DemoConnection connection;
            if (child.TryGetComponent(out connection))
            {
                connections.Add(connection);
            }

            DemoItem item;
            if (child.TryGetComponent(out item))
            {
                items.Add(item);
            }
        }
    }

    public void Generate()
    {
        for (int i = 0; i < connections.Count; i++)
        {
            connections[i].CreateConnection();
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].PlaceItem();
        }
    }


}
