/*
 * Loads and stores a table of OpenAuthority records keyed by their name field. The table is filled
 * either from a GB2312 CSV in the editor data folder or from a GZip DataPackage.
 * SaveAllBinaryFileToPackage writes that package's "OpenAuthority" block, and it is read back from
 * disk or through WWW from the application's asset path. Loading clears the table before reading,
 * so a load replaces the earlier records instead of merging with them.
 */
using System.Collections.Generic;

public class OpenAuthority
{
    public bool recommend;
    public bool brand;
    public bool diy;
    public string name = string.Empty;
}

public static class RCD
{
    /// <summary>
    /// Points inside the packaged application's assets folder, in the jar URL form that WWW reads.
    /// </summary>
    public static string filepath = "jar:file://" + UnityEngine.Application.dataPath + "!/assets";

    public static string csvPath
    {
        get
        {
            return System.IO.Directory.GetCurrentDirectory() + "/editordata/csv/";
        }
    }

    public static string binaryPackagePath
    {
        get
        {
            return "/yd_res/data/csv_data.package";
        }
    }

    /// <summary>
    /// Keyed by each record's name, and get_authority returns null for an id that has no record.
    /// </summary>
    public static Dictionary<string, OpenAuthority> m_authority = new Dictionary<string, OpenAuthority>();

    public static OpenAuthority get_authority(string id)
    {
        OpenAuthority ret = null;
        m_authority.TryGetValue(id, out ret);
        return ret;
    }

    static void log_error(string log)
    {
        if (string.Empty == log) return;

        UnityEngine.Debug.LogError(log);
    }

    public static void LoadAllTextFile()
    {
        float t1 = Util.systemTime;

        m_authority.Clear();
        // A non-empty returned string is logged as an error, and an empty one logs nothing.
        log_error(RecordCSV.ReadFromCsvFile_gb2312<string, OpenAuthority>(csvPath + "OpenAuthority.csv", m_authority, "name", true));

        float t2 = Util.systemTime;
        UnityEngine.Debug.Log("RCD.LoadAllTextFile : cost := " + (t2 - t1).ToString());
    }

    public static void SaveAllBinaryFileToPackage()
    {
        DataPackage csv_data = new DataPackage(DataPackage.CompressMode.GZip);

        // The block name must match the one LoadAllBinaryFileFromPackage reads.
        byte[] data = RecordAccess.WriteToMemory(m_authority.Values);
        csv_data.WriteDataBlock(data, "OpenAuthority");

        csv_data.SaveToFile(binaryPackagePath);
    }

    public static void LoadAllBinaryFileFromPackage(DataPackage data_package)
    {
        byte[] data = null;

        m_authority.Clear();
        data = data_package.GetDataBlock("OpenAuthority");
        // A missing block leaves the table empty, because it was cleared above.
        if (data != null) RecordAccess.ReadFromMemoryX<string, OpenAuthority>(data, m_authority, "name");
    }

    public static void LoadAllBinaryFile()
    {
        byte[] bytes = System.IO.File.ReadAllBytes(binaryPackagePath);
        DataPackage csv_data = new DataPackage(bytes, DataPackage.CompressMode.GZip);
        LoadAllBinaryFileFromPackage(csv_data);
    }

    public static System.Collections.IEnumerator LoadAllBinaryFile_www()
    {
        var www = new UnityEngine.WWW(filepath + binaryPackagePath);
        yield return www;
        // On failure the table is left as it was, because the clearing happens only inside
        // LoadAllBinaryFileFromPackage.
        if (www.error != null)
        {
            UnityEngine.Debug.LogError("Load Binary Record Data Package failed!");
            yield break;
        }

        DataPackage csv_data = new DataPackage(www.bytes, DataPackage.CompressMode.GZip);

        LoadAllBinaryFileFromPackage(csv_data);

        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
        }
    }
};
