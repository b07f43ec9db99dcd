// A package of named data blocks (e.g. the record tables), stored as one GZip-compressed file.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

public class DataPackage
{
    public enum CompressMode
    {
        GZip,
    }

    /// <summary>
    /// Blocks are keyed by name, so writing a name again replaces its bytes. The file stores the
    /// blocks in the dictionary's enumeration order.
    /// </summary>
    private Dictionary<string, byte[]> m_blocks = new Dictionary<string, byte[]>();

    public DataPackage(CompressMode mode)
    {
    }

    public DataPackage(byte[] bytes, CompressMode mode)
    {
        // Reads the layout that SaveToFile writes, through GZip: an Int32 block count, then for
        // each block a length-prefixed name, an Int32 byte length and that many bytes.
        using (BinaryReader reader = new BinaryReader(new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress)))
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                m_blocks[name] = reader.ReadBytes(reader.ReadInt32());
            }
        }
    }

    public void WriteDataBlock(byte[] data, string name)
    {
        m_blocks[name] = data;
    }

    public byte[] GetDataBlock(string name)
    {
        byte[] data;
        // An unknown name gives null rather than throwing.
        return m_blocks.TryGetValue(name, out data) ? data : null;
    }

    public void SaveToFile(string path)
    {
        // The missing folders are created first, because File.Create fails when the directory does
        // not exist.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter writer = new BinaryWriter(new GZipStream(File.Create(path), CompressionLevel.Optimal)))
        {
            writer.Write(m_blocks.Count);
            foreach (KeyValuePair<string, byte[]> block in m_blocks)
            {
                writer.Write(block.Key);
                writer.Write(block.Value.Length);
                writer.Write(block.Value);
            }
        }
    }
}
