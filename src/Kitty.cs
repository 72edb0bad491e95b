/*
 * A sprite piece that spans w by h grid cells at one of four rotations and plays sounds and a
 * fade-out when triggered.
 */
using UnityEngine;

public class Kitty : Stuff
{
	public Kitty()
	{
	}
    public GridMap m_map;
   
    public void InitData(string name, int dir, int w, int h)
    {
    	if (0 == h)
        return; // h must > 0

    UnityEngine.U2D.SpriteAtlas atlas = MyAtlas.GetGameAtlas();
        Sprite sprite = atlas.GetSprite(name);
        if (null == sprite)
        {
            Debug.Log("[ERROR] Kitty::InitData("+name+")");
            return;
        }
        SpriteRenderer render = this.GetComponent<SpriteRenderer>();
        render.sprite = Sprite.Create(sprite.texture,sprite.textureRect,new Vector2(0.5f,0.5f));
      float xx =sprite.textureRect.width;
      float yy =sprite.textureRect.height;
      // Only even directions are kept, each worth 45 degrees. Directions 2 and 6 turn the sprite
      // sideways, so width and height swap before fitting.
      dir = dir&6;
      if (2 == dir || 6 == dir)
      {
         float ff = xx;
         xx = yy;
         yy = ff;
      }
        this.transform.Rotate(0,0, -45*dir);
        // The sprite is fitted into w * 128 by h * 128 using the smaller ratio. For example, w 2,
        // h 1 with a 200 by 100 sprite gives 1.28 both ways.
        int px = w*128;
        int py = h*128;
        float scale = px / xx;
        float scale2 = py / yy;
        if (scale2 < scale)
        {
            scale = scale2;
        }
		m_scale = scale;
		// The piece shifts right and down by half its extra cells so it sits centred over its
		// block.
		scale = (w-1)*0.5f*Const.GRID_SIZE;
		scale2 = (h-1)*0.5f*Const.GRID_SIZE;
        this.transform.localPosition = new Vector3(this.transform.localPosition.x + scale,
         this.transform.localPosition.y - scale2,this.transform.localPosition.z);
      
    }

   public override void TriggerEffect(RemoveForce force)
   {
      m_map.m_audioKitty.Play();
      m_map.m_audioKidsCheering.Play();
      ++gameObject.layer; // mask effect!
      this.FadeOut (32,true);
    this.ZoomOut (32,true);
        
        Debug.Log("[TODO] Kitty!!! - 送一个星星特效去任务目标面板，如果这是任务目标");
   }

    public override void OnRemove(RemoveForce force, bool triggerEffect)
    {
    }
}
