/*
 * Defines an octopus chess whose sprite is chosen by sub-type; each single step replaces it in
 * place with a new octopus of a different random sub-type that keeps the same UUID, while this one
 * fades out.
 */
using UnityEngine;
using UnityEngine.U2D;

public class Octopus : Chess
{
	private void Awake() {
		m_type = StuffType.octopus;
		m_canGrassFall = true;
		m_canGrassPass = true;
		m_score = Const.SCORE_OCTOPUS;
		m_scale = 0.935f;
	}
	public void InitData(int subType) {
		m_subType = subType;
		m_addOn1 = transform.GetChild(0).gameObject;
		m_addOn2 = transform.GetChild(1).gameObject;
		SpriteAtlas atlas = MyAtlas.GetGameAtlas();
		Sprite sprite = atlas.GetSprite("OCT" + subType);
		// A missing sprite leaves the renderer's sprite and the add-on positions untouched.
		if (sprite == null) {
			Debug.Log("[ERROR] Octopus::InitData(OCT" + subType + ")");
			return;
		}
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		renderer.sprite = Sprite.Create(sprite.texture, sprite.textureRect, new Vector2(0.5f, 0.5f));
		m_addOn1.transform.localPosition = new Vector3(-0.285f, 0.275f, 0f);
		m_addOn2.transform.localPosition = new Vector3(0.285f, 0.275f, 0f);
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
	}
	public override void DoSingleStep() {
		m_data.SetStuff(Const.LAYER_CHESS, null);
		// Integer Random.Range excludes 7, so r is 1 to 6; a roll equal to the current sub-type
		// moves to the next one, wrapping to 1 past Const.BASIC_CHESS_NUM.
		int r = Random.Range(1, 7);
		if (r == m_subType) {
			r++;
			if (r > Const.BASIC_CHESS_NUM) r = 1;
		}
		Stuff octopus = MAP().CreateOctopus(GetPosMap(), r);
		octopus.SetUUID(GetUUID());
		FadeOut(Const.CHESS_FADEOUT, true);
		++gameObject.layer;
		++m_addOn1.gameObject.layer;
	}
}
