/*
 * Drifts a ball up 0.025 per frame, wrapping it down by 1 once it reaches 0.5, and sets its scale
 * to a random value between 0.45 and 0.6 each frame.
 */
using System;
using UnityEngine;

public class FenceBall : MonoBehaviour
{
	public FenceBall()
	{
	}
    void Update()
    {
    	if (transform.localPosition.y >= 0.5f)
    	{
    		Vector3 p = this.transform.localPosition;
    		--p.y;
    		this.transform.localPosition = p;
    	}

    	Vector3 p2 = this.transform.localPosition;
    	p2.y+=0.025f;
    	this.transform.localPosition = p2;

    	float f = UnityEngine.Random.Range(0.9f*0.5f, 1.2f*0.5f);
    	transform.localScale = new Vector3(f,f,1);
    }
}
