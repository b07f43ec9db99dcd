// What an asset bundle (or a download) holds: a model, a scene, a texture, a material; Texture is a plain image file.
public enum AssetType
{
    /// <summary>
    /// Unknow is 0, so an unset AssetType field reads as Unknow.
    /// </summary>
    Unknow,
    GameObj,
    SceneObj,
    Texture2DObj,
    MaterialObj,
    Texture,
}
