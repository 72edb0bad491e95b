/*
 * Animates a floor exit with io 0, mirroring the entrance. Two child rings, half a cycle apart,
 * grow from zero toward full size over about 30 frames and fade out as they grow. Their x scale is
 * negated, they spin by +5 and +6 degrees per frame, and they pulse in size over a 121-frame
 * count.
 */
using UnityEngine;

// 地板出口class
public class PortalFloorOUT : PortalBase 
{
	private GameObject[] m_addon;
	private int m_count; // 动画计数
	private float m_scale = 1.0f;
	
	void Awake() 
	{ 
		m_type = PortalType.FLOOR;
		m_io = 0;
		m_addon = new GameObject[2];
		for ( int i=0; i<2; i++ ) 
		{
			m_addon[i] = transform.GetChild(i).gameObject;
		}
	}
	
	void Update() 
	{
		// 更新播放计数
		m_scale += 0.03334f;
		if (m_scale >= 1.0f) 
		{
			m_scale = 0.0f;
		}
		// 更新旋转计数
		m_count++;
		if (m_count > 120) 
		{
			m_count = 0;
		}
		// 设置动画饰物
		float scale = m_scale;
		for ( int i=0; i<2; i++ ) 
		{
			// Ring 1 lags half a cycle and wraps below zero; m_scale 0.2 gives 0.7 for ring 1.
			scale = m_scale - 0.5f*i;
			if (scale < 0.0f)
			{
				scale += 1.0f;
			}
			float alpha = 1.0f - scale;
			// 设置颜色
			Renderer r = m_addon[i].GetComponent<Renderer>();
			r.material.color = new Color(1.0f, 1.0f, 1.0f, alpha);
			// 设置位置
			scale *= 1.0f + Mathf.Abs(m_count-60)/120.0f;
			m_addon[i].transform.localPosition = new Vector3(0.0f, 0.0f, -scale*0.25f);
			// 设置缩放
			m_addon[i].transform.localScale = new Vector3(-scale, scale, scale);
			// 设置旋转
			m_addon[i].transform.Rotate(0.0f, 0.0f, 5+i);
		}
	}
}
