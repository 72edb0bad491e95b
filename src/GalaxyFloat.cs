/*
 * Moves an object each frame by a fixed step that does not scale with frame time, destroys it once
 * x leaves -8..8, then calls the overridable UpdateLogic hook. Init sets up the step: it stores
 * the level, turns the speed and the angle in degrees into x and y steps, and places the object at
 * the left edge. Mirror flips the sprite, angle, side, x step and x position.
 */
using UnityEngine;

public class GalaxyFloat : MonoBehaviour
{
	protected GameLevel m_level;
	protected float m_speed;
	protected float m_degree;
	protected float m_initY;
	protected bool m_inLeft;
	private float m_speedX;
	private float m_speedY;

	// Update is called once per frame
	private void Update()
	{
		Vector3 pos = transform.position;
		pos.x += m_speedX;
		pos.y += m_speedY;
		transform.position = pos;
		
		if(pos.x < -8 || pos.x > 8)
		{
			Destroy(gameObject, 0.0f);
		}
		
		UpdateLogic();
	}
	
	public void Init(GameLevel level, float posY, float speed, float degree)
	{
		m_level = level;
		m_speed = speed;
		m_degree = degree;
		m_initY = posY;
		m_inLeft = true;
		
		degree = degree / 180.0f * Mathf.PI;
		// Taking the absolute value makes x motion start rightward, whatever the sign of speed. At
		// 30 degrees the steps are about 0.87 times speed in x and 0.5 times speed in y.
		m_speedX = Mathf.Abs(speed);
		m_speedY = Mathf.Sin(degree) * m_speedX;
		m_speedX = Mathf.Cos(degree) * m_speedX;
		
		Vector3 pos;
		pos.x = -8;
		pos.y = posY + UnityEngine.Random.Range(-8, 8);
		pos.z = 0;
		transform.position = pos;
	}
	
	public void MirrorRandom()
	{
		if(UnityEngine.Random.Range(0, 2) == 0)
		{
			Mirror();
		}
	}
	
	public void Mirror()
	{
		Vector3 scale = transform.localScale;
		scale.x = -scale.x;
		transform.localScale = scale;

		m_degree = 180.0f - m_degree;
		m_inLeft = !m_inLeft;
		m_speedX = -m_speedX;
		Vector3 pos = transform.position;
		pos.x = -pos.x;
		transform.position = pos;
	}
	
	public virtual void UpdateLogic()
	{
	}
}
