// Stand-in for the SpriteManager 2 packed sprite: a sprite with the SpriteRoot state and nothing of its own.
public class PackedSprite : SpriteRoot
{
}
