/*
 * A goal piece that fades in over 15 frames while its view position lies inside the 9 by 9 board,
 * and fades out while outside.
 */
using UnityEngine;

public class Goal : Stuff
{
	public Goal()
	{
	}
    void Awake()
    {
    	m_type = StuffType.goal;
    	m_canGrassFall = true;
    	m_canGrassPass = true;
    }
    void Update()
    {
    	this.UpdateShake();
    	GridPosView pv = this.GetPosView();
    	bool outside = pv.x < 0 || pv.x >= 9 || pv.y < 0 || pv.y >= 9;
    	int fade = m_fcnt;
    	if (outside)
    	{
    		if (m_fcnt > 0)
    		{
    			m_fcnt -= 1;
    		}
    	}
    	else
    	{
    		if (m_fcnt < 15)
    		{
    			m_fcnt += 1;
    		}
		}

		// The material is written only on frames where the fade count changed.
		if (fade != m_fcnt)
		{
			float f = m_fcnt / 15.0f;
			Renderer render = GetComponent<Renderer>();

    		Color color = new Color(1,1,1,f);
    		render.material.color = color;
		}
    }

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
    }

    private int m_fcnt;
}
