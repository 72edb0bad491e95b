/*
 * Creates the IN and OUT trans-portal objects on the map with their stored directions.
 */
using UnityEngine;

public class PortalTrans : Portal
{
    public PortalTrans()
    {
    }

    public override void CreateStuff()
    {
        m_map.CreatePortalTransIN(GetPosIN(), GetDirIN());
        m_map.CreatePortalTransOUT(GetPosOUT(), GetDirOUT());
    }
}
