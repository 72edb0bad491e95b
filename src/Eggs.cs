/*
 * A board piece that charges three lights, one per trigger, and on the third charge runs a timed
 * shot sequence that drops new chess pieces onto the map's egg places. SetEggType must set the egg
 * type before Start runs, because Start builds the chess and glasses visuals from it.
 * TriggerEffect starts each charge. Once per logic tick, DoLogicUpdate advances the charge, the
 * breathing glow, the shake and the shot states 1 to 5, 8 and 9. UpdateColor draws m_EP, m_epCnt
 * and m_breatheCnt onto the lights.
 */
using UnityEngine;
using System;

public class Eggs : Stuff
{
	public Eggs()
	{
	}
	void Awake()
    {
    	m_type = StuffType.eggs;
    	m_canForceDown = false;
    	m_canGrassPass = true;
    }
	void Start()
    {
    	// Children are read by index: 1 holds the chess, 2 is the mask and 4 to 6 are the three
    	// lights.
    	m_root = transform.GetChild(1).gameObject;
    	m_mask = transform.GetChild(2).gameObject;
    	m_light = new GameObject[3];
    	for (int i = 0; i < 3; i++)
    	{
    		m_light[i] = transform.GetChild(4 + i).gameObject;
    	}

    	m_chessGlasses = 0;
    	// Digits '1' to '6' give types 1 to 6 with no glasses. 'A' to 'F' and 'H' to 'M' give the
    	// same types with glasses 1 or 3, so 'C' gives 67 - 65 + 1 = 3.
    	if (m_eggType >= '1' && m_eggType <= '6')
    	{
    		m_chessType = m_eggType - 48;
    	}
    	else if (m_eggType >= 'A' && m_eggType <= 'F')
    	{
    		m_chessType = m_eggType - 65 + 1;
    		m_chessGlasses = 1;
    	}
    	else if (m_eggType >= 'H' && m_eggType <= 'M')
    	{
    		m_chessType = m_eggType - 72 + 1;
    		m_chessGlasses = 3;
		}
		else
		{
    		// Any other char, including the default '0', picks a random type. The int overload of
    		// Random.Range excludes its upper bound, so this yields 1 to 5. 'S' and 'T' still add
    		// glasses.
    		m_chessType = UnityEngine.Random.Range(1,6);
    		if (m_eggType == 'S')
    		{
    			m_chessGlasses = 1;
    		}
    		else if (m_eggType == 'T')
    		{
    			m_chessGlasses = 3;
    		}
    	}

    	// m_chessType is 1-based, so it is shifted down by one to index the prefab array.
    	m_chess = Instantiate(MAP().m_prefabChessBasic[m_chessType-1], m_root.transform, false);
    	if (m_chessGlasses == 1)
    	{
    		m_addon = Instantiate(MAP().m_prefabSunglasses, m_chess.transform, false);
    	}
    	else if (m_chessGlasses == 3)
    	{
    		m_addon = Instantiate(MAP().m_prefabWindglasses, m_chess.transform, false);
    	}
    	m_root.transform.localScale = new Vector3(m_chessScale, m_chessScale, 1);


    	UpdateColor();

    }


    public void SetEggType(char ctype)
    {
		m_eggType = ctype;
    }

    public void SetEggNum(int num)
    {
		m_eggNum = num;
    }


    void UpdateColor()
    {
		// Lights below m_EP are full and the rest stay at 0.35. The charging light fades up as
		// m_epCnt counts down: m_epCnt 8 gives 0.35 + 0.5 * 0.65 = 0.675.
		for (int i = 0; i < 3; i++) 
		{
			Renderer render = m_light[i].GetComponent<Renderer>();
			float f = 0.35f;
			if (i < m_EP) {
				f = 1;
			} else if (m_epCnt > 0 && i == m_EP) {
				f += (16 - m_epCnt) / 16.0f * (1 - 0.35f);
			}

			// n rises from 0 to 30 and falls back over the 61-tick breathe cycle, scaling alpha
			// between 0.7 and 1. For example, m_breatheCnt 45 gives n 15 and a factor of 0.85.
			int n = (m_breatheCnt > 30) ? 60 - m_breatheCnt : (m_breatheCnt);
			f *= (0.7f + n / 30.0f * (1 - 0.7f));

			render.material.color = new Color (1, 1, 1, f);
		}
    }

