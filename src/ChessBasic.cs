/*
 * Implements the ordinary chess piece and its glasses power-ups. PutOnGlasses builds an
 * under-layer plus a glasses add-on. A single piece fires its glasses through TriggerEffect when
 * it is removed with triggerEffect set. After a move, DoLogicUpdate checks the partner stored by
 * SetSweetCompany and picks one of three combined blasts. Each blast removes both pieces, spawns
 * effect prefabs under the map, clears cells through the map's Remove calls and holds the board
 * with HoldUpDown.
 */
using UnityEngine;

public class ChessBasic : Chess {
    private bool m_triggered;
    /// <summary>
    /// 0 means no glasses. 1 and 2 are sunglasses: 1 clears with RemoveStuffLineX and 2 with
    /// RemoveStuffLineY. 3 is windglasses, which clear an area.
    /// </summary>
    private int m_glasses;

    private void Awake() {
        m_type = StuffType.chess;
        m_canGrassFall = true;
        m_canGrassPass = true;
        m_score = Const.SCORE_DEFAULT;
    }

    public int GetGlasses() {
        return m_glasses;
    }

    /// <summary>
    /// Ignored when glasses are already on, and values outside 1 to 3 add nothing. The under-layer
    /// is created first because CreateSunglasses rotates m_under for value 1. The Create calls also
    /// set m_glasses and the score.
    /// </summary>
    public void PutOnGlasses(int glasses) {
        if (m_glasses > 0) {
            return;
        }

        switch (glasses) {
            case 1:
                CreateUnderArrow();
                CreateSunglasses(true);
                break;
            case 2:
                CreateUnderArrow();
                CreateSunglasses(false);
                break;
            case 3:
                CreateUnderGear();
                CreateWindglasses();
                break;
        }
    }

    public bool IsSunGlasses() {
        return m_glasses == 1 || m_glasses == 2;
    }

    public bool IsWindGlasses() {
        return m_glasses == 3;
    }

    /// <summary>
    /// Sunglasses paired with sunglasses: clears the RemoveStuffLineX and RemoveStuffLineY lines
    /// through this cell, with one BlastLine effect per direction.
    /// </summary>
    private void MakeCrossBlast() {
        MAP().m_audioBlastLine.pitch = Random.Range(0.9f, 1.0f);
        MAP().m_audioBlastLine.Play();

        // Both pieces' glasses are zeroed before removal, so a later TriggerEffect on either finds
        // no glasses and fires no second blast. The cast requires the partner to be a ChessBasic.
        m_glasses = 0;
        ((ChessBasic) m_companyWith).m_glasses = 0;
        OnRemove(RemoveForce.sunglasses, false);
        m_companyWith.OnRemove(RemoveForce.sunglasses, false);

        GridPosView pos = GetPosView();

        GameObject blastLinePs = Instantiate(MAP().m_prefabBlastLinePS, MAP().transform, true);
        blastLinePs.transform.position = transform.position;
        BlastLine blastLine = blastLinePs.GetComponent<BlastLine>();
        blastLine.Init(true);
        blastLinePs = Instantiate(MAP().m_prefabBlastLinePS, MAP().transform, true);
        blastLinePs.transform.position = transform.position;
        blastLine = blastLinePs.GetComponent<BlastLine>();
        blastLine.Init(false);

        MAP().RemoveStuffLineX(RemoveForce.sunglasses, pos);
        MAP().RemoveStuffLineY(RemoveForce.sunglasses, pos);
        MAP().HoldUpDown(Const.CHESS_BLAST_HOLD);
    }

