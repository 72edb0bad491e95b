/*
 * Draws an item's count as two digit sprites and dims or brightens its icon to show focus.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

// 道具属性class
public class Item : ItemPanel 
{
	public Item() 
	{
	}
	
	// 设置数量
	public void SetNum(int num)
	{
		// Pads the count to two digits, so 7 gives "07"; children 2 and 3 draw the first two
		// characters, so 123 shows "12".
		string strNum = num.ToString();
		while (strNum.Length < 2) 
		{
			strNum = "0" + strNum;
		}
		for (int i=1; i<=3; i++) 
		{
            SpriteRenderer sr = transform.GetChild(i).GetComponent<SpriteRenderer>();
            sr.material.color = new Color(0.7f, 0.9f, 1.0f, (num>0) ? 0.75f : 0.15f);
			if (i > 1) 
			{
                sr.sprite = GameSupport.GetFontSprite(strNum[i-2]);
			}
		}
	}
	
	// 选中
	public void SetFocus(bool focus) 
	{ 
        GameSupport.SetColorTree(transform.GetChild(0).gameObject, new Color(1.0f, 1.0f, 1.0f, (focus) ? 1.0f : 0.75f));
	}
}
