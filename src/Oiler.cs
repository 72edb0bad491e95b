/*
 * Defines an oiler chess that, when its effect fires, adds m_addStep steps to the map; InitData
 * picks its sprite by sub-type and shows two font glyphs below it, the second chosen by the step
 * count.
 */
using UnityEngine;
using UnityEngine.U2D;

public class Oiler : Chess
{
	/// <summary>
	/// Stays 1 unless InitData sets another value.
	/// </summary>
	private int m_addStep = 1;

	private void Awake() {
		m_type = StuffType.oiler;
		m_canForceDown = false;
		m_canGrassPass = true;
	}
	public void InitData(int subType, int addStep) {
		m_subType = subType;
		m_addStep = addStep;
		m_addOn1 = transform.GetChild(0).gameObject;
		m_addOn2 = transform.GetChild(1).gameObject;
		SpriteAtlas atlas = MyAtlas.GetGameAtlas();
		Sprite sprite = atlas.GetSprite("OIL" + subType);
		if (sprite == null) {
			// On a missing sprite it returns before the glyphs are set up, though m_addStep is
			// already stored.
			Debug.Log("[ERROR] Oiler::InitData(OIL" + subType + "," + addStep + ")");
			return;
		}
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		renderer.sprite = Sprite.Create(sprite.texture, sprite.textureRect, new Vector2(0.5f, 0.5f));
		renderer = m_addOn1.GetComponent<SpriteRenderer>();
		renderer.sprite = GameSupport.GetFontSprite(43);
		m_addOn1.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
		m_addOn1.transform.localPosition = new Vector3(0f, -0.3f, 0f);
		renderer = m_addOn2.GetComponent<SpriteRenderer>();
		// The glyph index is offset by the step count, e.g. m_addStep 3 selects font sprite 51.
		renderer.sprite = GameSupport.GetFontSprite(48 + m_addStep);
		m_addOn2.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
		m_addOn2.transform.localPosition = new Vector3(0.4f, -0.3f, 0f);
	}
	public override bool CanRemove(RemoveForce force) {
		switch (force) {
		case RemoveForce.move:
		case RemoveForce.sunglasses:
		case RemoveForce.windglasses:
		case RemoveForce.laser:
			return true;
		}
		return false;
	}
	public override void TriggerEffect(RemoveForce force) {
		MAP().AddStep(m_addStep);
		Debug.Log("[TODO] Oiler!!! - 送星星特效去步数面板");
	}
}
