// The app's JSON <-> object mapping over SimpleJSON: public fields by name (numbers, bools, strings, arrays, nested classes).
using System;
using System.Reflection;
using SimpleJSON;

public class JsonHolder
{
    private JSONNode m_node;

    public JsonHolder(JSONNode node)
    {
        m_node = node;
    }

    public object GetStruct(string key, Type type)
    {
        // A null or empty key maps the whole node; any other key maps only that member.
        JSONNode node = string.IsNullOrEmpty(key) ? m_node : m_node[key];
        return ToObject(node, type);
    }

    private static object ToObject(JSONNode node, Type type)
    {
        if (node == null)
        {
            // A null node gives the type's default for value types (0, false, first enum value)
            // and null for reference types.
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        if (type == typeof(string))
        {
            return node.Value;
        }
        if (type == typeof(int))
        {
            return node.AsInt;
        }
        if (type == typeof(float))
        {
            return node.AsFloat;
        }
        if (type == typeof(bool))
        {
            return node.AsBool;
        }
        if (type.IsEnum)
        {
            // Enums are read as their integer value, so a JSON 2 for IdCardAuthResult becomes
            // Error.
            return Enum.ToObject(type, node.AsInt);
        }
        if (type.IsArray)
        {
            Type elementType = type.GetElementType();
            // The array is sized by node.Count, and each element is converted recursively, so
            // arrays of classes or of arrays are handled too.
            Array array = Array.CreateInstance(elementType, node.Count);
            for (int i = 0; i < node.Count; i++)
            {
                array.SetValue(ToObject(node[i], elementType), i);
            }
            return array;
        }
        // Any other type needs a parameterless constructor. Every public instance field is then
        // assigned from its key, so a value set by an initialiser is replaced by whatever ToObject
        // returns for that key.
        object obj = Activator.CreateInstance(type);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            field.SetValue(obj, ToObject(node[field.Name], field.FieldType));
        }
        return obj;
    }
}

public class JsonSerialize
{
    public JSONNode Json;

    public void SerializeClass(string key, object obj)
    {
        JSONNode node = ToNode(obj);
        // With no key, the object itself becomes the root; with a key, it is wrapped as a class
        // with that single member.
        if (string.IsNullOrEmpty(key))
        {
            Json = node;
        }
        else
        {
            JSONClass holder = new JSONClass();
            holder.Add(key, node);
            Json = holder;
        }
    }

    private static JSONNode ToNode(object obj)
    {
        if (null == obj)
        {
            // A null value becomes a bare JSONNode rather than being left out.
            return new JSONNode();
        }
        if (obj is string)
        {
            return new JSONData((string)obj);
        }
        if (obj is bool)
        {
            // A bool is written as the text "true" or "false", which AsBool reads back on the
            // holder side.
            return new JSONData((bool)obj ? "true" : "false");
        }
        // Enums are written through Convert.ToInt32, matching the Enum.ToObject int read in
        // JsonHolder: Error is written as 2 and read back as Error.
        if (obj is int || obj is Enum)
        {
            return new JSONData(Convert.ToInt32(obj));
        }
        if (obj is float)
        {
            return new JSONData((float)obj);
        }
        if (obj is Array)
        {
            JSONArray array = new JSONArray();
            foreach (object item in (Array)obj)
            {
                array.Add(ToNode(item));
            }
            return array;
        }
        // Any other object becomes a class of its public instance fields, the same fields ToObject
        // fills when reading back.
        JSONClass cls = new JSONClass();
        foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            cls.Add(field.Name, ToNode(field.GetValue(obj)));
        }
        return cls;
    }
}
