/*
 * Plain data classes that JSON replies from the goods server are deserialized into. Field names
 * match the JSON keys. Callers treat an error value of "0" as success, and result holds the
 * payload still to be parsed.
 */
using System.Collections.Generic;

public class ServerMessage {
    public string error;
    public string message;
    /// <summary>
    /// Left as a generic object; SetData turns it back into text with ToString and deserializes it
    /// a second time.
    /// </summary>
    public object result;
}

public class ItemPart {
    public string part_1;
    public string part_2;
}

public class ItemSize {
    public string goods_id;
    public string goods_name;
    public string goods_thumb;
    public string shop_price;
    public string goods_size;
}

/// <summary>
/// The extra fields hold a single product's full details on top of its size entry.
/// </summary>
public class ItemNew : ItemSize {
    public string material;

    public string good_color;
    public string designer_price;
    public string is_direct_deal;
    public List<string> img;
}

public class ItemMaterial {
    public string material_id;
    public string material_name;
    public string thumb;
    public string materail_type;
}

public class ItemMaterialUse : ItemMaterial {
    public int tapIndex;
}

public class TypeUse {
    public string name;
    public List<int> Index = new List<int>();
}

/// <summary>
/// Index 0 of material holds the lists for part_1 and index 1 those for part_2. Each inner list
/// holds the materials of that part.
/// </summary>
public class MaterialAndSizeVo {
    public List<ItemSize> size;
    public List<List<ItemMaterial>> material;
    public ItemPart part;

    public void Reset() {
    }
}
