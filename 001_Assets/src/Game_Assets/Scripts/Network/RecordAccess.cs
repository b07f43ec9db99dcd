// Record tables in binary: each record's public fields (string, int, float, bool) in declaration order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

public static class RecordAccess
{
    public static byte[] WriteToMemory<T>(IEnumerable<T> records)
    {
        List<T> list = new List<T>(records);
        // WriteToMemory and ReadFromMemoryX both walk the public instance fields that GetFields
        // returns, so the bytes only round-trip when both sides use the same record type. Fields
        // of any type other than string, int, float or bool are skipped on write and keep their
        // defaults on read.
        FieldInfo[] fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);
        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            // The layout is an Int32 record count, then each record's fields back to back. For
            // example, a record with name "A" and id 3 gives a length-prefixed "A" followed by
            // four bytes for 3.
            writer.Write(list.Count);
            foreach (T record in list)
            {
                foreach (FieldInfo field in fields)
                {
                    object value = field.GetValue(record);
                    // A null string is written as empty, so it reads back as "", not null.
                    if (field.FieldType == typeof(string)) writer.Write((string)value ?? string.Empty);
                    else if (field.FieldType == typeof(int)) writer.Write((int)value);
                    else if (field.FieldType == typeof(float)) writer.Write((float)value);
                    else if (field.FieldType == typeof(bool)) writer.Write((bool)value);
                }
            }
        }
        return stream.ToArray();
    }

    public static void ReadFromMemoryX<K, V>(byte[] data, Dictionary<K, V> table, string keyField) where V : new()
    {
        FieldInfo[] fields = typeof(V).GetFields(BindingFlags.Public | BindingFlags.Instance);
        // keyField must name a public field of V; its value is converted to K with
        // Convert.ChangeType.
        FieldInfo key = typeof(V).GetField(keyField);
        using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                V record = new V();
                foreach (FieldInfo field in fields)
                {
                    if (field.FieldType == typeof(string)) field.SetValue(record, reader.ReadString());
                    else if (field.FieldType == typeof(int)) field.SetValue(record, reader.ReadInt32());
                    else if (field.FieldType == typeof(float)) field.SetValue(record, reader.ReadSingle());
                    else if (field.FieldType == typeof(bool)) field.SetValue(record, reader.ReadBoolean());
                }
                // A later record with the same key replaces the earlier one.
                table[(K)Convert.ChangeType(key.GetValue(record), typeof(K))] = record;
            }
        }
    }
}
