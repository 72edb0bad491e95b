/*
 * Tracks each live instance in the level's astronaut count and gives it a random gray tint and
 * size, with z set from the size. Each logic tick it swings its first child and pulses the alpha
 * of that child's first child.
 */
using UnityEngine;

public class Astronaut : GalaxyFloat
{
	int m_handRotate = 0;
	int m_light = 0;
	
	// Use this for initialization
	void Start ()
	{
		m_level.m_astronaut++;
		float scale = UnityEngine.Random.Range(0.5f, 1.0f);
		GameSupport.SetColorTree(gameObject, new Color(scale, scale, scale, 1.0f));
		scale *= scale;
		transform.localScale = new Vector3(scale, scale, 1);
		Vector3 pos = transform.localPosition;
		pos.z = 2 - scale;
		transform.localPosition = pos;
		transform.Rotate(0, 0, UnityEngine.Random.Range(-15, 15));
		
		MirrorRandom();
	}
	
	void OnDestroy()
	{
		m_level.m_astronaut--;
	}
	
	public override void UpdateLogic()
	{
		m_handRotate++;
		// The counter cycles from -39 up to 40, so the absolute value minus 30 swings the angle
		// between -30 and 10 degrees.
		if(m_handRotate > 40)
		{
			m_handRotate -= 80;
		}
		
		GameObject head = transform.GetChild(0).gameObject;
		head.transform.localRotation = Quaternion.AngleAxis(Mathf.Abs(m_handRotate) - 30, Vector3.forward);
		
		m_light++;
		if(m_light > 20)
		{
			m_light -= 40;
		}
		
		float fade = Mathf.Abs(m_light) / 20.0f;
		GameSupport.SetColor(head.transform.GetChild(0).gameObject, new Color(1, 1, 1, fade));
	}
}
