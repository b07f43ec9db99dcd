// Compresses the saved-scene JSON for the up_work_json&zip=1 upload: GZip of the UTF-8 text, as Base64 text.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace cyroria.com.Common
{
    public static class CompressionHelper
    {
        public static string Compress(string text)
        {
            byte[] raw = Encoding.UTF8.GetBytes(text);
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(raw, 0, raw.Length);
                }
                // The GZip stream must be closed before ToArray, or its final block and trailer
                // would be missing from the bytes.
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
