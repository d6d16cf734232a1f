/*
 * Saves a subclass's public fields to a text file as lines of the form path = value, and reads
 * them back through reflection. Serialize walks down from this object, writing dotted paths for
 * nested objects and [index] for array and List<T> elements. LoadSettings splits each line at its
 * first '=', and GetFieldInfo follows the path, creating missing objects and growing arrays or
 * lists, then stores the value parsed by GetObjectFromType. Both directions share one format:
 * strings in double quotes, Color as RGB(a,r,g,b), and IP addresses, enums and numbers as their
 * ToString text. Errors go to Debug output and are skipped one line or one value at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Linq;

namespace ValneTia.Windows.IO.Serialization
{
	[Serializable]
	public abstract class FileSerializer
	{
		#region Instance Variables
		private string filepath = "";
		#endregion

		#region Constructors
		public FileSerializer()
		{
			// Defaults to the subclass name plus ".cfg", e.g. a class named AppSettings uses
			// AppSettings.cfg; a relative path resolves against the process's current directory.
			filepath = GetType().Name + ".cfg";
		}

		public FileSerializer(string filepath)
		{
			this.filepath = filepath;
		}
		#endregion

		public string GetFilename()
		{
			return filepath;
		}

		public void SetFilename(string path)
		{
			filepath = path;
		}

		public bool LoadSettings()
		{
			bool ret = false;
			string[] setting_strs = new string[0];
			int n;

			// Returns true whenever the file exists, even if every line failed; a missing file
			// leaves all fields unchanged and returns false.
			if (File.Exists(filepath))
			{
				setting_strs = File.ReadAllLines(filepath);
				if (setting_strs != null)
				{
					n = 0;
					foreach (string str in setting_strs)
					{
						// Blank lines are skipped; an exception from one line is logged and the
						// loop moves on, so one bad entry does not block the rest.
						string setting_str = str.Trim();
						if (setting_str != "")
						{
							try
							{
								ApplySetting(setting_str);
							}
							catch (Exception e)
							{
								Debug.WriteLine("Hidden Error: " + e.Message);
								Debug.WriteLine(e.StackTrace);
							}
						}
						n++;
					}
				}
				ret = true;
			}
			return ret;
		}

		private void ApplySetting(string str)
		{
			// Splits at the first '=', so `Name = "a=b"` gives id Name and value "a=b" with its
			// quotes; a line without '=' makes IndexOf return -1, Substring throws, and
			// LoadSettings catches it.
			int idx = str.IndexOf('=');
			string id = str.Substring(0, idx).Trim();
			string value = str.Substring(idx + 1).Trim();
			FieldInfo finfo = GetFieldInfo(id, value);
		}

		/// <summary>
		/// Walks the dotted path one segment at a time, with obj as the current container.
		/// GetObjectFromType is tried against each segment's type and only a parsed value is
		/// assigned, so container segments just supply or create the object to descend into. Only
		/// public fields are found, and an unknown name stops the walk and returns null.
		/// </summary>
		private FieldInfo GetFieldInfo(string name, string value)
		{
			string[] objnames = name.Split('.');
			object obj = this;
			object valhls = null;
			FieldInfo finfo = null;
			// GetValue on a struct field returns a boxed copy, so edits made deeper in the path
			// land in that copy; each such struct is recorded here to be written back to its
			// parent afterwards.
			List<Tuple<object, FieldInfo, object>> boxes = new List<Tuple<object, FieldInfo, object>>();
			foreach (string objname in objnames)
			{
				Type type = obj.GetType();

				if (objname.EndsWith("]"))
				{
					// A segment such as Ports[2] splits into field name Ports and index 2; a
					// non-numeric index throws from Convert.ToInt32.
					string[] objinfo = objname.Split('[');
					objinfo[1] = objinfo[1].Substring(0, objinfo[1].Length - 1);
					string objname2 = objinfo[0];
					int idx = Convert.ToInt32(objinfo[1]);

					finfo = type.GetField(objname2);
					if (finfo == null) return null;
					Type list_type = null;
					IList list = null;
					if (finfo.FieldType.IsGenericType && finfo.FieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					{
						valhls = finfo.GetValue(obj);
						list = valhls as IList;
						list_type = finfo.FieldType.GetGenericArguments()[0];
						Type generic_type = typeof(List<>).MakeGenericType(new Type[] { list_type });
						if (list == null)
						{
							list = (IList)Activator.CreateInstance(generic_type);
							finfo.SetValue(obj, list);
						}

						// Lists grow by appending "" for strings or a default-constructed element
						// otherwise, e.g. index 2 on an empty list adds three elements.
						while (idx >= list.Count)
						{
							if (list_type == typeof(string))
								list.Add("");
							else
								list.Add(Activator.CreateInstance(list_type));
							finfo.SetValue(obj, list);
						}
					}
					else
					{
						// Any field that is not a List<T> is treated as an array: a null array is
						// created with length idx+1, and a shorter one is copied into a new array
						// of that length.
						list_type = finfo.FieldType.GetElementType();
						valhls = finfo.GetValue(obj);
						list = valhls as IList;
						if (list == null)
						{
							list = Array.CreateInstance(finfo.FieldType.GetElementType(), idx + 1);
							finfo.SetValue(obj, list);
						}

						if (idx >= list.Count)
						{
							list = ResizeArray(list, idx + 1);
							finfo.SetValue(obj, list);
						}
					}

					// A null slot gets a fresh element so a deeper path segment has an object to
					// descend into.
					if (list[idx] == null)
					{
						if (list_type == typeof(string))
							list[idx] = "";
						else
							list[idx] = Activator.CreateInstance(list_type);
					}

					object tval = GetObjectFromType(value, list_type);
					if (tval != null)
						list[idx] = tval;
					valhls = list[idx];
				}
				else
				{
					finfo = type.GetField(objname);
					if (finfo == null) return null;
					valhls = finfo.GetValue(obj);
					if (valhls == null)
					{
						// Null fields are filled before descending: strings with "", IPAddress
						// with one built from 0, and any other type through its parameterless
						// constructor, which throws for types without one.
						if (finfo.FieldType == typeof(string))
							valhls = "";
						else if (finfo.FieldType == typeof(IPAddress))
							valhls = new IPAddress(0L);
						else
							valhls = Activator.CreateInstance(finfo.FieldType);
						finfo.SetValue(obj, valhls);
					}
					object tval = GetObjectFromType(value, valhls.GetType());
					if (tval != null)
						finfo.SetValue(obj, tval);
					else if (valhls.GetType().IsValueType)
						boxes.Add(Tuple.Create(obj, finfo, valhls));
				}
				obj = valhls;
			}

			// Written back innermost first: for "Outer.Inner.X = 5" with both structs, X is set in
			// Inner's copy, Inner's copy is stored into Outer's copy, and Outer's copy is stored
			// into this.
			for (int i = boxes.Count - 1; i >= 0; i--)
				boxes[i].Item2.SetValue(boxes[i].Item1, boxes[i].Item3);

			return finfo;
		}

		/// <summary>
		/// Copies the overlapping prefix into a new array of the same element type, so growing
		/// keeps existing elements and shrinking drops the tail.
		/// </summary>
		private IList ResizeArray(IList list, int len)
		{
			IList newlist = Array.CreateInstance(list.GetType().GetElementType(), len);

			int count = list.Count < newlist.Count ? list.Count : newlist.Count;
			for (int i = 0; i < count; i++)
			{
				newlist[i] = list[i];
			}

			return newlist;
		}

		private object GetObjectFromType(string value, Type type)
		{
			// Accepts RGB(r,g,b) with alpha 255, or RGB(a,r,g,b) as Serialize writes it, in any
			// letter case; a part that fails to parse becomes 0, and any other part count yields
			// opaque black.
			if (type == typeof(Color))
			{
				value = value.ToLower();
				value = value.Replace("rgb(", "");
				value = value.Replace(")", "");
				string[] sa = value.Split(',');
				int a = 255;
				int r = 0;
				int g = 0;
				int b = 0;
				if (sa.Length == 3)
				{
					int.TryParse(sa[0].Trim(), out r);
					int.TryParse(sa[1].Trim(), out g);
					int.TryParse(sa[2].Trim(), out b);
				}
				else if (sa.Length == 4)
				{
					int.TryParse(sa[0].Trim(), out a);
					int.TryParse(sa[1].Trim(), out r);
					int.TryParse(sa[2].Trim(), out g);
					int.TryParse(sa[3].Trim(), out b);
				}

				return Color.FromArgb(a, r, g, b);
			}
			else if (type == typeof(IPAddress))
			{
				IPAddress addr = IPAddress.Parse(value);
				return addr;
			}
			else if (type == typeof(string))
			{
				// Drops the first and last characters, the quotes Serialize adds, so "COM3" in
				// quotes gives COM3; a value shorter than two characters throws, and LoadSettings
				// logs it.
				string str = value.Substring(1, value.Length - 2);
				return str;
			}
			else if (type.IsEnum)
			{
				// Enum names match ignoring case.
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
				// Convert.ChangeType parses with the current culture, the same culture ToString
				// used when saving.
				return Convert.ChangeType(value, type);
			}
			// null tells GetFieldInfo the type is not a value to assign, so that segment is only
			// descended into.
			return null;
		}

		public void SaveSettings()
		{
			lock (this)
			{
				// The old file is deleted first because OpenOrCreate does not truncate: a shorter
				// new text would otherwise leave the end of the old file behind.
				if (File.Exists(filepath))
					File.Delete(filepath);

				using (Stream fstream = File.Open(filepath, FileMode.OpenOrCreate))
				{
					SaveSettings(fstream);
				}
			}

		}

		public void SaveSettings(Stream stream)
		{
			// Locking the same instance again is allowed on one thread, so the file overload can
			// call this inside its own lock; disposing the StreamWriter also closes the given
			// stream.
			lock (this)
			{
				using (TextWriter tw = new StreamWriter(stream))
				{
					Serialize(this, "", tw);
				}
			}
		}

		/// <summary>
		/// Types written with plain ToString and read back with Convert.ChangeType or Enum.Parse.
		/// </summary>
		private bool IsSimpleType(Type type)
		{
			if (
					type == typeof(bool) ||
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
					type.IsEnum)
			{
				return true;
			}
			return false;
		}

		private void Serialize(object obj, string path, TextWriter writer)
		{
			try
			{
				Type type = obj.GetType();

				if (IsSimpleType(type))
				{
					writer.Write(path + " = " + obj.ToString() + "\r\n");
				}
				else if (type == typeof(Color))
				{
					Color color = (Color)obj;
					string str = "";
					str += path + " = RGB(";
					// Alpha is written first, giving the four-part form that GetObjectFromType
					// reads as a,r,g,b.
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
				else if (type == typeof(IPAddress))
				{
					IPAddress addr = (IPAddress)obj;
					writer.Write(path + " = " + addr.ToString() + "\r\n");
				}
				else if (type.IsArray)
				{
					Array arr = (Array)obj;
					// Elements are written from the last index down, so on load the first line for
					// an array carries its highest index and creates the array at full length in
					// one step.
					for (int i = arr.Length - 1; i >= 0; i--)
					{
						object child = arr.GetValue(i);
						Serialize(child, path + "[" + i + "]", writer);
					}
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
				{
					IList list = (IList)obj;
					for (int i = list.Count - 1; i >= 0; i--)
					{
						object child = list[i];
						Serialize(child, path + "[" + i + "]", writer);
					}
				}
				else
				{
					// Only public fields are written, so private state such as filepath is never
					// saved; null fields are skipped and keep whatever value they have on load.
					FieldInfo[] fields = type.GetFields();

					foreach (FieldInfo finfo in fields)
					{
						// A static field of the object's own type is skipped so a self-referencing
						// instance does not recurse forever.
						if (finfo.IsStatic && finfo.FieldType == type)
							continue;
						string name = finfo.Name;
						object child = finfo.GetValue(obj);
						if (child != null)
						{
							if (path == "")
								Serialize(child, name, writer);
							else
								Serialize(child, path + "." + name, writer);
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine("Hidden Error: " + e.Message);
				Debug.WriteLine(e.StackTrace);
			}
		}

		/// <summary>
		/// Builds a string of level tab characters, e.g. 2 gives two tabs.
		/// </summary>
		private string GetIndentStr(int level)
		{
			string str = "";
			for (int i = 0; i < level; i++)
			{
				str += "\t";
			}
			return str;
		}
	}
}
