/*
 * Creates the IN and OUT wall-portal objects on the map with their stored directions.
 */
using UnityEngine;

public class PortalWall : Portal
{
    public PortalWall()
    {
    }

    public override void CreateStuff()
    {
        m_map.CreatePortalWallIN(GetPosIN(), GetDirIN());
        m_map.CreatePortalWallOUT(GetPosOUT(), GetDirOUT());
    }
}
