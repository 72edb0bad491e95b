/*
 * Base for grid chess pieces. It records a partner piece, decides which removal forces may clear a
 * piece, and on removal plays the fade and zoom-out. It can also fire the piece's effect and
 * strike the four orthogonal neighbours with the nearby force. Subclasses override CanWash,
 * IsSweetChess and TriggerEffect.
 */
using UnityEngine;

public abstract class Chess : StuffHP {
    protected Chess m_companyWith;

    public void SetSweetCompany(Chess chess) {
        m_companyWith = chess;
    }

    public bool IsSameTypeChess(Chess another) {
        // A null or destroyed partner counts as a different type, since Unity's object-to-bool
        // check is false for both.
        if (another) {
            return m_subType == another.m_subType;
        }

        return false;
    }

    public virtual bool CanWash() {
        return false;
    }

    public override bool CanRemove(RemoveForce force) {
        switch (force) {
            case RemoveForce.move:
            case RemoveForce.sunglasses:
            case RemoveForce.windglasses:
            case RemoveForce.ghost:
            case RemoveForce.laser:
                return true;
        }

        return false;
    }

    public override void OnRemove(RemoveForce force, bool triggerEffect) {
        OnRemoveChess(force, triggerEffect);
    }

    protected void OnRemoveChess(RemoveForce force, bool triggerEffect) {
        FadeOut(Const.CHESS_FADEOUT, true);

        // Laser removals fade without zooming. Destroy removals zoom with the second flag false.
        if (force != RemoveForce.laser) {
            ZoomOut(Const.CHESS_ZOOMOUT, force != RemoveForce.destroy);
        }

        if (triggerEffect) {
            TriggerEffect(force);

            // A piece removed by a neighbour's strike stops here, so it does not strike its own
            // neighbours in turn.
            if (force == RemoveForce.nearby) {
                return;
            }

            GridPosView pos = GetPosView();
            GridPosView blast;

            blast.x = pos.x;
            blast.y = pos.y - 1;
            MAP().RemoveStuff(RemoveForce.nearby, blast);
            blast.y = pos.y + 1;
            MAP().RemoveStuff(RemoveForce.nearby, blast);

            blast.x = pos.x - 1;
            blast.y = pos.y;
            MAP().RemoveStuff(RemoveForce.nearby, blast);
            blast.x = pos.x + 1;
            MAP().RemoveStuff(RemoveForce.nearby, blast);
        }
    }

    public virtual bool IsSweetChess() {
        return false;
    }
}
