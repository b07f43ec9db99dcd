/*
 * Describes one shader property by type, name and value, with texture offset, scale and hash.
 */
using UnityEngine;

/// <summary>
/// 材质里面的一个属性
/// </summary>
public class MaterialBaseJson
{
    public MShaderPropertyType type;
    public string name;
    public string value;

    public MVector2 Offset;
	public MVector2 Scale { get; set;}
    public string hash;
}
