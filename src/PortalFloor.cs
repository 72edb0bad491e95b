/*
 * Creates the IN and OUT floor-portal objects on the map without directions.
 */
using UnityEngine;

public class PortalFloor : Portal
{
    public PortalFloor()
    {
    }

    public override void CreateStuff()
    {
        m_map.CreatePortalFloorIN(GetPosIN());
        m_map.CreatePortalFloorOUT(GetPosOUT());
    }
}
