// Stand-in for UnityEngine.UI (Text), UnityEngine.UI.Extensions (only imported) and UnityEngine.U2D (SpriteAtlas).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>The game only imports this namespace.</summary>
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> m_sprites = new List<Sprite>();

        /// <summary>Host side: packs a sprite.</summary>
        public void Add(Sprite sprite) { m_sprites.Add(sprite); }

        /// <summary>The packed sprite of that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            return m_sprites.Find(s => s.name == name);
        }
    }
}