    void CreateEggsShot()
    {
    	Instantiate(MAP().m_prefabGhostBallPS,m_root.transform,false);
    }


    void GenerateEggsPos()
    {
    	// m_generate is capped at the number of places found, so fewer pieces drop when the board
    	// has few egg places.
    	m_found = MAP().FindEggsPlaces(out m_array);
    	m_generate = m_eggNum;
    	if (m_generate > m_found)
    		m_generate = m_found;
    }

    public override void DoLogicUpdate()
    {
		m_breatheCnt += 1;
		if (m_breatheCnt > 60) {
			m_breatheCnt = 0;
		}
    	// The shake flips sign and decays by 0.95 each tick until it reaches 1 or below. A start
    	// of 120 first becomes -114, a tilt of -11.4 degrees.
    	if (Mathf.Abs(m_chessShake) > 1.0f)
    	{
    		m_chessShake = -m_chessShake * 0.95f;
    		m_chess.transform.localRotation = Quaternion.AngleAxis(m_chessShake * 0.1f, Vector3.back);
    	}

		switch (m_shotState)
		{
			// State 1 grows chess and mask for 30 ticks, taking the chess scale from 0.7 to about
			// 0.97.
			case 1 : 
			{
    			m_chessScale += 0.009f;
    			m_maskScale += 0.002f;
    			m_shotStep -= 1;
    			if (m_shotStep <= 0)
    			{
    				m_shotState = 2;
    				m_shotStep = 15;
    			}
			} break;
			// State 2 fades the mask out over 15 ticks, then collects the drop places.
			case 2 : 
			{
    			m_shotStep -= 1;
    			GameSupport.SetColor(m_mask, new Color(1,1,1,m_shotStep/15.0f));
    			if (m_shotStep <= 0)
    			{
    				m_shotState = 3;
    				m_shotStep = 15;
    				GenerateEggsPos();
    			}
			} break;
			case 3 :
			{
				// m_shotStep counts from 15 down to 1, so this fires at 15, 10 and 5. At most
				// three pieces drop per shot, and m_EP drains from 3 to 0.
				if ((m_shotStep % 5) == 0) 
				{
					if (m_EP > 0) {
						--m_EP;
					}
					if (m_generate > 0)
					{
						MAP().m_audioEggs.Play();
						// After a successful drop the last entry is moved into the used slot and
						// m_found shrinks, so no place is picked twice.
						int pos = UnityEngine.Random.Range(0, m_found);
						Chess chess = MAP().GetPosChess(m_array[pos]);
						if (null != chess)
						{
							MAP().RemoveChess(m_array[pos]);
						}
						Stuff stuff = null;
						if (m_chessGlasses == 1)
						{
							// The stuff code is CS, then a digit for the glasses kind, then the
							// chess type. Sunglasses pick digit 1 or 2 at random, so type 3 gives
							// CS13 or CS23.
							string s = "CS";
							s += (UnityEngine.Random.Range(0,2)==0)?("1"):("2");
							s += m_chessType.ToString();
							stuff = MAP().CreateStuff(s,m_array[pos]);
							if(stuff != null)
							{
    							stuff.TriggerEffectAfterMove();
							}
						}
						else if (m_chessGlasses == 3)
						{
							string s = "CS3" + m_chessType.ToString();
							stuff = MAP().CreateStuff(s,m_array[pos]);
							if(stuff != null)
							{
    							stuff.TriggerEffectAfterMove();
							}
						}
						else
						{
							string s = "CS0" + m_chessType.ToString();
							stuff = MAP().CreateStuff(s,m_array[pos]);
						}
    					if (stuff != null)
    					{
    						MAP().m_audioFall.pitch = UnityEngine.Random.Range(0.8f,1.0f);
    						MAP().m_audioFall.Play();
    						if (InGRASS())
    						{
    							stuff.BringGrass();
    						}
    						// The new piece jumps from this egg's own view position, with a random
    						// int from 25 to 34 passed along.
    						stuff.SetJumpFrom(GetPosView(), UnityEngine.Random.Range(25,35));

    						m_generate -= 1;
    						m_found -= 1;
    						m_array[pos] = m_array[m_found];
    					}
    					else
    					{
    						Debug.Log("EGGS PLACE NOT READY IN " + m_array[pos].x + "," + m_array[pos].y);
    					}
					}
				}

    			m_shotStep -= 1;
    			Color color=new Color(1,1,1,m_shotStep/15.0f);
    			GameSupport.SetColor(m_chess, color);
    			if (m_addon)
    			{
    				GameSupport.SetColor(m_addon, color);
    			}
    			// Once the chess has faded out, the place list is dropped and both scales return
    			// to their rest values before the fade-in.
    			if (m_shotStep <= 0)
    			{
    				m_shotState = 4;
    				m_shotStep = 15;
	    			m_array = null;
	    			m_found = 0;
	    			m_chessScale = 0.7f;
    				m_maskScale = 1.0f;
   				}

			} break;
			// State 4 waits 15 ticks and state 5 fades mask, chess and glasses back in over 15.
			// States 8 and 9 last one tick each before the egg is idle again.
			case 4 : 
			{
    			m_shotStep -= 1;
    			if (m_shotStep <= 0)
    			{
    				m_shotState = 5;
    			}
			} break;
			case 5 : 
			{
    			m_shotStep += 1;
    			Color color=new Color(1,1,1,m_shotStep/15.0f);
    			GameSupport.SetColor(m_mask, color);
    			GameSupport.SetColor(m_chess, color);
    			if (m_addon)
    			{
    				GameSupport.SetColor(m_addon, color);
    			}
    			if (m_shotStep >= 15)
    			{
    				m_shotState = 8;
    			}
			} break;
			case 8 : 
			{
    			m_shotState = 9;
			} break;
			case 9 : 
			{
    			m_shotState = 0;
			} break;
		}


		// Scales are only pushed while a shot runs; Start wrote the rest value once.
		if (m_shotState > 0) {
			m_root.transform.localScale = new Vector3 (m_chessScale, m_chessScale, 1);
			m_mask.transform.localScale = new Vector3 (m_maskScale, m_maskScale, 1);
		}

    	if (m_epCnt > 0)
    	{
    		m_epCnt -= 1;
    		// The third light filling also spawns the ghost-ball burst on the chess root.
    		if (m_epCnt == 0)
    		{
    			m_EP += 1;
    			if (m_EP >= 3)
    			{
    				CreateEggsShot();
    			}
    		}
    	}
    	UpdateColor();
    }


