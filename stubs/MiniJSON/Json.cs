// Stand-in for the MiniJSON library: Json.Deserialize/Serialize (objects as Dictionary<string,object>, arrays as List<object>, integers as long, reals as double).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				var p = new Parser { _s = json };
				return p.Value();
			}
			catch (Exception) { return null; }
		}

		class Parser
		{
			internal string _s;
			internal int _i;

			internal void White() { while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++; }
			char Next() { White(); return _s[_i]; }
			void Expect(char c) { if (Next() != c) throw new FormatException(); _i++; }
			void Word(string w) { if (string.CompareOrdinal(_s, _i, w, 0, w.Length) != 0) throw new FormatException(); _i += w.Length; }

			internal object Value()
			{
				char c = Next();
				switch (c)
				{
					case '{':
						var d = new Dictionary<string, object>();
						_i++;
						if (Next() == '}') { _i++; return d; }
						while (true)
						{
							if (Next() != '"') throw new FormatException();
							string k = Str();
							Expect(':');
							d[k] = Value();
							if (Next() == ',') { _i++; continue; }
							Expect('}');
							return d;
						}
					case '[':
						var l = new List<object>();
						_i++;
						if (Next() == ']') { _i++; return l; }
						while (true)
						{
							l.Add(Value());
							if (Next() == ',') { _i++; continue; }
							Expect(']');
							return l;
						}
					case '"': return Str();
					case 't': Word("true"); return true;
					case 'f': Word("false"); return false;
					case 'n': Word("null"); return null;
				}
				int start = _i;
				while (_i < _s.Length && "+-0123456789.eE".IndexOf(_s[_i]) >= 0) _i++;
				string n = _s.Substring(start, _i - start);
				// Any number with an exponent, such as 1e5, is read as a double (100000). The
				// MiniJSON library looks only for a '.', so its integer parse of "1e5" fails and
				// it returns 0 as a long.
				if (n.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(n, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long lv)) return lv;
				return double.Parse(n, NumberStyles.Float, CultureInfo.InvariantCulture);
			}

			string Str()
			{
				var sb = new StringBuilder();
				_i++;
				while (true)
				{
					char c = _s[_i++];
					if (c == '"') return sb.ToString();
					if (c != '\\') { sb.Append(c); continue; }
					c = _s[_i++];
					switch (c)
					{
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u': sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.HexNumber)); _i += 4; break;
						default: sb.Append(c); break;
					}
				}
			}
		}

		public static string Serialize(object obj)
		{
			var sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object v)
		{
			switch (v)
			{
				case null: sb.Append("null"); break;
				case string s: Quote(sb, s); break;
				case char ch: Quote(sb, ch.ToString()); break;
				case bool b: sb.Append(b ? "true" : "false"); break;
				case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double or decimal: sb.Append(Convert.ToDouble(v).ToString("R", CultureInfo.InvariantCulture)); break;
				case sbyte or byte or short or ushort or int or uint or long or ulong: sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
				case IDictionary d:
					sb.Append('{');
					bool first = true;
					foreach (DictionaryEntry e in d)
					{
						if (!first) sb.Append(',');
						first = false;
						Quote(sb, e.Key.ToString());
						sb.Append(':');
						Write(sb, e.Value);
					}
					sb.Append('}');
					break;
				case IEnumerable l:
					sb.Append('[');
					bool firstItem = true;
					foreach (object o in l)
					{
						if (!firstItem) sb.Append(',');
						firstItem = false;
						Write(sb, o);
					}
					sb.Append(']');
					break;
				default: Quote(sb, v.ToString()); break;
			}
		}

		static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ' || c > '~') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}
}
