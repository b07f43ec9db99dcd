// Record tables from CSV files in GB2312: the first line names the fields, each further line is one record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

public static class RecordCSV
{
    // Returns the errors met (empty when the file was read whole).
    public static string ReadFromCsvFile_gb2312<K, V>(string path, Dictionary<K, V> table, string keyField, bool skipSecondLine) where V : new()
    {
        if (!File.Exists(path))
        {
            // A missing file returns a message and leaves the table untouched; an empty file does
            // the same below.
            return "no csv file: " + path;
        }
        // Registering the code-pages provider makes the "gb2312" encoding available to
        // GetEncoding.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string[] lines = File.ReadAllLines(path, Encoding.GetEncoding("gb2312"));
        if (lines.Length == 0)
        {
            return "empty csv file: " + path;
        }
        string[] names = lines[0].Split(',');
        StringBuilder errors = new StringBuilder();
        // With skipSecondLine the data starts at the third line, so a second header line is not
        // read as a record.
        for (int i = skipSecondLine ? 2 : 1; i < lines.Length; i++)
        {
            if (string.IsNullOrEmpty(lines[i].Trim()))
            {
                continue;
            }
            // Cells are split on every comma, with no quoting. Cells beyond the header are
            // ignored, and columns missing from a line leave their fields at the default.
            string[] cells = lines[i].Split(',');
            V record = new V();
            for (int c = 0; c < names.Length && c < cells.Length; c++)
            {
                FieldInfo field = typeof(V).GetField(names[c].Trim());
                if (null == field)
                {
                    continue;
                }
                try
                {
                    // Booleans accept "1" or "true" in any case, and anything else is false. Other
                    // types go through Convert.ChangeType; for example, header "id,name" and line
                    // "3,Sofa" give id 3 and name "Sofa".
                    object value = field.FieldType == typeof(bool) ? (object)(cells[c].Trim() == "1" || cells[c].Trim().ToLower() == "true") : Convert.ChangeType(cells[c].Trim(), field.FieldType);
                    field.SetValue(record, value);
                }
                catch (FormatException)
                {
                    // Only FormatException is recorded, with the 1-based file line. The record is
                    // still stored, with that field left at its default.
                    errors.AppendFormat("{0} line {1}: bad {2} '{3}'\n", path, i + 1, names[c], cells[c]);
                }
            }
            table[(K)Convert.ChangeType(typeof(V).GetField(keyField).GetValue(record), typeof(K))] = record;
        }
        return errors.ToString();
    }
}
