/*
 * A grass cover that CanRemove never allows any force to remove. When OnRemove runs anyway, it
 * shrinks and fades over 16 frames and holds the map's up-down moves for 15.
 */
using UnityEngine;

public class Grass : Stuff
{
	public Grass()
	{
	}
    void Awake()
    {
    	m_type = StuffType.grass;
    	m_canForceDown = false;
    	m_canGrassPass = true;
    }

    public override bool CanRemove(RemoveForce force)
    {
    	return false;
    }

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
        this.FadeOut (16,true);
        this.ZoomOut (16,true);
        if (triggerEffect)
        {
        	TriggerEffect(force);
        }
        MAP().HoldUpDown(15);
    }

    public override void TriggerEffect(RemoveForce force)
    {
    }
}
