/// <summary>
/// Plain category records: an id and name, with nested subcategories.
/// </summary>
public class SubData
{
    public string cat_id = string.Empty;
    public string cat_name = string.Empty;
}

public class CatData
{
    public SubData[] son_cat;
    public string cat_id = string.Empty;
    public string cat_name = string.Empty;
}
