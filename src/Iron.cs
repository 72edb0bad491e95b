/*
 * A block that only a laser can remove; it stops laser beams and blocks line passes and forced
 * drops.
 */
using UnityEngine;

public class Iron : Stuff
{
	public Iron()
	{
	}
    void Awake()
    {
    	m_type = StuffType.iron;
    	m_canForceDown = false;
    	m_canForceLinePass = false;
    	m_canStopLaser = true;
    }
	public override bool CanRemove(RemoveForce force)
	{
		if (force == RemoveForce.laser)
		{
			return true;
		}

		return false;
	}

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
        this.FadeOut (16,true);
       // Laser removal fades without zooming; other forces do both.
       if (force != RemoveForce.laser)
       {
          this.ZoomOut (16,true);
       }
    	if (triggerEffect)
    	{
    		TriggerEffect(force);
    	}
    	// The score and fall hold are set on every removal, after the effect.
    	m_score = Const.SCORE_IRON;
        MAP().HoldUpDown(Const.STUFF_FALL_HOLD);
    }

    public override void TriggerEffect(RemoveForce force)
    {
    	MAP().m_audioIron.Play();
    }
}
