/*
 * Keeps the public fields of a derived settings class in a plain text file of "path = value" lines
 * and reads them back. Saving walks the object graph by reflection, and Serialize writes one line
 * per leaf value, with dotted paths for nested objects and [n] suffixes for array or list
 * elements. Loading reads the file, and GetFieldInfo walks each path from this object down to its
 * target. On the way it creates missing objects and grows collections, then converts the text with
 * GetObjectFromType. Values written by Serialize use the formats that GetObjectFromType parses, so
 * a saved file loads back into the same fields.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace CustomSerializer
{
  [Serializable]
  public abstract class FileSettingsSerializer
  {
    /// <summary>
    /// Never null unless SetFilename is given null; it is read by LoadSettings and SaveSettings on
    /// every call.
    /// </summary>
    private string filepath = "";

    /// <summary>
    /// The default file name is the runtime type name plus ".cfg", so a subclass named AppConfig
    /// uses "AppConfig.cfg" in the current directory.
    /// </summary>
    public FileSettingsSerializer()
    {
      filepath = GetType().Name + ".cfg";
    }

    public FileSettingsSerializer(string filepath)
    {
      this.filepath = filepath;
    }

    public string GetFilename()
    {
      return filepath;
    }

    public void SetFilename(string path)
    {
      filepath = path;
    }

    /// <summary>
    /// Returns false only when the file cannot be read. A bad line, such as one with no '=' or an
    /// unknown field, throws or is ignored inside ApplySetting and is skipped, and the lines after
    /// it are still applied.
    /// </summary>
    public bool LoadSettings()
    {
      string[] watcherSettings = new string[] {};

      try
      {
        watcherSettings = File.ReadAllLines(filepath);
      }
      catch (Exception)
      {
        return false;
      }

      int cnt = 0;
      if (watcherSettings != null)
      foreach (string str in watcherSettings)
      {
        string temp = str.Trim();
        // Blank and whitespace-only lines are skipped before parsing.
        if (temp != "")
        {
          try
          {
            ApplySetting(temp);
          }
          catch (Exception)
          {
          }
        }
        cnt++;
      }
      return true;
    }

    /// <summary>
    /// Splits at the first '=' only, so a value may itself contain '='. With no '=', IndexOf gives
    /// -1 and Substring throws, which LoadSettings catches.
    /// </summary>
    private void ApplySetting(string str)
    {
      int index = str.IndexOf('=');
      string name = str.Substring(0, index).Trim();
      string valuestr = str.Substring(index + 1).Trim();
      GetFieldInfo(name, valuestr);
    }

    /// <summary>
    /// Returns the last FieldInfo reached, or null as soon as a path segment names no public field.
    /// Objects created for earlier segments stay in place even when null is returned.
    /// </summary>
    private FieldInfo GetFieldInfo(string name, string value)
    {
      string[] parts = name.Split('.');
      object currentobj = this;
      object valueobj = null;
      FieldInfo fieldinfo = null;
      // Holds (field, owner, boxed value) entries for value-type fields stepped through. Edits
      // below them land in boxed copies, which must be stored back into their owners.
      List<object[]> writeback = new List<object[]>();
      foreach (string part in parts)
      {
        Type classtype = currentobj.GetType();

        if (part.EndsWith("]"))
        {
          // For "items[3]" the split gives "items" and "3]", the ']' is stripped, and the index
          // becomes 3.
          string[] names = part.Split('[');
          names[1] = names[1].Substring(0, names[1].Length - 1);
          string fname = names[0];
          int index = Convert.ToInt32(names[1]);

          fieldinfo = classtype.GetField(fname);
          if (fieldinfo == null)
            return null;

          Type elementtype = null;
          IList fieldlist = null;
          if (fieldinfo.FieldType.IsGenericType && fieldinfo.FieldType.GetGenericTypeDefinition() == typeof(List<>))
          {
            valueobj = fieldinfo.GetValue(currentobj);
            fieldlist = valueobj as IList;
            elementtype = fieldinfo.FieldType.GetGenericArguments()[0];

            Type newtype = typeof(System.Collections.Generic.List<>).MakeGenericType(new Type[] { elementtype });
            if (fieldlist == null)
            {
              fieldlist = (IList)Activator.CreateInstance(newtype);
              fieldinfo.SetValue(currentobj, fieldlist);
            }
           
            // Pads the list with default elements until the index exists, so index 2 on an empty
            // list adds three elements.
            while (index >= fieldlist.Count)
            {
              if(elementtype == typeof(string))
                fieldlist.Add("");
              else
                fieldlist.Add(Activator.CreateInstance(elementtype));
              fieldinfo.SetValue(currentobj, fieldlist);
            }
          }
          else
          {
            // An indexed field that is not List<> is handled as an array, and GetElementType gives
            // its element type.
            elementtype = fieldinfo.FieldType.GetElementType();
            valueobj = fieldinfo.GetValue(currentobj);
            fieldlist = valueobj as IList;
            if (fieldlist == null)
            {
              fieldlist = Array.CreateInstance(fieldinfo.FieldType.GetElementType(), index + 1);
              fieldinfo.SetValue(currentobj, fieldlist);
            }

            // An array that is too short is replaced with a copy of length index + 1, and the new
            // array is stored back in the field.
            if (index >= fieldlist.Count)
            {
              fieldlist = ResizeArray(fieldlist, index + 1);
              fieldinfo.SetValue(currentobj, fieldlist);
            }
          }
          if (fieldlist[index] == null)
          {
            if(elementtype == typeof(string))
              fieldlist[index] = "";
            else
              fieldlist[index] = Activator.CreateInstance(elementtype);
          }

          // A null result means the element type is not parsed from text, so the element object is
          // kept and the walk continues into it.
          object obj1 = GetObjectFromType(value, elementtype);
          if (obj1 != null)
            fieldlist[index] = obj1;
          valueobj = fieldlist[index];
        }
        else
        {
          fieldinfo = classtype.GetField(part);
          if (fieldinfo == null)
            return null;

          valueobj = fieldinfo.GetValue(currentobj);
          if (valueobj == null)
          {
            if(fieldinfo.FieldType == typeof(string))
              valueobj = "";
            else if(fieldinfo.FieldType == typeof(System.Net.IPAddress))
              valueobj = new System.Net.IPAddress(0L);
            else
              valueobj = Activator.CreateInstance(fieldinfo.FieldType);
            fieldinfo.SetValue(currentobj, valueobj);
          }

          // Conversion is tried at every segment. Object-typed segments return null and are
          // navigated into, while leaf types are assigned directly.
          object obj1 = GetObjectFromType(value, valueobj.GetType());
          if (obj1 != null)
            fieldinfo.SetValue(currentobj, obj1);
          else if (fieldinfo.FieldType.IsValueType)
            writeback.Add(new object[] { fieldinfo, currentobj, valueobj });
        }
        currentobj = valueobj;
      }

      // Written back in reverse, innermost first, so each outer struct copy already holds its
      // updated inner struct when it is stored.
      for (int n = writeback.Count - 1; n >= 0; n--)
        ((FieldInfo)writeback[n][0]).SetValue(writeback[n][1], writeback[n][2]);

      return fieldinfo;
    }

    /// <summary>
    /// Copies as many leading elements as fit into a new array of the same element type with length
    /// len.
    /// </summary>
    private IList ResizeArray(IList list, int len)
    {
      IList result = Array.CreateInstance(list.GetType().GetElementType(), len);
      int loops = (list.Count < result.Count)?list.Count:result.Count;
      for(int n=0;n<loops;n++)
      {
        result[n] = list[n];
      }
      return result;
    }

    /// <summary>
    /// Returns null for any type it does not parse, and callers treat null as "navigate into this
    /// object".
    /// </summary>
    private object GetObjectFromType(string value, Type type)
    {
      if (type == typeof(System.Drawing.Color))
      {
        value = value.ToLower();
        value = value.Replace("rgb(", "");
        value = value.Replace(")", "");
        string[] parts = value.Split(',');

        int alpha = 255, r = 0, g = 0, b = 0;
        // "RGB(128,10,20,30)" becomes four parts, giving alpha 128, red 10, green 20 and blue 30.
        // Three parts keep alpha at 255. Any other count, or a part that fails to parse, leaves
        // that channel's default in place.
        if (parts.Length == 3)
        {
          int.TryParse(parts[0].Trim(), out r);
          int.TryParse(parts[1].Trim(), out g);
          int.TryParse(parts[2].Trim(), out b);
        }
        else if (parts.Length == 4)
        {
          int.TryParse(parts[0].Trim(), out alpha);
          int.TryParse(parts[1].Trim(), out r);
          int.TryParse(parts[2].Trim(), out g);
          int.TryParse(parts[3].Trim(), out b);
        }
        return System.Drawing.Color.FromArgb(alpha, r, g, b);
      }
      else if (type == typeof(System.Net.IPAddress))
      {
        System.Net.IPAddress obj = System.Net.IPAddress.Parse(value);
        return obj;
      }
      else if (type == typeof(string))
      {
        // Drops the first and last characters, which are the quotes Serialize writes around
        // strings.
        string str = value.Substring(1, value.Length - 2);
        return str;
      }
      else if (type.IsEnum)
      {
        // Enum names match case-insensitively.
        return Enum.Parse(type, value, true); 
      }
      else if (type == typeof(bool) ||
          type == typeof(byte) ||
          type == typeof(short) ||
          type == typeof(ushort) ||
          type == typeof(int) ||
          type == typeof(uint) ||
          type == typeof(long) ||
          type == typeof(ulong) ||
          type == typeof(float) ||
          type == typeof(double) ||
          type == typeof(DateTime))
      {
        return Convert.ChangeType(value, type);
      }

      return null;
    }

    /// <summary>
    /// The whole output is built in memory first, then written to the file in a single call.
    /// </summary>
    public void SaveSettings()
    {
      lock (this)
      {
        using (MemoryStream ms = new MemoryStream())
        {
          // The inner overload closes the memory stream, but ToArray still works on a closed
          // MemoryStream.
          SaveSettings(ms);
          byte[] array = ms.ToArray();
          File.WriteAllBytes(filepath, array);
        }
      }
    }

    /// <summary>
    /// Disposing the StreamWriter also closes the stream passed in, so callers cannot keep using
    /// it.
    /// </summary>
    public void SaveSettings(Stream stream)
    {
      lock (this)
      {
        using (TextWriter writer = new StreamWriter(stream))
        {
            Serialize(this, "", writer);
        }
      }
    }

    /// <summary>
    /// These are the types written with ToString and read back through Convert.ChangeType.
    /// </summary>
    private bool IsSimpleType(Type type)
    {
      return (type == typeof(bool) ||
          type == typeof(byte) ||
          type == typeof(short) ||
          type == typeof(ushort) ||
          type == typeof(int) ||
          type == typeof(uint) ||
          type == typeof(long) ||
          type == typeof(ulong) ||
          type == typeof(float) ||
          type == typeof(double) ||
          type == typeof(DateTime) ||
          type.IsEnum);
    }

    /// <summary>
    /// Each call catches its own exceptions, so a failing field drops only its own lines, and its
    /// siblings are still written by the caller's loop.
    /// </summary>
    private void Serialize(object obj, string path, TextWriter writer)
    {
      try
      {
        Type type = obj.GetType();
        if (IsSimpleType(type))
        {
          writer.Write(path + " = " + obj.ToString() + "\r\n");
        }
        else if (type == typeof(System.Drawing.Color))
        {
          System.Drawing.Color color = (System.Drawing.Color)obj;
          string str = "";
          str += path + " = RGB(";
          str += color.A.ToString() + ",";
          str += color.R.ToString() + ",";
          str += color.G.ToString() + ",";
          str += color.B.ToString() + ")\r\n";
          writer.Write(str);
        }
        else if (type == typeof(string))
        {
          writer.Write(path + " = \"" + obj.ToString() + "\"\r\n");
        }
        else if (type == typeof(System.Net.IPAddress))
        {
          System.Net.IPAddress ip = (System.Net.IPAddress)obj;
          writer.Write(path + " = " + ip.ToString() + "\r\n");
        }
        else if (type.IsArray)
        {
            System.Array array = (System.Array)obj;
            // Elements are written from the highest index down. On load, the first line seen
            // therefore sizes the array or list in one step.
            for (int n = array.Length - 1; n > -1; n--)
            {
                object itemobj = array.GetValue(n);
                Serialize(itemobj, path + "[" + n + "]", writer);
            }
        }
        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            System.Collections.IList array = (System.Collections.IList)obj;
            for (int n = array.Count - 1; n > -1; n--)
            {
                object itemobj = array[n];
                Serialize(itemobj, path + "[" + n + "]", writer);
            }
        }
        else
        {
          // Only public fields are written, and their names form the path segments that
          // GetFieldInfo looks up on load.
          FieldInfo[] fields = type.GetFields();
          foreach (FieldInfo field in fields)
          {
            // Skips static fields of the object's own type, such as a shared default instance,
            // which would otherwise recurse without end.
            if (field.IsStatic && field.FieldType == type)
              continue;
            var name = field.Name;
            object value = field.GetValue(obj);
            // Null fields write no line, so loading leaves such fields at whatever the constructor
            // set.
            if (value != null)
            {
              if(path == "")
                Serialize(value, name, writer);
              else
                Serialize(value, path + "." + name, writer);
            }
          }
        }
      }
      catch (Exception) { }
    }

    /// <summary>
    /// Returns level tab characters, so level 2 gives "\t\t".
    /// </summary>
    private string GetIndentStr(int level)
    {
      string str = "";
      for (int n = 0; n < level; n++)
      {
        str += "\t";
      }
      return str;
    }
  }
}
