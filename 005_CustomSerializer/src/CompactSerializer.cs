/*
 * Converts objects to a compact byte array and back: the output is a 2-byte type id from a static
 * registry, then the value's bytes. AddToStream writes a value by its declared type: numbers in
 * BitConverter's machine byte order, strings with a length prefix, enums as their underlying
 * integer, arrays and List<T> as element id, count and elements, and other classes as their public
 * fields in turn. ReadFromStream walks the same layout, so both sides need the same registrations
 * and type shapes. Only the outermost value carries its own id, because nested values are read by
 * their declared type.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace CustomSerializer
{
  /// <summary>
  /// Holds registry id 0; GetTypeId handles it before any other check.
  /// </summary>
  public class NULL_PLACEHOLDER {}
  /// <summary>
  /// Gives every enum type one shared registry id, 13.
  /// </summary>
  public class ENUM_PLACEHOLDER {}

  public class CompactSerializer
  {
    /// <summary>
    /// Maps each registered type to its wire id; Serialize and Deserialize both look types up here,
    /// in both directions.
    /// </summary>
    private static Dictionary<Type, int> typesHash = new Dictionary<Type, int>();

    /// <summary>
    /// Fills the registry before any other member runs, so user calls to RegisterType see the
    /// built-in ids taken.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
        "CA1810:InitializeReferenceTypeStaticFieldsInline")]
    static CompactSerializer()
    {
      // DO NOT CHANGE UNIQUE ID NUMBERS!
      RegisterType(0, typeof(NULL_PLACEHOLDER));

      // A C# keyword and its System name are the same Type, so type2 equals type1 here. All
      // duplicate checks run before either write, so the pair is stored once and nothing throws.
      // Ids go into the bytes, so data written under one numbering can't be read under another.
      RegisterType(1, typeof(bool), typeof(Boolean));
      RegisterType(2, typeof(byte), typeof(Byte));
      RegisterType(3, typeof(short), typeof(Int16));
      RegisterType(4, typeof(ushort), typeof(UInt16));
      RegisterType(5, typeof(int), typeof(Int32));
      RegisterType(6, typeof(uint), typeof(UInt32));
      RegisterType(7, typeof(ulong), typeof(UInt64));
      RegisterType(8, typeof(float), typeof(Single));
      RegisterType(9, typeof(DateTime));
      RegisterType(10, typeof(TimeSpan));
      RegisterType(11, typeof(string), typeof(String));
      RegisterType(12, typeof(Array));
      RegisterType(13, typeof(ENUM_PLACEHOLDER));
      RegisterType(14, typeof(long), typeof(Int64));
    }

    /// <summary>
    /// Public, so callers add their own message classes; writer and reader must register the same
    /// class under the same id.
    /// </summary>
    public static void RegisterType(int uid, Type type1)
    {
      RegisterType(uid, type1, null);
    }

    /// <summary>
    /// Rejects a reused id or type with an exception, which keeps the id-to-type lookup in GetType
    /// unambiguous.
    /// </summary>
    public static void RegisterType(int uid, Type type1, Type type2)
    {
      if (type1 == null && type2 == null)
      {
        throw new Exception("CompactSerializer: Message Type is NULL.");
      }
      if (typesHash.ContainsValue(uid))
        throw new Exception("CompactSerializer: Message Id is already registered: " + uid.ToString());
      if (type1 != null && typesHash.ContainsKey(type1))
        throw new Exception("CompactSerializer: Message Type is already registered: " + type1.ToString());
      if (type2 != null && typesHash.ContainsKey(type2))
        throw new Exception("CompactSerializer: Message Type is already registered: " + type2.ToString());
      if (type1 != null)
        typesHash[type1] = uid;
      if (type2 != null)
        typesHash[type2] = uid;
    }

    /// <summary>
    /// obj must be non-null, because its runtime type selects the leading id, and that type must be
    /// registered or count as an enum, array or List&lt;T&gt;.
    /// </summary>
    public static byte[] Serialize(object obj)
    {
      // Serialize message content into a byte array
      System.IO.MemoryStream ms = new System.IO.MemoryStream();
      // Only this outermost call writes an id; every nested value is written without one.
      AddToStream(ms, obj, obj.GetType(), true);
      return ms.ToArray();
    }

    /// <summary>
    /// For a registered class, the result is a new instance whose public fields are filled in
    /// declaration order from the bytes.
    /// </summary>
    public static object Deserialize(byte[] data)
    {
      System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
      byte[] tbuf = new byte[2];

      // Read serialized type
      ms.Read(tbuf, 0, 2);
      // Throws if the id has no registration.
      Type type = GetType(BitConverter.ToUInt16(tbuf, 0));

      // Deserialize and return object
      object obj = ReadFromStream(ms, type);
      return obj;
    }

    /// <summary>
    /// Linear scan over the registry, so lookup cost grows with the number of registered types.
    /// </summary>
    private static Type GetType(ushort id)
    {
      foreach (Type type in typesHash.Keys)
        if ((ushort)typesHash[type] == id)
          return type;

      throw new Exception("Type id not found: " + id.ToString());
    }

    /// <summary>
    /// Arrays and List&lt;T&gt; share the Array id, so a top-level List&lt;T&gt; comes back from
    /// Deserialize as an array, since id 12 resolves to typeof(Array).
    /// </summary>
    private static ushort GetTypeId(Type type)
    {
      if (type == typeof(NULL_PLACEHOLDER))
        return (ushort)typesHash[typeof(NULL_PLACEHOLDER)];

      if (type.IsEnum)
        return (ushort)typesHash[typeof(ENUM_PLACEHOLDER)];

      if (type.IsArray)
        return (ushort)typesHash[typeof(Array)];

      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        return (ushort)typesHash[typeof(Array)];

      if (typesHash.ContainsKey(type))
        return (ushort)typesHash[type];
      else
        throw new Exception("Type not registered: " + type.ToString());
    }

    /// <summary>
    /// type is the declared type, not the runtime one; that is what the reader has when it meets
    /// the value.
    /// </summary>
    private static void AddToStream(System.IO.MemoryStream ms, object obj, Type type, bool addId)
    {
      // Add message Id
      if (addId)
      {
        ushort id = GetTypeId(type);
        // The id is cast to ushort, so only its low 16 bits reach the stream.
        ms.Write(BitConverter.GetBytes(id), 0, 2);
      }

      if (type == typeof(bool))
        ms.WriteByte((bool)obj ? (byte)1 : (byte)0);
      else if (type == typeof(byte))
        ms.WriteByte((byte)obj);
      else if (type == typeof(short))
        ms.Write(BitConverter.GetBytes((short)obj), 0, 2);
      else if (type == typeof(ushort))
        ms.Write(BitConverter.GetBytes((ushort)obj), 0, 2);
      else if (type == typeof(int))
        ms.Write(BitConverter.GetBytes((int)obj), 0, 4);
      else if (type == typeof(uint))
        ms.Write(BitConverter.GetBytes((uint)obj), 0, 4);
      else if (type == typeof(long))
        ms.Write(BitConverter.GetBytes((long)obj), 0, 8);
      else if (type == typeof(ulong))
        ms.Write(BitConverter.GetBytes((ulong)obj), 0, 8);
      else if (type == typeof(float))
        ms.Write(BitConverter.GetBytes((float)obj), 0, 4);

      else if (type == typeof(DateTime))
        ms.Write(BitConverter.GetBytes(((DateTime)obj).Ticks), 0, 8);
      else if (type == typeof(TimeSpan))
        ms.Write(BitConverter.GetBytes(((TimeSpan)obj).Ticks), 0, 8);
      else if (type == typeof(string))
      {
        string str = (string)obj;
        // A null string is written as an empty one and reads back as "".
        if (str == null)
          str = "";
        byte[] bytes = Encoding.Default.GetBytes(str);
        // The byte count is stored as a ushort, so the encoded text must stay under 65536 bytes.
        ms.Write(BitConverter.GetBytes((ushort)bytes.Length), 0, 2);
        ms.Write(bytes, 0, bytes.Length);
      }

      else if (type.IsEnum)
      {
        // An enum backed by byte writes 1 byte and one backed by int writes 4, with no id.
        Type baseType = Enum.GetUnderlyingType(type);
        object type_obj = Convert.ChangeType(obj, baseType);
        AddToStream(ms, type_obj, type_obj.GetType(), false);
      }
      else if (type.IsArray)
      {
        Array array = (Array)obj;
        Type elementType = type.GetElementType();

        // A null array is written as an empty one: element id, then count 0.
        if (array == null)
          array = Array.CreateInstance(elementType, 0);

        // <type><len><elements>
        ushort elementtype = GetTypeId(elementType.IsEnum ? Enum.GetUnderlyingType(elementType) : elementType);
        ms.Write(BitConverter.GetBytes(elementtype), 0, 2);
        ushort len = (ushort)array.Length;
        ms.Write(BitConverter.GetBytes(len), 0, 2);
        // A byte[] is copied as one block rather than byte by byte.
        if (elementType == typeof(byte))
        {
          ms.Write((byte[])array, 0, array.Length);
        }
        else
        {
          foreach (object elementValue in array)
            AddToStream(ms, elementValue, elementType, false);
        }
      }
      else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
      {
        IList array = (IList)obj;
        Type elementType = type.GetGenericArguments()[0];

        // A null list becomes an empty list of the same element type, so its layout matches a real
        // empty list.
        if (array == null)
        {
          Type listtype = typeof(System.Collections.Generic.List<>).MakeGenericType(new Type[] { elementType });
          array = (IList)Activator.CreateInstance(listtype);
        }

        // <type><len><elements>
        ushort elementtype = GetTypeId(elementType.IsEnum ? Enum.GetUnderlyingType(elementType) : elementType);
        ms.Write(BitConverter.GetBytes(elementtype), 0, 2);
        ushort len = (ushort)array.Count;
        ms.Write(BitConverter.GetBytes(len), 0, 2);
        for (int n = 0; n < array.Count; n++)
          AddToStream(ms, array[n], elementType, false);
      }
      // Serialize complex object; a null one is written as a new one, as the reader returns it
      else
      {
        // This needs a public parameterless constructor.
        if (obj == null)
          obj = Activator.CreateInstance(type);
        // The reader uses GetFields too, so field order must match on both sides.
        System.Reflection.FieldInfo[] fields = type.GetFields();
        for (int n = 0; n < fields.Length; n++)
        {
          System.Reflection.FieldInfo field = fields[n];
          object value = field.GetValue(obj);
          AddToStream(ms, value, field.FieldType, false);
        }
      }
    }

    private static object ReadFromStream(System.IO.MemoryStream ms, Type type)
    {
      // If EOF return a new object
      if (ms.Position == ms.Length)
        return Activator.CreateInstance(type);

      // Ten bytes covers the widest fixed value, 8 bytes.
      byte[] buf = new byte[10];
      if (type == typeof(bool))
      {
        // Any nonzero byte reads as true.
        bool value = (ms.ReadByte() == 0) ? false : true;
        return value;
      }
      else if (type == typeof(byte))
      {
        byte value = (byte)ms.ReadByte();
        return value;
      }
      else if (type == typeof(short))
      {
        ms.Read(buf, 0, 2);
        short value = BitConverter.ToInt16(buf, 0);
        return value;
      }
      else if (type == typeof(ushort))
      {
        ms.Read(buf, 0, 2);
        ushort value = BitConverter.ToUInt16(buf, 0);
        return value;
      }
      else if (type == typeof(int))
      {
        ms.Read(buf, 0, 4);
        int value = BitConverter.ToInt32(buf, 0);
        return value;
      }
      else if (type == typeof(uint))
      {
        ms.Read(buf, 0, 4);
        uint value = BitConverter.ToUInt32(buf, 0);
        return value;
      }
      else if (type == typeof(long))
      {
        ms.Read(buf, 0, 8);
        long value = BitConverter.ToInt64(buf, 0);
        return value;
      }
      else if (type == typeof(ulong))
      {
        ms.Read(buf, 0, 8);
        ulong value = BitConverter.ToUInt64(buf, 0);
        return value;
      }
      else if (type == typeof(float))
      {
        ms.Read(buf, 0, 4);
        float value = BitConverter.ToSingle(buf, 0);
        return value;
      }
      else if (type == typeof(DateTime))
      {
        ms.Read(buf, 0, 8);
        long value = BitConverter.ToInt64(buf, 0);
        return new DateTime(value);
      }
      else if (type == typeof(TimeSpan))
      {
        ms.Read(buf, 0, 8);
        long value = BitConverter.ToInt64(buf, 0);
        return new TimeSpan(value);
      }
      else if (type == typeof(string))
      {
        ms.Read(buf, 0, 2);
        ushort len = BitConverter.ToUInt16(buf, 0);
        byte[] str = new byte[len];
        ms.Read(str, 0, len);
        return Encoding.Default.GetString(str);
      }
      else if (type.IsEnum)
      {
        // Returns the boxed underlying integer, not an enum value.
        Type baseType = Enum.GetUnderlyingType(type);
        object type_obj = ReadFromStream(ms, baseType);
        return type_obj;
      }
      else if (type == typeof(Array) || type.BaseType == typeof(Array))
      {
        ms.Read(buf, 0, 2);
        ushort elementuid = BitConverter.ToUInt16(buf, 0);
        Type elementtype = GetType(elementuid);
        ms.Read(buf, 0, 2);
        ushort len = BitConverter.ToUInt16(buf, 0);

        if (elementtype == typeof(byte))
        {
          byte[] array = new byte[len];
          ms.Read(array, 0, len);
          return array;
        }
        else
        {
          System.Collections.IList array = Array.CreateInstance(elementtype, len);
          for (int n = 0; n < len; n++)
            array[n] = ReadFromStream(ms, elementtype);
          return array;
        }
      }
      else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
      {
        ms.Read(buf, 0, 2);
        ushort elementuid = BitConverter.ToUInt16(buf, 0);
        // The list's element type also comes from the stream, from the id AddToStream wrote.
        Type elementType = GetType(elementuid);
        ms.Read(buf, 0, 2);
        ushort len = BitConverter.ToUInt16(buf, 0);

        Type listtype = typeof(System.Collections.Generic.List<>).MakeGenericType(new Type[] { elementType });
        IList array = (IList)Activator.CreateInstance(listtype);
        for (int n = 0; n < len; n++)
          array.Add(ReadFromStream(ms, elementType));
        return array;
      }
      // Complex object
      else
      {
        // Needs a public parameterless constructor, as on the writer side.
        object obj = Activator.CreateInstance(type);
        System.Reflection.FieldInfo[] fields = type.GetFields();
        for (int n = 0; n < fields.Length; n++)
          try
          {
            System.Reflection.FieldInfo field = fields[n];
            field.SetValue(obj, ReadFromStream(ms, field.FieldType));
          }
          catch {}
        return obj;
      }
    }
  }
}
