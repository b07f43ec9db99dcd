// Stand-in for the native ZipUtil plug-in: writes a real zip of the given files (entries named by file name).
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
    public static void Zip(string zipFileName, params string[] files)
    {
        if (File.Exists(zipFileName))
        {
            File.Delete(zipFileName);
        }
        using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
        {
            foreach (string file in files)
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }
    }
}
