// Stand-in for JsonFx.Json: JsonWriter.Serialize writes objects (their public fields and
// properties), dictionaries, lists and plain values as JSON text.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		readonly StringBuilder mOut;

		public JsonWriter(StringBuilder output) { mOut = output; }

		/// <summary>The value as JSON text.</summary>
		public static string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			new JsonWriter(sb).Write(value);
			return sb.ToString();
		}

		public virtual void Write(object value) { Write(value, 0); }

		void Write(object value, int depth)
		{
			if (depth > 64) throw new InvalidOperationException("JsonWriter: the object graph is too deep (a cycle?)");
			if (value == null || value is DBNull)
			{
				mOut.Append("null");
				return;
			}
			Type type = value.GetType();
			if (value is string || value is char || value is Guid || value is Uri)
			{
				WriteString(value.ToString());
				return;
			}
			if (value is bool)
			{
				mOut.Append((bool)value ? "true" : "false");
				return;
			}
			if (type.IsEnum)
			{
				WriteString(value.ToString());
				return;
			}
			if (value is float || value is double || value is decimal)
			{
				double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				if (double.IsNaN(d) || double.IsInfinity(d)) mOut.Append("null");
				else if (value is decimal) mOut.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
				else mOut.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
				return;
			}
			if (type.IsPrimitive)
			{
				mOut.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				return;
			}
			if (value is DateTime)
			{
				WriteString(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
				return;
			}
			if (value is TimeSpan)
			{
				mOut.Append(((TimeSpan)value).Ticks.ToString(CultureInfo.InvariantCulture));
				return;
			}
			if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				mOut.Append('{');
				bool first = true;
				foreach (DictionaryEntry e in dict)
				{
					if (!first) mOut.Append(',');
					first = false;
					WriteString(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
					mOut.Append(':');
					Write(e.Value, depth + 1);
				}
				mOut.Append('}');
				return;
			}
			if (value is IEnumerable)
			{
				mOut.Append('[');
				bool first = true;
				foreach (object item in (IEnumerable)value)
				{
					if (!first) mOut.Append(',');
					first = false;
					Write(item, depth + 1);
				}
				mOut.Append(']');
				return;
			}
			WriteObject(value, type, depth);
		}

		void WriteObject(object value, Type type, int depth)
		{
			mOut.Append('{');
			bool first = true;
			foreach (FieldInfo fi in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				// Only [NonSerialized] drops a field here; JsonFx's writer also honours its
				// JsonIgnore and JsonName attributes, which this writer never checks.
				if (fi.IsDefined(typeof(NonSerializedAttribute), true)) continue;
				if (!first) mOut.Append(',');
				first = false;
				WriteString(fi.Name);
				mOut.Append(':');
				Write(fi.GetValue(value), depth + 1);
			}
			foreach (PropertyInfo pi in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!pi.CanRead || !pi.CanWrite || pi.GetIndexParameters().Length > 0) continue;
				if (pi.GetGetMethod() == null || pi.GetSetMethod() == null) continue;
				if (!first) mOut.Append(',');
				first = false;
				WriteString(pi.Name);
				mOut.Append(':');
				Write(pi.GetValue(value, null), depth + 1);
			}
			mOut.Append('}');
		}

		void WriteString(string s)
		{
			mOut.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': mOut.Append("\\\""); break;
					case '\\': mOut.Append("\\\\"); break;
					case '\b': mOut.Append("\\b"); break;
					case '\f': mOut.Append("\\f"); break;
					case '\n': mOut.Append("\\n"); break;
					case '\r': mOut.Append("\\r"); break;
					case '\t': mOut.Append("\\t"); break;
					default:
						if (c < ' ') mOut.Append("\\u").Append(((int)c).ToString("X4"));
						else mOut.Append(c);
						break;
				}
			}
			mOut.Append('"');
		}
	}
}
