/*
 * A material's shader name, version fields, texture and property list.
 */
using System.Collections.Generic;

public class MaterialData
{
	public string shaderName;
	public string unityVersion;
	public string texture;
	public List<MaterialBaseJson> data;
	public string version;
}
