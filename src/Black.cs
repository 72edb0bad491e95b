/*
 * Forces full screen, then loads the next scene after six frames.
 */
using UnityEngine;

/// <summary>
/// Black
/// </summary>
public class Black : GameScene
{
	private int					m_count;

	void Start()
	{
		Screen.fullScreen = true;
	}

	void Update()
	{
		m_count++;
		if ( m_count > 5 )
		{
			GameSupport.LoadNextScene();
		}
	}
}