    /// <summary>
    /// Sunglasses paired with windglasses: runs three RemoveStuffLineX clears at x-1, x and x+1,
    /// then three RemoveStuffLineY clears at y-1, y and y+1. Each has its own BlastLine shifted by
    /// GRID_SIZE per step.
    /// </summary>
    private void MakeHeavyFire(bool inGrass) {
        MAP().m_audioBlast.pitch = Random.Range(0.8f, 0.9f);
        MAP().m_audioBlast.Play();

        m_glasses = 0;
        ((ChessBasic) m_companyWith).m_glasses = 0;
        OnRemove(RemoveForce.sunglasses, false);
        m_companyWith.OnRemove(RemoveForce.sunglasses, false);


        GridPosView pos = GetPosView();
        GridPosView link;

        // hor
        link.y = pos.y;
        // In grass, grass goes on this cell and on its four neighbours, each neighbour just before
        // its line is cleared. The centre is placed here because both loops skip k = 0.
        if (inGrass) {
            MAP().CreateStuff("GRAS", pos);
        }

        for (int k = -1; k <= 1; k++) {
            link.x = pos.x + k;
            if (inGrass && (k != 0)) {
                MAP().CreateStuff("GRAS", link);
            }

            GameObject blastLinePs = Instantiate(MAP().m_prefabBlastLinePS, MAP().transform, true);
            blastLinePs.transform.position = transform.position;
            blastLinePs.transform.position = new Vector3(
                blastLinePs.transform.position.x + k * Const.GRID_SIZE,
                blastLinePs.transform.position.y, blastLinePs.transform.position.z);
            BlastLine blastLine = blastLinePs.GetComponent<BlastLine>();
            blastLine.Init(true);

            MAP().RemoveStuffLineX(RemoveForce.sunglasses, link);
        }

        // ver
        link.x = pos.x;
        for (int k = -1; k <= 1; k++) {
            link.y = pos.y + k;
            if (inGrass && (k != 0)) {
                MAP().CreateStuff("GRAS", link);
            }

            GameObject blastLinePs = Instantiate(MAP().m_prefabBlastLinePS, MAP().transform, true);
            blastLinePs.transform.position = transform.position;
            blastLinePs.transform.position = new Vector3(
                blastLinePs.transform.position.x,
                blastLinePs.transform.position.y + k * Const.GRID_SIZE,
                blastLinePs.transform.position.z);
            BlastLine blastLine = blastLinePs.GetComponent<BlastLine>();
            blastLine.Init(false);

            MAP().RemoveStuffLineY(RemoveForce.sunglasses, link);
        }

        MAP().HoldUpDown(Const.CHESS_BLAST_HOLD);
    }

