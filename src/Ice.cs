/*
 * An ice piece with hit points that plays its sound on every hit and sets its score only on the
 * last one.
 */
using UnityEngine;

public class Ice : StuffHP
{
	public Ice()
	{
	}
    void Awake()
    {
    	m_type = StuffType.ice;
    	m_canForceDown = false;
    	m_canGrassPass = true;
    }
	public override bool CanRemove(RemoveForce force)
	{
		switch (force)
		{
			case RemoveForce.move: 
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
      MAP().m_audioIce.Play();
      if (force == RemoveForce.laser)
      {
         // A laser hit also spawns a ghost-ball burst at double size, placed on this cell through
         // the map's offset fix.
         GameObject obj = Instantiate(MAP().m_prefabGhostBallPS,MAP().transform,true);
         MAP().FixObjectOffset(obj, GetPosMap());
         obj.transform.localScale = new Vector3(2,2,2);
      }
    	switch (m_hp)
    	{
    		case 1 :
    		{
    			m_score = Const.SCORE_ICE;
    		} break;
    		case 2 : 
    		{

    		} break;
    	}
    }
}
