/*
 * An electric fence on one side of a grid cell, whose hit points show as up to five balls. Init
 * must run first to store the cell data, side and hit points and to lay out the balls.
 * TriggerEffect then spends one hit point per map frame, detaching the fence from its cell data
 * when the last one goes.
 */
using UnityEngine;

public class Fence : Stuff
{
	public Fence()
	{
	}
    void Awake()
    {
    	m_type = StuffType.fence;
    	m_light = transform.GetChild(0).gameObject;
    	if (null == m_balls)
    	{
    		m_balls = new GameObject[5];
    	}
    }
	public void Init(GridData data, int dir, int hp)
	{
		m_data = data;
		m_dir = dir;
		m_hp = hp;
		m_frame = 0;

		Vector3 p = this.transform.position;
		// Side 0 sits 0.64 above the cell at 90 degrees; any other side sits 0.64 to the left at
		// 180. Cells with odd x + y turn a further 180 degrees.
		if (0 == dir)
		{
			this.m_degree = 90;
			p.y += 0.64f;
		}
		else
		{
			this.m_degree = 180;
			p.x -= 0.64f;
		}
      	this.transform.position = p;
      	GridPosMap gridpos = data.GetPosMap();
      	if (0 != ((gridpos.x + gridpos.y) & 1))
      	{
			this.m_degree += 180;
      	}
		this.transform.localRotation = Quaternion.AngleAxis (this.m_degree, Vector3.forward);

		// Balls are spaced at i / hp, so hp 3 places them at 0, 0.33 and 0.67. Balls at index hp
		// and above are hidden.
		for (int i = 0; i < 5; i++)
		{
			m_balls[i] = this.transform.GetChild(i+1).gameObject;
			if (hp > 1)
			{
				m_balls[i].transform.localPosition = new Vector3(0, i/(float)hp, 0);
			}
			m_balls[i].SetActive((i<hp));
		}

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

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
    	if (triggerEffect)
    	{
    		TriggerEffect(force);
    	}
    }

	public override void DoLogicUpdate()
	{
		float f = UnityEngine.Random.Range(0.85f, 1.0f);
		m_light.transform.localScale = new Vector3(f,1,1);
	}


    public override void TriggerEffect(RemoveForce force)
    {
    	int f = m_data.MAP().GetFrameCount();
    	// A second trigger in the same map frame is dropped, so one frame costs at most one hit
    	// point.
    	if (m_frame == f)
    	{
    		return; // ignore
    	}

    	m_frame = f;

    	switch (m_hp)
    	{
    		// The last hit point scores, detaches the fence from its cell and shrinks and fades it
    		// over 30 frames.
    		case 1 :
    		{
    			m_score = Const.SCORE_FENCE;
    			DoGameScore();
    			m_data.RemoveFence(m_dir);
    			this.ZoomOut(30,true);
    			this.FadeOut(30,true);
    		}break;
    		case 2 : 
    		{
    		}break;
    		case 3 : 
    		{
    		}break;
    		case 4 : 
    		{
    		}break;
    		case 5 : 
    		{
    		}break;
    	}

    	if (m_hp > 0)
    	{
    		MAP().m_audioFenceElectricty.pitch = UnityEngine.Random.Range(0.9f, 1.0f);
    		MAP().m_audioFenceElectricty.Play();
			// The top ball is hidden, a blast spawns where it stood and the remaining balls are
			// respaced over the new hp.
			m_hp--;
			m_balls[m_hp].SetActive(false);
    		GameObject blast = Instantiate(m_prefabBlast, this.transform, true);
			blast.transform.position = m_balls[m_hp].transform.position;
			for (int i = 0; i < m_hp; i++)
			{
				if (m_hp > 0)
				{
					m_balls[i].transform.localPosition = new Vector3(0, i/(float)m_hp, 0);
				}
			}

			
    	}
    		MAP().m_audioFence.Play();
    		SetShake(UnityEngine.Random.Range(240,250));
    }



    public GameObject m_prefabBlast;
    private GameObject m_light;
    private GameObject[] m_balls;
    private int m_dir;
    private int m_hp;
    private int m_frame;
}
