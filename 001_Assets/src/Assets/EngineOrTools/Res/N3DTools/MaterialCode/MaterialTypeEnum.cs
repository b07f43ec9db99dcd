// What a MatOrTexture holds: a downloaded texture or a built material.
public enum MaterialTypeEnum
{
    /// <summary>
    /// Texture is 0, so a default value means a texture.
    /// </summary>
    Texture,
    Material,
}
