// Stand-in for UnityEngine's SpriteRenderer (a Renderer holding its sprite; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
