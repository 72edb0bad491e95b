// Scene 4's prefabs of the basic pieces: the grid tile, the six colours and their add-ons (sunglasses, windglasses,
// arrow, galaxy, bubble, headband), the ghost with eye and mouth, the effects and the UFO.
using UnityEngine;

namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildBoardPrefabs(GridMap map)
        {
            // FixeCameraPosition shows child 0 only inside the view.
            map.m_prefabGrid = SpritePrefab("Grid");
            SpriteObj("GridTile", map.m_prefabGrid);

            map.m_prefabChessBasic = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                map.m_prefabChessBasic[i] = SpritePrefab("CS0" + (i + 1));
                map.m_prefabChessBasic[i].AddComponent<ChessBasic>();
            }
            map.m_prefabSunglasses = SpritePrefab("Sunglasses");
            map.m_prefabWindglasses = SpritePrefab("Windglasses");
            map.m_prefabArrow = SpritePrefab("Arrow");
            map.m_prefabArrow.AddComponent<ChessUnderArrow>();
            map.m_prefabGalaxy = SpritePrefab("Galaxy");
            map.m_prefabGalaxy.AddComponent<ChessUnderGear>();
            // A plain add-on: a Bubble component here would float off with no water.
            map.m_prefabBubble = SpritePrefab("Bubble");
            map.m_prefabHeadband = SpritePrefab("Headband");
            map.m_prefabGhost = SpritePrefab("CSGT");
            map.m_prefabGhost.AddComponent<ChessGhost>();
            map.m_prefabGhostEye = SpritePrefab("GhostEye");
            map.m_prefabGhostMouse = SpritePrefab("GhostMouth");

            map.m_prefabBlastLinePS = Engine.Prefab("BlastLinePS");
            map.m_prefabBlastLinePS.AddComponent<ParticleSystem>();
            map.m_prefabBlastLinePS.AddComponent<BlastLine>();
            map.m_prefabBlastAreaPS = Engine.Prefab("BlastAreaPS");
            map.m_prefabBlastAreaPS.AddComponent<ParticleSystem>();
            map.m_prefabBlastAreaPS.AddComponent<BlastArea>();
            map.m_prefabGhostBallPS = Engine.Prefab("GhostBallPS");
            map.m_prefabGhostBallPS.AddComponent<GhostBallHit>();
            map.m_prefabLaserPS = Engine.Prefab("LaserPS");
            map.m_prefabLaserPS.AddComponent<LaserShot>();
            map.m_prefabLaserHitPS = Engine.Prefab("LaserHitPS");
            map.m_prefabLaserHitPS.AddComponent<LaserBlast>();
            map.m_prefabGhostBall = SpritePrefab("GhostBall");
            map.m_prefabGhostBall.AddComponent<GhostBall>();
            map.m_prefabBubbleSmall = SpritePrefab("BubbleSmall");
            map.m_prefabBubbleSmall.AddComponent<Bubble>();

            // The UFO's child 0 is the beam trail, whose child 0 is the light.
            map.m_prefabUFO = SpritePrefab("UFO");
            map.m_prefabUFO.AddComponent<ItemUFO>();
            SpriteObj("UFOLight", SpriteObj("UFOTrail", map.m_prefabUFO));
        }

        /// <summary>A prefab with a SpriteRenderer showing a blank placeholder named after it.</summary>
        static GameObject SpritePrefab(string name)
        {
            GameObject prefab = Engine.Prefab(name);
            prefab.AddComponent<SpriteRenderer>().sprite = Blank(name);
            return prefab;
        }
    }
}
