/*
 * Fades a black shade in and out frame by frame. The sign of m_nShade gives the direction and its
 * size gives the alpha in twentieths. Subclasses call InitShade first, SetShade to start or
 * reverse, and UpdateShade every frame.
 */
using UnityEngine;

public class GameShade : MonoBehaviour
{
	[Space(10)]
	public GameObject m_shade;

	const int VALLIMIT = 20;
	int m_nShade;

	protected void InitShade()
	{
        // シェードを隠し、シェードの値を０にする
		m_shade.SetActive(false);
        GameSupport.SetColor(m_shade, new Color(0, 0, 0, 0));
	}

	protected void SetShade(bool show)
	{
        // 値を反転する。（フェードイン、アウト）
		if(show)
		{
			if(m_nShade == 0)
			{
				m_nShade = 1;
			}
			else if(m_nShade < 0)
			{
				// Flipping a negative value keeps the current opacity, so a half-finished fade-out
				// turns back from the same alpha.
				m_nShade = -m_nShade;
			}
			m_shade.SetActive(true);
		}
		else if(m_nShade > 0)
		{
			m_nShade = -m_nShade;
		}
	}

    protected float GetShadeValue()
    {
        return Mathf.Abs(m_nShade) / (float)VALLIMIT;
    }

	protected bool IsShading()
	{
		return m_nShade != 0;
	}

	protected void UpdateShade()
	{
        // 値が０の場合は無視する。（完全に暗い or 完全に見える）
		if(m_nShade == 0)
		{
			return;
		}
        
        // 値を増やしたり減らしたりする
		if(m_nShade > 0)
		{
			if(m_nShade < VALLIMIT)
			{
				m_nShade++;
			}
		}
        else
        {
            // A negative value counts up toward 0, so -20 becomes -19 and gives alpha 0.95.
            m_nShade++;
        }

        // 値を反映するとメッシュの色が変わる
        GameSupport.SetColor(m_shade, new Color(0, 0, 0, GetShadeValue()));

        // フェードアウトが終わったらシェードを隠してしまう
		if(m_nShade == 0)
		{
			m_shade.SetActive(false);
        }
	}
}
