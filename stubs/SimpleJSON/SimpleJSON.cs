// Stand-in for the SimpleJSON asset (classic printing: every value quoted, "[ a, b ]", {"k":v, "k2":v2}). Own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON {
	public class JSONNode {
		/// <summary>
		/// In this stub, indexing any node type that does not override the indexer gives a
		/// JSONLazyCreator. In classic SimpleJSON the base JSONNode indexers return null. Both
		/// still compare equal to null through the == operator.
		/// </summary>
		public virtual JSONNode this[string key] { get { return new JSONLazyCreator(); } }
		public virtual JSONNode this[int index] { get { return new JSONLazyCreator(); } }
		public virtual int Count { get { return 0; } }

		public static bool operator ==(JSONNode a, object b) { return (b == null && a is JSONLazyCreator) || ReferenceEquals(a, b); }
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Quote(string s) {
			var sb = new StringBuilder("\"");
			foreach (char c in s) {
				switch (c) {
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.Append('"').ToString();
		}
	}

	public class JSONData : JSONNode {
		readonly string mValue;
		public JSONData(string value) { mValue = value; }
		public override string ToString() { return Quote(mValue); }
	}

	public class JSONArray : JSONNode {
		internal readonly List<JSONNode> mList = new List<JSONNode>();
		public override JSONNode this[int index] { get { return index >= 0 && index < mList.Count ? mList[index] : new JSONLazyCreator(); } }
		public override int Count { get { return mList.Count; } }
		public override string ToString() {
			var sb = new StringBuilder("[ ");
			for (int i = 0; i < mList.Count; i++) {
				if (i > 0) sb.Append(", ");
				sb.Append(mList[i].ToString());
			}
			return sb.Append(" ]").ToString();
		}
	}

	public class JSONClass : JSONNode {
		internal readonly List<KeyValuePair<string, JSONNode>> mItems = new List<KeyValuePair<string, JSONNode>>();
		public override JSONNode this[string key] {
			get {
				foreach (var kv in mItems) if (kv.Key == key) return kv.Value;
				return new JSONLazyCreator();
			}
		}
		public override int Count { get { return mItems.Count; } }
		internal void Add(string key, JSONNode value) {
			int i = mItems.FindIndex(kv => kv.Key == key);
			if (i >= 0) mItems[i] = new KeyValuePair<string, JSONNode>(key, value);
			else mItems.Add(new KeyValuePair<string, JSONNode>(key, value));
		}
		public override string ToString() {
			var sb = new StringBuilder("{");
			for (int i = 0; i < mItems.Count; i++) {
				if (i > 0) sb.Append(", ");
				sb.Append(Quote(mItems[i].Key)).Append(':').Append(mItems[i].Value.ToString());
			}
			return sb.Append('}').ToString();
		}
	}

	public class JSONLazyCreator : JSONNode {
		public override string ToString() { return ""; }
	}

	public static class JSON {
		public static JSONNode Parse(string text) {
			int i = 0;
			JSONNode node = ParseValue(text, ref i);
			SkipSpace(text, ref i);
			if (i < text.Length) throw new FormatException("JSON Parse: unexpected '" + text[i] + "' at " + i);
			return node;
		}

		static void SkipSpace(string s, ref int i) {
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static void Expect(string s, ref int i, char c) {
			SkipSpace(s, ref i);
			if (i >= s.Length || s[i] != c) throw new FormatException("JSON Parse: expected '" + c + "' at " + i);
			i++;
		}

		static JSONNode ParseValue(string s, ref int i) {
			SkipSpace(s, ref i);
			if (i >= s.Length) throw new FormatException("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '{') {
				var obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true) {
					SkipSpace(s, ref i);
					string key = ParseString(s, ref i);
					Expect(s, ref i, ':');
					obj.Add(key, ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return obj;
				}
			}
			if (c == '[') {
				var arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true) {
					arr.mList.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, ']');
					return arr;
				}
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));
			int start = i;
			while (i < s.Length && ",]}:".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
			if (i == start) throw new FormatException("JSON Parse: unexpected '" + c + "' at " + i);
			return new JSONData(s.Substring(start, i - start));
		}

		static string ParseString(string s, ref int i) {
			if (i >= s.Length || s[i] != '"') throw new FormatException("JSON Parse: expected a string at " + i);
			var sb = new StringBuilder();
			for (i++; i < s.Length; i++) {
				char c = s[i];
				if (c == '"') { i++; return sb.ToString(); }
				if (c != '\\') { sb.Append(c); continue; }
				if (++i >= s.Length) break;
				switch (s[i]) {
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; break;
					default: sb.Append(s[i]); break;
				}
			}
			throw new FormatException("JSON Parse: unterminated string");
		}
	}
}
