// What is being dragged from the list into the scene: a model or a texture.
public enum WorldObjectsTag
{
    /// <summary>
    /// Model is 0, the default for an unset field.
    /// </summary>
    Model,
    Texture,
}