    /// <summary>
    /// Windglasses paired with windglasses: places four area effects one GRID_SIZE above, below,
    /// left and right of this piece, none on the piece itself. It then calls RemoveStuffArea with
    /// size 3, where a single windglasses uses 2.
    /// </summary>
    private void MakeHugeBlast() {
        MAP().m_audioBlast.pitch = Random.Range(0.8f, 0.9f);
        MAP().m_audioBlast.Play();

        GridPosView pos = GetPosView();

        m_glasses = 0;
        ((ChessBasic) m_companyWith).m_glasses = 0;
        OnRemove(RemoveForce.sunglasses, false);
        m_companyWith.OnRemove(RemoveForce.sunglasses, false);

        GameObject blastAreaPs;
        Vector3 pivot = transform.position;

        blastAreaPs = Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true);
        Vector3 va = pivot;
        va.y -= Const.GRID_SIZE;
        blastAreaPs.transform.position = va;
        blastAreaPs = Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true);
        va = pivot;
        va.y += Const.GRID_SIZE;
        blastAreaPs.transform.position = va;
        blastAreaPs = Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true);
        va = pivot;
        va.x -= Const.GRID_SIZE;
        blastAreaPs.transform.position = va;
        blastAreaPs = Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true);
        va = pivot;
        va.x += Const.GRID_SIZE;
        blastAreaPs.transform.position = va;

        MAP().RemoveStuffArea(RemoveForce.windglasses, pos, 3);
        MAP().HoldUpDown(Const.CHESS_BLAST_HOLD);
    }

    /// <summary>
    /// Acts only once movement has stopped. It clears the after-move flag first, so the stored
    /// trigger runs a single time.
    /// </summary>
    public override void DoLogicUpdate() {
        if (!IsMoving()) {
            if (m_triggleAfterMove) {
                m_triggleAfterMove = false;

                // With a partner, sun+sun gives the cross blast, sun+wind in either order gives
                // heavy fire, and wind+wind gives the huge blast. Any other pairing does nothing
                // here. inGrass is true if either piece is in grass.
                if (m_companyWith) {
                    ChessBasic chess = (ChessBasic) m_companyWith;

                    bool inGrass = InGRASS() || m_companyWith.InGRASS();

                    if (IsSunGlasses()) {
                        if (chess.IsSunGlasses()) {
                            MakeCrossBlast();
                        }
                        else if (chess.IsWindGlasses()) {
                            MakeHeavyFire(inGrass);
                        }
                    }
                    else if (IsWindGlasses()) {
                        if (chess.IsSunGlasses()) {
                            MakeHeavyFire(inGrass);
                        }
                        else if (chess.IsWindGlasses()) {
                            MakeHugeBlast();
                        }
                    }
                }
                else {
                    // Without a partner, the piece clears its own cell with the move force.
                    m_data.RemoveStuff(RemoveForce.move);
                }
            }
        }
    }

    /// <summary>
    /// Washable only when both add-on slots are empty. The Create methods below fill m_addOn1 with
    /// glasses and m_addOn2 with a bubble or headband.
    /// </summary>
    public override bool CanWash() {
        if (m_addOn1 != null || m_addOn2 != null) {
            return false;
        }

        return true;
    }

    public override bool IsSweetChess() {
        return m_glasses > 0;
    }

    /// <summary>
    /// m_triggered lets the effect run once per piece, and a second call only logs. Glasses 1 and 2
    /// clear one line with a BlastLine (Init true for 1). Glasses 3 clears an area of size 2.
    /// Without glasses, nothing happens beyond setting the flag.
    /// </summary>
    public override void TriggerEffect(RemoveForce force) {
        if (m_triggered) {
            Debug.Log("SUN - TriggerEffect() twice !!!");
            return;
        }

        m_triggered = true;

        GridPosView pos = GetPosView();

        if (m_glasses == 1 || m_glasses == 2) {
            MAP().m_audioBlastLine.pitch = Random.Range(0.9f, 1.0f);
            MAP().m_audioBlastLine.Play();

            GameObject blastLinePs = Instantiate(MAP().m_prefabBlastLinePS, MAP().transform, true);
            blastLinePs.transform.position = transform.position;
            BlastLine blastLine = blastLinePs.GetComponent<BlastLine>();
            blastLine.Init(m_glasses == 1);

            if (m_glasses == 1) {
                MAP().RemoveStuffLineX(RemoveForce.sunglasses, pos);
            }
            else {
                MAP().RemoveStuffLineY(RemoveForce.sunglasses, pos);
            }

            MAP().HoldUpDown(Const.CHESS_BLAST_HOLD);
        }
        else if (m_glasses == 3) {
            MAP().m_audioBlast.pitch = Random.Range(0.9f, 1.0f);
            MAP().m_audioBlast.Play();

            GameObject blastAreaPs = Instantiate(MAP().m_prefabBlastAreaPS, MAP().transform, true);
            blastAreaPs.transform.position = transform.position;

            MAP().RemoveStuffArea(RemoveForce.windglasses, pos, 2);
            MAP().HoldUpDown(Const.CHESS_BLAST_HOLD);
        }
    }

    public void CreateSunglasses(bool arrowDir) {
        m_addOn1 = Instantiate(MAP().m_prefabSunglasses, transform);

        // Only arrowDir true (value 1) re-centres the under-layer and turns it 90 degrees. Value 2
        // keeps it as instantiated.
        if (arrowDir) {
            if (m_under) {
                m_under.transform.localPosition = Vector3.zero;
                m_under.transform.Rotate(0f, 0f, 90f);
            }
        }

        m_glasses = arrowDir ? 1 : 2;
        m_score = Const.SCORE_SUN_CHESS;
    }

    public void CreateWindglasses() {
        m_addOn1 = Instantiate(MAP().m_prefabWindglasses, transform);
        m_glasses = 3;
        m_score = Const.SCORE_WIND_CHESS;
    }

    public void CreateBubble() {
        m_addOn2 = Instantiate(MAP().m_prefabBubble, transform);
    }

    public void CreateHeadband() {
        m_addOn2 = Instantiate(MAP().m_prefabHeadband, transform);
    }

    public void CreateUnderArrow() {
        m_under = Instantiate(MAP().m_prefabArrow, transform);
    }

    public void CreateUnderGear() {
        m_under = Instantiate(MAP().m_prefabGalaxy, transform);
    }
}
