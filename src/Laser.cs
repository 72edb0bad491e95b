/*
 * A turret piece that charges m_maxEP lights, one per trigger, and when full fires a beam that
 * sweeps the board in two passes. InitLaser builds the lights and must run before the first
 * update. TriggerEffect starts a charge, DoLogicUpdate advances charging, firing and turning, and
 * DoSingleStep queues a turn of m_rotate degrees. While a turn is playing out, both sweeps use the
 * direction from before the turn.
 */
using UnityEngine;

public class Laser : Stuff
{
	public Laser()
	{
	}
	void Awake()
	{
        m_type = StuffType.laser;
		m_canGrassPass = true;
	}
	public void InitLaser(GridDir dir, int rotate, int EP, int maxEP)
    {
		m_turret = transform.GetChild(0).gameObject;
    	// This undoes the turn applied by any earlier call, so the new lights are placed on an
    	// unturned turret; on the first call m_degreeL is 0.
    	m_turret.transform.Rotate(0,0,m_degreeL);

    	m_dir = dir & GridDir.left;
    	m_dirOld = m_dir;
    	m_rotate = rotate;
    	m_EP = EP;
    	m_maxEP = maxEP;
    	
    	m_degreeL = ((int)dir) * 45;

    	// Lights from an earlier call are removed before the new set is made.
    	for (int i = 0; null != m_light && i < m_light.Length; i++)
    	{
    		Destroy(m_light[i]);
    	}
    	m_light = new GameObject[m_maxEP];
    	for (int i = 0; i < m_maxEP; i++)
    	{
    		// Lights are spread 360 / m_maxEP degrees apart, using the prefab chosen by the light
    		// count.
    		m_light[i] = Instantiate(m_prefabLight[m_maxEP-1], m_turret.transform, true);
    		m_light[i].transform.Rotate(0,0,-360/m_maxEP*i);
    	}

    	// The turret then turns 45 degrees per direction step to face its direction, carrying the
    	// lights with it.
    	m_turret.transform.Rotate(0,0,-m_degreeL);
    	UpdateColor();
    }

    void UpdateColor()
    {
    	for (int i = 0; i < m_maxEP; i++)
    	{
    		Renderer render = m_light[i].GetComponent<Renderer>();
    		float f = 0.25f;
    		if (i < m_EP)
    		{
    			f = 1;
    		}
    		else if (m_epCnt > 0 && i == m_EP)
    		{
    			// The charging light fades up from 0.25 as m_epCnt counts down; the factor below
    			// then breathes between 0.7 and 1 over 61 ticks.
    			f += (16-m_epCnt)/16.0f * (1-0.25f);
    		}

    		int n = (m_breatheCnt > 30) ? 60 - m_breatheCnt : (m_breatheCnt);
			f *= (0.7f + n/30.0f*(1 - 0.7f));

    		render.material.color = new Color(1,1,1,f);

    	}
    }

    void CreateLaserShot()
    {
      MAP().m_audioLaserShoot.Play();
    	GameObject obj = Instantiate(MAP().m_prefabLaserPS, m_turret.transform, false);
    	if(obj)
    	{
    		obj.transform.localPosition = new Vector3(0,0.7f,0);
    		// The shot lasts 60 ticks, and both sweeps run in fixed windows of this count.
    		m_laserCnt = 12 *5;
    	}
    	m_laserHit = 0;
    	m_laserHit2 = 0;
    	// A beam starting in grass spreads grass along its path.
    	m_laserGrass = m_data.InGRASS();
    }

