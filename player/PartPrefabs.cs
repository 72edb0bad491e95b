// Scene 4's board parts: the prefabs GridMap's part fields take (notes/scenes.md 9.2, 9.3), each with the component,
// children and renderers its class reaches. Art is a blank placeholder sprite named after the part.
using UnityEngine;

namespace PlayerHost
{
    public static partial class Scenes
    {
        static void BuildPartPrefabs(GridMap map)
        {
            // Arrays as long as the map names go (CreateStuffHP takes hp up to the length, GridMap.cs:4188).
            map.m_prefabTreasureBox = PartRow<TreasureBox>("TBX", 6);
            map.m_prefabBox = PartRow<Box>("BOX", 5);
            map.m_prefabCage = PartRow<Cage>("CAG", 3);
            map.m_prefabDirt = PartRow<Dirt>("DRT", 3);
            map.m_prefabGoldOre = PartRow<GoldOre>("GOR", 2);
            map.m_prefabIce = PartRow<Ice>("ICE", 2);
            map.m_prefabJelly = PartRow<Jelly>("JLY", 4);
            map.m_prefabGrass = PartOf<Grass>("GRAS");
            map.m_prefabGoal = PartOf<Goal>("GOAL");
            map.m_prefabIron = PartOf<Iron>("IRON");
            map.m_prefabRock = PartOf<Rock>("ROCK");
            map.m_prefabSoccer = PartOf<Soccer>("SOCR");
            map.m_prefabKitty = PartOf<Kitty>("KITTY");

            // RedPenguin.cs:13,25: child 0 is the glow it colours.
            map.m_prefabRedPenguin = PartOf<RedPenguin>("RPGN");
            SpriteObj("Glow", map.m_prefabRedPenguin);

            // Penguin.cs:25-31,118,135: glow and number children, a number strip of ten rows, smoke and blast.
            GameObject penguin = PartOf<Penguin>("PGN");
            SpriteObj("Glow", penguin);
            SpriteObj("Number", penguin, 0, -0.4f);
            Penguin p = penguin.GetComponent<Penguin>();
            p.m_textureNum = new Texture2D(32, 320) { name = "PenguinNumbers" };
            p.m_prefabSmoke = PartEffect("PenguinSmoke");
            p.m_prefabBlast = PartEffect("PenguinBlast");
            map.m_prefabPenguin = penguin;

            // Octopus.cs:15-16, Oiler.cs:16-17: two add-ons (eyes; a plus and the step digit).
            map.m_prefabOctopus = PartOf<Octopus>("OCT");
            SpriteObj("EyeL", map.m_prefabOctopus);
            SpriteObj("EyeR", map.m_prefabOctopus);
            map.m_prefabOiler = PartOf<Oiler>("OIL");
            SpriteObj("Plus", map.m_prefabOiler);
            SpriteObj("Steps", map.m_prefabOiler);

            // Eggs.cs:17-23: child 1 holds the hatching piece, 2 is the mask, 4-6 are the three lights.
            GameObject eggs = PartOf<Eggs>("EGGS");
            SpriteObj("Shell", eggs);
            Obj("Root", eggs);
            SpriteObj("Mask", eggs);
            SpriteObj("Top", eggs);
            for (int i = 0; i < 3; i++) SpriteObj("Light" + i, eggs, -0.4f + 0.4f * i, -0.5f);
            map.m_prefabEggs = eggs;

            // Fence.cs:14,52,140: child 0 the light, children 1-5 the hp balls, a spark per hit.
            GameObject fence = PartOf<Fence>("FENCE");
            SpriteObj("Light", fence);
            for (int i = 0; i < 5; i++) SpriteObj("Ball" + i, fence).AddComponent<FenceBall>();
            fence.GetComponent<Fence>().m_prefabBlast = PartEffect("FenceBlast");
            map.m_prefabFence = fence;

            // ConveyorBelt.cs:16-24: child 0 the joint, with floors 0-4 and lights 5-9.
            GameObject belt = PartOf<ConveyorBelt>("CBT");
            GameObject joint = Obj("Joint", belt);
            for (int i = 0; i < 5; i++) SpriteObj("Floor" + i, joint, 0, -0.64f + 0.32f * i);
            for (int i = 0; i < 5; i++) SpriteObj("Light" + i, joint, 0, -0.64f + 0.32f * i);
            map.m_prefabConveyorBelt = belt;

            // Laser.cs:15,36: child 0 the turret; one light prefab per max EP (1-4), each with a renderer.
            GameObject laser = PartOf<Laser>("LASER");
            SpriteObj("Turret", laser);
            Laser l = laser.GetComponent<Laser>();
            l.m_prefabLight = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                l.m_prefabLight[i] = SpritePrefab("LaserLight" + (i + 1));
            }
            map.m_prefabLaser = laser;

            // PortalFloorIN.cs:17,47, PortalFloorOUT.cs:17,47: two animated rings with renderers.
            map.m_prefabPortalIN = PartPortal<PortalFloorIN>("PortalIN");
            map.m_prefabPortalOUT = PartPortal<PortalFloorOUT>("PortalOUT");
            map.m_prefabRingIN = PartPortal<PortalFloorIN>("RingIN");
            map.m_prefabRingOUT = PartPortal<PortalFloorOUT>("RingOUT");
        }

        /// <summary>A part prefab: a blank sprite on the root (Goal.cs:41, Kitty.cs:25 need one) and its component.</summary>
        static GameObject PartOf<T>(string name) where T : Component
        {
            GameObject go = SpritePrefab(name);
            go.AddComponent<T>();
            return go;
        }

        /// <summary>One prefab per hit point (or colour): NAME1..NAMEn.</summary>
        static GameObject[] PartRow<T>(string name, int n) where T : Component
        {
            GameObject[] prefabs = new GameObject[n];
            for (int i = 0; i < n; i++) prefabs[i] = PartOf<T>(name + (i + 1));
            return prefabs;
        }

        static GameObject PartPortal<T>(string name) where T : Component
        {
            GameObject go = Engine.Prefab(name);
            go.AddComponent<T>();
            SpriteObj(name + "Ring0", go);
            SpriteObj(name + "Ring1", go);
            return go;
        }

        /// <summary>A particle effect stand-in that removes itself after its time (GhostBallHit.cs).</summary>
        static GameObject PartEffect(string name)
        {
            GameObject go = Engine.Prefab(name);
            go.AddComponent<GhostBallHit>();
            return go;
        }
    }
}
