// designconvert's layout records: Design_upload keeps the channel's products (by space, on this device, and as the record
// list to lay out next), Design_load lays a record list out again.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SimpleJSON;
using Oblavel.AssetBundleManager;

public partial class designconvert
{
    // One product of a layout: id, layout type, position from the player, Euler angles, scale, the player's height; the rest is spare.
    private const int RecordLength = 35;

    /// <summary>
    /// Saves the current channel's products as flat RecordLength-string records keyed by the space
    /// under the player, copies the same list into fstrread for Design_load, and adds that space to
    /// the design's list of saved spaces.
    /// </summary>
    public void Design_upload(Vector3 playerPos, float height)
    {
        string space = "客厅";
        RaycastHit hit;
        // Casts down from 2 units above the player for 10 units on maskfloor, so it reaches 8
        // below the feet; the hit floor's tag names the space, and with no floor the default is
        // kept.
        if (Physics.Raycast(new Ray(playerPos + new Vector3(0, 2, 0), Vector3.down), out hit, 10, maskfloor))
        {
            space = hit.collider.tag;
        }
        JSONArray content = new JSONArray();
        List<string> laidOut = new List<string>();
        List<TbProduct_Rep_Obj> products = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(TSingleton<UtilParam>.Me.channel);
        if (null != products)
        {
            foreach (TbProduct_Rep_Obj product in products)
            {
                if (null == product.P_MainAssetObject)
                {
                    continue;
                }
                Transform t = product.P_MainAssetObject.transform;
                // Stored relative to the player, so Design_load can place the layout around
                // wherever the player stands at that time.
                Vector3 pos = t.position - playerPos;
                string[] record = new string[RecordLength];
                record[0] = product.P_ID;
                record[1] = product.P_LayoutType.ToString();
                WriteVector(record, 2, pos);
                WriteVector(record, 5, t.eulerAngles);
                WriteVector(record, 8, t.localScale);
                record[11] = height.ToString(CultureInfo.InvariantCulture);
                // Unwritten fields 12 to 34 are null and go out as empty strings, keeping every
                // record exactly RecordLength long.
                foreach (string field in record)
                {
                    content.Add(new JSONData(field ?? string.Empty));
                    laidOut.Add(field ?? string.Empty);
                }
            }
        }
        // The space name is the PlayerPrefs key, so saving a space again replaces its previous
        // layout.
        PlayerPrefs.SetString(space, content.ToString());
        fstrread = laidOut.ToArray();

        // A null design id falls back to the empty key; a stored value that isn't a JSON array
        // starts a new list.
        string designId = TSingleton<UtilParam>.Me.designWorkIdOrEmptySceneId ?? string.Empty;
        JSONNode spaces = JSONNode.Parse(PlayerPrefs.GetString(designId, "[]"));
        JSONArray spaceList = spaces as JSONArray ?? new JSONArray();
        bool known = false;
        // The space is added only once, so repeated saves of one space keep the list free of
        // duplicates.
        for (int i = 0; i < spaceList.Count; i++)
        {
            known |= spaceList[i].Value == space;
        }
        if (!known)
        {
            spaceList.Add(new JSONData(space));
        }
        PlayerPrefs.SetString(designId, spaceList.ToString());
    }

    /// <summary>
    /// Style and scope are kept even when there is nothing to lay out; a null fstrread ends the
    /// method there.
    /// </summary>
    public void Design_load(Vector3 playerPos, string style, string scope)
    {
        design_typeid = style;
        room_type = scope;
        if (null == fstrread)
        {
            return;
        }
        loadmodel = new ArrayList();
        loadmodelname = new ArrayList();
        loadmodeltype = new ArrayList();
        // One slot per record plus loadnum + 1 spare: 70 strings with loadnum 5 give 2 + 5 + 1 = 8
        // slots.
        hadload = new int[fstrread.Length / RecordLength + loadnum + 1];
        // Steps one record at a time; a trailing record shorter than RecordLength is skipped.
        for (int i = 0; i + RecordLength <= fstrread.Length; i += RecordLength)
        {
            // An empty placeholder named by the product id holds the target transform until the
            // product loads; position and rotation are set in world space, scale as local under
            // this object.
            GameObject place = new GameObject(fstrread[i]);
            place.transform.SetParent(transform, false);
            place.transform.position = playerPos + ReadVector(fstrread, i + 2);
            place.transform.eulerAngles = ReadVector(fstrread, i + 5);
            place.transform.localScale = ReadVector(fstrread, i + 8);
            loadmodel.Add(place);
            loadmodelname.Add(fstrread[i]);
            loadmodeltype.Add(fstrread[i + 1]);
        }
        modeli = 0;
        modelilast = 0;
        errortime = 0;
        runing = loadmodelname.Count > 0 ? 1 : 0;
    }

    // A product asked for by Design_Display (which marks its record 2, asked) has loaded: put it in the first place of the
    // layout that names it and is not filled yet (1); once the batch is all in, go on to the next one. A copy that loads when
    // its places are filled, still where it was asked for (the origin), goes again.
    private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
    {
        if (!isLoaded || null == loadmodelname || null == hadload || null == whichProductObj.P_MainAssetObject)
        {
            return;
        }
        bool asked = false;
        // Takes the first unfilled place with this id, so records sharing an id are filled in
        // order by successive loads.
        for (int i = 0; i < loadmodelname.Count; i++)
        {
            if (loadmodelname[i].ToString() != whichProductObj.P_ID)
            {
                continue;
            }
            asked = true;
            if (hadload[i] != 1)
            {
                Transform place = ((GameObject)loadmodel[i]).transform;
                whichProductObj.SetTransform_Pos(place.position);
                whichProductObj.SetTransform_Rot(place.eulerAngles);
                whichProductObj.SetTransform_Scal(place.localScale);
                int layoutType;
                // A non-numeric layout type leaves the product's own value.
                if (int.TryParse(loadmodeltype[i].ToString(), out layoutType))
                {
                    whichProductObj.P_LayoutType = layoutType;
                }
                hadload[i] = 1;
                asked = false;
                break;
            }
        }
        if (asked && whichProductObj.P_MainAssetObject.transform.position == Vector3.zero)
        {
            TbAssetsManager.Singleton.AskToRemove_Product(whichProductObj);
            return;
        }
        if (runing != 1)
        {
            return;
        }
        // The batch runs from modeli through modeli + loadnum inclusive, capped at the last
        // record: with loadnum 5 and 20 records, slots 0 to 5 must all be 1 before modeli moves to
        // 6; with 3 records only 0 to 2 are checked.
        int batchEnd = Mathf.Min(modeli + loadnum, loadmodelname.Count - 1);
        for (int i = modeli; i <= batchEnd; i++)
        {
            if (hadload[i] != 1)
            {
                return;
            }
        }
        if (batchEnd + 1 < loadmodelname.Count)
        {
            modeli = batchEnd + 1;
        }
    }

    private static void WriteVector(string[] record, int at, Vector3 v)
    {
        record[at] = v.x.ToString(CultureInfo.InvariantCulture);
        record[at + 1] = v.y.ToString(CultureInfo.InvariantCulture);
        record[at + 2] = v.z.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads back what WriteVector wrote with the same invariant culture, so a comma-decimal locale
    /// can't break the round trip; an empty or non-numeric field makes float.Parse throw.
    /// </summary>
    private static Vector3 ReadVector(string[] record, int at)
    {
        return new Vector3(float.Parse(record[at], CultureInfo.InvariantCulture), float.Parse(record[at + 1], CultureInfo.InvariantCulture), float.Parse(record[at + 2], CultureInfo.InvariantCulture));
    }
}
