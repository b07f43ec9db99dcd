/// <summary>
/// Record for one model: name, URL, tag string and typeNameTag category.
/// </summary>
public class FbxData
{
    public string fbxName;
    public string fbxUrl;
    public string fbxTag;
    public BaseTag.typeNameTag fbxTypeNameTag;
}