    /// <summary>
    /// Reports true only for the destroy force.
    /// </summary>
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
    	// A charge starts only when no charge or shot is running and fewer than three lights are
    	// lit. Triggers that arrive during a charge or shot are dropped.
    	if (m_epCnt <= 0 && m_EP < 3 && m_shotState == 0)
    	{
    		m_epCnt = Const.EGGS_CHARGE;
    		m_chessShake = 120;

    		// This charge will light the third lamp, so the shot starts now and the map's up-down
    		// and sweet holds are set for 35 ticks.
    		if (m_EP == 2)
    		{
    			m_shotState = 1;
    			m_shotStep = 30;
    			MAP().HoldUpDown(35);
    			MAP().HoldSweet(35);
    		}
    	}
    }



    char m_eggType = '0';
    /// <summary>
    /// Upper bound on pieces dropped per shot, further capped by free places and by the three drop
    /// steps of state 3.
    /// </summary>
    int m_eggNum = 3;

    GameObject m_root;
    GameObject m_chess;
    int m_chessType;
    GameObject m_addon;
    int m_chessGlasses;
    float m_chessShake;
    float m_chessScale = 0.7f;

    GameObject m_mask;
    float m_maskScale = 1;

    GameObject[] m_light;
    /// <summary>
    /// Lit lights, 0 to 3. m_epCnt counts the current charge down and adds a light when it reaches
    /// zero.
    /// </summary>
    int m_EP;
    int m_epCnt;
    int m_breatheCnt;
    /// <summary>
    /// 0 is idle; other values are the shot steps, each timed by m_shotStep.
    /// </summary>
    int m_shotState;
    int m_shotStep;


    GridPosView[] m_array;
    int m_found;
    int m_generate;
}