    public override void DoLogicUpdate()
    {
      m_breatheCnt+=1;
      if (m_breatheCnt >60)
      {
        m_breatheCnt = 0;
      }
		UpdateColor();

    	if (m_laserCnt > 0)
    	{
    		m_laserCnt -= 1;

    		// The first sweep runs on even counts 58 down to 42, one cell per step, nine cells in
    		// all. It only plays hit effects, and stops at a laser-stopping piece or the board
    		// edge.
    		if (m_laserCnt <= 12*5 && m_laserCnt > (12-4)*5 && (m_laserCnt%2)==0) // make it slow
    		{
    			m_laserHit += 1;
    			if (m_laserHit < MAP().m_boardRange)
    			{
    				GridPosView pv = GetPosView();
    				// While a turn is still playing out, the beam follows the old direction.
    				GridDir dir = (0 != m_rotateCnt)?m_dirOld:m_dir;
    				switch (dir)
    				{
    					case GridDir.up : 
    						pv.y -= m_laserHit;
    					break;
    					case GridDir.down :
    						pv.y += m_laserHit;
    					break;
    					case GridDir.left :
    						pv.x -= m_laserHit;
    					break;
    					case GridDir.right : 
    						pv.x += m_laserHit;
    					break;
    				}
    				if (MAP().IsGridPosValid(pv))
    				{
    					Stuff stuff = MAP().GetPosStuff(Const.LAYER_CHESS, pv);
    					if (null != stuff)
    					{
    						if (stuff.m_type != StuffType.laser && stuff.CanRemove(RemoveForce.laser))
    						{
    							MAP().m_audioLaserHit.Play();
    							GameObject obj = Instantiate(MAP().m_prefabLaserHitPS, stuff.transform, false);
    						}
    						if (stuff.CanStopLaser())
    						{
    							// Setting this to MAX_GRID_VIEW_NUM ends the sweep, as m_boardRange
    							// is at most that.
    							m_laserHit = Const.MAX_GRID_VIEW_NUM;
    						}
    					}
					}
					else
				   {
				      m_laserHit = Const.MAX_GRID_VIEW_NUM;
				   }
    			}
    		}

    		// make it slow
    		if (m_laserCnt <= (12-6)*5 && m_laserCnt > (12-10)*5 && (m_laserCnt%2)==0)
    		{
    			m_laserHit2 += 1;
    			if (m_laserHit2 < MAP().m_boardRange)
    			{
    				GridPosView pv = GetPosView();
    				GridDir dir = (0 != m_rotateCnt)?m_dirOld:m_dir;
    				switch (dir)
    				{
    					case GridDir.up : 
    						pv.y -= m_laserHit2;
    					break;
    					case GridDir.down :
    						pv.y += m_laserHit2;
    					break;
    					case GridDir.left :
    						pv.x -= m_laserHit2;
    					break;
    					case GridDir.right : 
    						pv.x += m_laserHit2;
    					break;
    				}
    				if (MAP().IsGridPosValid(pv))
    				{
						GridData data = MAP().GetPosData(pv);
						data.m_laserDir = dir;
						// Grass spreads into each cell that can take it until a cell grass cannot
						// pass. Entering a cell already in grass starts spreading.
						if (m_laserGrass)
						{
							if (!data.CanGrassPass())
							{
								m_laserGrass = false;
							}
							if (data.CanGrassFall())
							{
								MAP().CreateStuff("GRAS",pv);
							}
						}
						else if (data.InGRASS())
						{
							m_laserGrass = true;
						}
						
						Stuff stuff = MAP().GetPosStuff(Const.LAYER_CHESS, pv);
    					if (null != stuff)
    					{
    						if (stuff.CanStopLaser())
    						{
    							m_laserHit2 = Const.MAX_GRID_VIEW_NUM;
    						}
    					}
						
						// The cell is cleared after the stop check, so a blocking piece is still
						// hit with the laser force.
						MAP().RemoveStuff(RemoveForce.laser, pv, true);
					}
					else
				   {
				      m_laserHit2 = Const.MAX_GRID_VIEW_NUM;
				   }
    			}
    		}

    		if (m_laserCnt == 0)
    		{
			   MAP().m_audioLaserDown.Play();
    			// Firing drains all lights at the end.
    			m_EP = 0;
    		}
    	}
    	else
    	{
    		// Charging and turning advance only when no shot is running, and turning also waits
    		// for any charge to finish.
    		if (m_epCnt > 0)
    		{
    			m_epCnt -= 1;
    			if (m_epCnt == 0)
    			{
    				m_EP += 1;
    				if (m_EP >= m_maxEP)
    				{
    					CreateLaserShot();
    					MAP().HoldUpDown(Const.LASER_FALL_HOLD);
    				}
    			}
    		}
    		else
    		{
				if (m_rotateCnt != 0)
				{
					if (m_rotateCnt > 0)
					{
						m_rotateCnt -= 1;
						// The turret turns 5 degrees per tick, so a rotate of 90 gives m_rotateCnt
						// 18 and 18 ticks of turning.
						m_turret.transform.Rotate(0,0,-5);
					}
					else
					{
						m_rotateCnt += 1;
						m_turret.transform.Rotate(0,0,+5);
					}
				}
    		}
    	}
    }
    /// <summary>
    /// A turn either way, m_rotateCnt above or below zero, counts as moving.
    /// </summary>
    public override bool IsMoving()
    {
    	return (m_rotateCnt != 0) || (m_laserCnt > 0);
    }


    public override bool RemoveFromGrid(RemoveForce force)
    {
        return (force == RemoveForce.destroy);
    }

    public override bool CanRemove(RemoveForce force)
    {
        switch (force)
        {
            case RemoveForce.nearby: 
            case RemoveForce.sunglasses: 
            case RemoveForce.windglasses: 
            case RemoveForce.laser: 
                return true;
            default:  // nothing
                return false;
        }
    }

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
    	if (triggerEffect)
    	{
    		TriggerEffect(force);
    	}
    }

    public override void TriggerEffect(RemoveForce force)
    {
    	// Triggers while charging, firing or turning are dropped, so each accepted one adds at
    	// most one light.
    	if (m_epCnt <= 0 && m_laserCnt <= 0 && m_rotateCnt == 0)
    	{
          MAP().m_audioLaserUp.Play();
    		m_epCnt = Const.LASER_CHARGE;
    	}
    }

	public override void DoSingleStep()
	{
		m_dirOld = m_dir;
		// Directions step by 45 degrees and wrap through 8 values, so rotate 90 moves direction 7
		// to 1.
		int dir = (int)m_dir;
		dir += m_rotate / 45;
		dir &= 7;
		m_dir = (GridDir)dir;
		m_rotateCnt += m_rotate/5; // logic inside DoLogicUpdate
	}

    public GameObject[] m_prefabLight;

    private int m_maxEP;
    private int m_EP;
    GameObject m_turret;
    private GameObject[] m_light;
    private GridDir m_dir;
    private int m_degreeL;
    private int m_rotate;
    private int m_epCnt;
    private int m_laserCnt;
    private int m_laserHit;
    private int m_laserHit2;
    private bool m_laserGrass;
    private int m_rotateCnt;
    private GridDir m_dirOld;
    private int m_breatheCnt;
}
