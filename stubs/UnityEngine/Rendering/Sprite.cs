// Stand-in for UnityEngine's Sprite (a rectangle of a texture with a pivot; nothing drawn): written from the callers in src/.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        // In pixels from the rectangle's bottom-left corner.
        public Vector2 pivot { get; private set; }

        // pivot is given normalized (0..1 across the rectangle), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return sprite;
        }
    }
}
