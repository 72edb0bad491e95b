/*
 * A jelly piece with hit points, removed by nearby matches, glasses, ghost or laser but not by a
 * move, and scoring only at its last hit point.
 */
using UnityEngine;

public class Jelly : StuffHP
{
	public Jelly()
	{
	}
    void Awake()
    {
    	m_type = StuffType.jelly;
    	m_canForceDown = false;
    }
	public override bool CanRemove(RemoveForce force)
	{
		switch (force)
		{
			case RemoveForce.nearby: 
			case RemoveForce.sunglasses: 
			case RemoveForce.windglasses: 
			case RemoveForce.ghost: 
			case RemoveForce.laser: 
				return true;
			default:  // nothing
				return false;
		}
	}

    public override void TriggerEffect(RemoveForce force)
    {
    	switch (m_hp)
    	{
    		case 1 :
    		{
    			m_score = Const.SCORE_JELLY;
    		} break;
    		case 2 : 
    		{

    		} break;
    		case 3 : 
    		{

    		} break;
    		case 4 : 
    		{

    		} break;
    	}
    }
}
