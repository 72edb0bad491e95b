/*
 * Holds a portal's type and in/out flag, which subclasses set in Awake, and can destroy the portal
 * object.
 */
using UnityEngine;

public class PortalBase : MonoBehaviour 
{ 
	protected PortalType m_type;
	protected int m_io;
	
	public PortalType GetPortalType() { return m_type; }
	public int GetIO() { return m_io; }
	
	// 销毁自身
	public void DestroyPortal()
	{
		Destroy(gameObject);
	}
}
