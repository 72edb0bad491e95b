/*
 * Drives one item slot's visuals and defines the item catalogue. ItemPanel expects a fixed child
 * layout: child 0 holds the item icon with a count badge under it, children 1 to 3 hold a
 * two-digit extra number (digits in 2 and 3), and child 4 is a shadow. SetItem chooses the icon
 * and badge, while the other setters fade, re-layer or toggle parts. ItemType maps integer item
 * codes to prices and names and back, and TakeEffect sends a code to a handler that acts on a grid
 * cell or the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemPanel : MonoBehaviour
{
    public Sprite m_addStep1 = null;
    public Sprite m_addStep3 = null;
    public Sprite m_addStep5 = null;
    public Sprite m_sunGlasses = null;
    public Sprite m_windGlasses = null;
    public Sprite m_ghost = null;
    public Sprite m_ufo = null;

    void Start()
    {

    }

    void Update()
    {
        
    }

    /// <summary>
    /// Re-layers the whole panel by passing it to GameSupport.SetLayerTree with either the popup or
    /// the GUI layer constant.
    /// </summary>
    public void SetTop(bool top)
    {
        if (top)
        {
            GameSupport.SetLayerTree(gameObject, Const.UNITY_LAYER_POPUP);
        }
        else
        {
            GameSupport.SetLayerTree(gameObject, Const.UNITY_LAYER_GUI);
        }
    }

    public void SetItem(int item)
    {
        // If child 0 has no SpriteRenderer the call returns early, leaving both the badge and the
        // icon as they were.
        var renderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        if (null == renderer) return;

        // Only the three add-step items show a count badge; every other code, unknown ones
        // included, passes -1 so the badge is hidden.
        switch (item)
        {
            case ItemType.addStep1: SetItemNum(1); break;
            case ItemType.addStep3: SetItemNum(3); break;
            case ItemType.addStep5: SetItemNum(5); break;

            default: SetItemNum(-1); break;
        }

        switch (item)
        {
            case ItemType.addStep1: renderer.sprite = m_addStep1; break;
            case ItemType.addStep3: renderer.sprite = m_addStep3; break;
            case ItemType.addStep5: renderer.sprite = m_addStep5; break;
            case ItemType.sunGlasses: renderer.sprite = m_sunGlasses; break;
            case ItemType.windGlasses: renderer.sprite = m_windGlasses; break;
            case ItemType.ghost: renderer.sprite = m_ghost; break;
            case ItemType.ufo: renderer.sprite = m_ufo; break;
            // Codes outside 0..6 clear the icon instead of keeping the previous sprite.
            default: renderer.sprite = null; break;
        }
    }

    /// <summary>
    /// The badge objects are child 0 and child 1 of the icon. Only the first character of the
    /// number is drawn, which fits the single-digit counts 1, 3 and 5 that SetItem sends; any
    /// negative value hides both objects.
    /// </summary>
    private void SetItemNum(int num)
    {
        var itemNum = transform.GetChild(0).GetChild(0).gameObject;
        var signNum = transform.GetChild(0).GetChild(1).gameObject;
        if (num >= 0)
        {
            var renderer = signNum.GetComponent<SpriteRenderer>();
            string s = num.ToString();
            renderer.sprite = GameSupport.GetFontSprite(s[0]);
            itemNum.SetActive(true);
            signNum.SetActive(true);
        }
        else
        {
            itemNum.SetActive(false);
            signNum.SetActive(false);
        }
    }

    public void SetShow(bool show, bool bIconOnly)
    {
        // The icon and its children fade to alpha 0.25 when not shown; with bIconOnly the panel's
        // own background keeps its current alpha.
        GameSupport.SetColorTree(transform.GetChild(0).gameObject,
            new Color(1, 1, 1, show ? 1 : 0.25f));

        if (bIconOnly) return;

        var renderer = GetComponent<SpriteRenderer>();
        // The background fades less, only to 0.6, and is tinted through its material rather than
        // through the renderer color.
        renderer.material.color = new Color(1, 1, 1, show ? 1 : 0.6f);
    }

    public void SetShowShadow(bool bShow)
    {
        // The shadow is always child 4.
        var shadow = transform.GetChild(4).gameObject;
        shadow.SetActive(bShow);
    }

    public void SetExtraNum(int num)
    {
        string s = num.ToString();
        // Pads to two digits, e.g. 7 becomes "07", so child 2 draws '0' and child 3 draws '7'.
        // Only the first two characters are read, so 123 would show as 12.
        while (s.Length < 2)
        {
            s = "0" + s;
        }
        for (int i = 2; i <= 3; ++i)
        {
            var renderer = transform.GetChild(i).GetComponent<SpriteRenderer>();
            renderer.sprite = GameSupport.GetFontSprite(s[i - 2]);
        }

    }

    public void SetExtraNumShow(bool bShow)
    {
        // Children 1 to 3 are toggled together, the two digit slots along with the child before
        // them.
        for (int i = 1; i <= 3; ++i)
        {
            var show = transform.GetChild(i).gameObject;
            show.SetActive(bShow);
        }
    }
}

/// <summary>
/// Item codes run from 0 to 6, with -1 for unknown; max equals the last valid code, ufo, and is not
/// a count.
/// </summary>
public static class ItemType
{
    public const int unknown = -1;
    public const int addStep1 = 0;
    public const int addStep3 = 1;
    public const int addStep5 = 2;
    public const int sunGlasses = 3;
    public const int windGlasses = 4;
    public const int ghost = 5;
    public const int ufo = 6;
    public const int max = 6;

    static Dictionary<string, int> pi;

    public static int GetPrice(int type)
    {
        switch (type)
        {
            case addStep1: { return 1; }
            case addStep3: { return 2; }
            case addStep5: { return 3; }
            case sunGlasses: { return 3; }
            case windGlasses: { return 5; }
            case ghost: { return 10; }
            case ufo: { return 5; }
        }
        // Unknown codes cost 0.
        return 0;
    }

    /// <summary>
    /// GetName and GetType invert each other for codes 0..6; unknown codes are named "unknown", and
    /// any unmatched name, "unknown" included, gives -1.
    /// </summary>
    public static string GetName(int type) {
        switch (type)
        {
            case addStep1: { return "add_step1"; }
            case addStep3: { return "add_step3"; }
            case addStep5: { return "add_step5"; }
            case sunGlasses: { return "sun_glasses"; }
            case windGlasses: { return "wind_glasses"; }
            case ghost: { return "ghost"; }
            case ufo: { return "ufo"; }
            default: { return "unknown"; }
        }
    }

    public static int GetType(string name)
    {
        switch (name)
        {
            case "add_step1": { return addStep1; }
            case "add_step3": { return addStep3; }
            case "add_step5": { return addStep5; }
            case "sun_glasses": { return sunGlasses; }
            case "wind_glasses": { return windGlasses; }
            case "ghost": { return ghost; }
            case "ufo": { return ufo; }
        }
        return unknown;
    }

    public static bool TakeEffect(GridMap map, GridData data, int item, out bool err)
    {
        // err starts true, so an unrecognised item returns false with err set. The return value
        // says the effect was applied here, err says the target cell was unsuitable; sun glasses
        // returns false with err false because it hands the cell to the map UI's SunglassesOn.
        err = true;
        switch (item)
        {
            case addStep1: { return DoAddStep(map, 1, out err); }
            case addStep3: { return DoAddStep(map, 3, out err); }
            case addStep5: { return DoAddStep(map, 5, out err); }
            case sunGlasses: { return DoSunGlasses(data, out err); }
            case windGlasses: { return DoWindGlasses(data, out err); }
            case ghost: { return DoGhost(data, out err); }
            case ufo: { return DoUFO(data, out err); }
        }
        return false;
    }

    /// <summary>
    /// Step items cannot be refused: the sound plays and the map's AddStep receives 1, 3 or 5.
    /// </summary>
    static private bool DoAddStep(GridMap map, int step, out bool err)
    {
        map.m_audioItemADD_STEP.Play();
        err = false;
        map.AddStep(step);
        return true;
    }

    static private bool DoSunGlasses(GridData data, out bool err)
    {
        err = true;
        var chess = data.GetStuff(StuffLayer.chess);
        if (null != chess && chess.m_type == StuffType.chess)
        {
            var ch = chess.GetComponent<ChessBasic>();
            // A piece may wear only one kind of glasses, so either existing pair blocks both
            // glasses items.
            if (null != ch && !ch.IsSunGlasses() && !ch.IsWindGlasses())
            {
                data.MAP().m_ui.SunglassesOn(data);
                err = false;
            }
        }
        return false;
    }

    static private bool DoWindGlasses(GridData data, out bool err)
    {
        err = true;
        var chess = data.GetStuff(StuffLayer.chess);
        if (null != chess && chess.m_type == StuffType.chess)
        {
            var ch = chess.GetComponent<ChessBasic>();
            if (null != ch && !ch.IsSunGlasses() && !ch.IsWindGlasses())
            {
                ch.MAP().m_audioItemWINDGLASSES.Play();
                ch.CreateWindglasses();
                err = false;
                return true;
            }
        }
        return false;
    }

    static private bool DoGhost(GridData data, out bool err)
    {
        err = true;
        var chess = data.GetStuff(StuffLayer.chess);
        if (null != chess && chess.m_type == StuffType.chess)
        {
            // The sound is reached through the piece before it is destroyed, and the cell position
            // is read first so the ghost is created on the same cell.
            chess.MAP().m_audioGhostHit.Play();
            var pos = data.GetPosMap();
            data.RemoveLayerStuff(StuffLayer.chess, RemoveForce.destroy, false);
            data.MAP().CreateChessGhost(pos);
            err = false;
            return true;
        }
        return false;
    }

    static private bool DoUFO(GridData data, out bool err)
    {
        err = true;
        var chess = data.GetStuff(StuffLayer.chess);
        if (null != chess)
        {
            // Unlike the other items, the UFO also accepts a ghost; the UFO object created on the
            // cell deals with the piece itself later.
            if (chess.m_type == StuffType.chess || chess.m_type == StuffType.ghost)
            {
                var pos = data.GetPosMap();
                data.MAP().CreateUFO(pos);
                err = false;
                return true;
            }
        }
        return false;
    }
}
