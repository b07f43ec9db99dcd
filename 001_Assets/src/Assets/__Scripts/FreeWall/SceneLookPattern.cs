// How a free-standing wall is looked at: a high wall or a small (low) one.
public enum SceneLookPattern
{
    /// <summary>
    /// Picks how a free-standing wall is viewed, high or small.
    /// </summary>
    HighFreeWall,
    SmallFreeWall,
}
