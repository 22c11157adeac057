using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using LitJson;

public static class JsonUtil
{
    /// <summary>
    /// Makes a config row from a JSON object: each public field, readonly ones too, takes the value
    /// of the key of its name (numbers converted to the field's type, arrays element by element);
    /// a field without a key keeps its default.
    /// </summary>
    public static T ToObject<T>(JsonData data) where T : new()
    {
        T obj = new T();
        IDictionary dict = data;
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (dict.Contains(field.Name) && data[field.Name] != null)
            {
                field.SetValue(obj, ToValue(data[field.Name], field.FieldType));
            }
        }
        return obj;
    }

    static object ToValue(JsonData data, Type type)
    {
        if (type.IsArray)
        {
            Type elemType = type.GetElementType();
            Array array = Array.CreateInstance(elemType, data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                array.SetValue(ToValue(data[i], elemType), i);
            }
            return array;
        }
        object value;
        if (data.IsString)
        {
            value = (string)data;
        }
        else if (data.IsBoolean)
        {
            value = (bool)data;
        }
        else if (data.IsDouble)
        {
            value = (double)data;
        }
        else if (data.IsLong)
        {
            value = (long)data;
        }
        else
        {
            value = (int)data;
        }
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
