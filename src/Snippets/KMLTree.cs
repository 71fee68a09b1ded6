using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Snippets
{
	/// <summary>
	/// A parsed KML file: each node has a key, a value (a string for text, byte[] for a sized value)
	/// and the children of its block. The root returned by createKMLTree holds the top-level
	/// properties.
	/// </summary>
	public class KMLTree
	{
		string key;
		object value;
		List<KMLTree> children = new List<KMLTree>();
		bool closed;

		/// <summary>
		/// Parses the whole buffer; null on a parse error.
		/// </summary>
		public static KMLTree createKMLTree(MemoryStream ms)
		{
			return createKMLTree(ms.ToArray());
		}

		public static KMLTree createKMLTree(byte[] data)
		{
			KMLTree root = new KMLTree();
			KMLReader reader = new KMLReader(new MemoryStream(data));
			List<KMLTree> list = root.children;

			while (true)
			{
				string k;
				int size;
				KMLReaderStatus status = reader.readHeader(out k, out size);
				if (status == KMLReaderStatus.Eof)
					return root;
				if (status != KMLReaderStatus.Ok)
					return null;

				byte[] b = new byte[size];
				reader.readBinaryData(b, size);

				if (!k.StartsWith("/"))
				{
					KMLTree node = new KMLTree();
					node.key = k;
					node.value = reader.binaryValue ? (object)b : Encoding.UTF8.GetString(b);
					node.closed = reader.binaryValue;
					list.Add(node);
					continue;
				}

				// "/key" closes the last open "key": the properties read since then become its
				// children. A text property that is never closed stays a plain property.
				k = k.Substring(1);
				int open = list.FindLastIndex(n => !n.closed && n.key == k);
				if (open < 0)
					return null;
				KMLTree block = list[open];
				block.children.AddRange(list.GetRange(open + 1, list.Count - open - 1));
				list.RemoveRange(open + 1, list.Count - open - 1);
				block.closed = true;
			}
		}

		public string getKey()
		{
			return key;
		}

		public object getValue()
		{
			return value;
		}

		/// <summary>
		/// Direct children with that key, in file order; null gives all children.
		/// </summary>
		public List<KMLTree> findAll(string k)
		{
			if (k == null)
				return new List<KMLTree>(children);
			return children.FindAll(n => n.key == k);
		}

		/// <summary>
		/// The direct child with that key; null when missing.
		/// </summary>
		public KMLTree getSubtree(string k)
		{
			return children.Find(n => n.key == k);
		}

		/// <summary>
		/// A property among the direct children, else the first one found in the blocks below (a
		/// tombstone keeps its properties inside its "tombstone" block).
		/// </summary>
		KMLTree findProperty(string k)
		{
			KMLTree found = getSubtree(k);
			for (int i = 0; found == null && i < children.Count; i++)
				found = children[i].findProperty(k);
			return found;
		}

		public string getString(string k)
		{
			return getString(k, null);
		}

		public string getString(string k, string def)
		{
			KMLTree t = findProperty(k);
			if (t == null)
				return def;
			return t.value as string ?? Encoding.UTF8.GetString((byte[])t.value);
		}

		public int getInt(string k)
		{
			return getInt(k, 0);
		}

		public int getInt(string k, int def)
		{
			string s = getString(k, null);
			return s == null ? def : cpp.atoi(s);
		}

		public float getFloat(string k, float def)
		{
			string s = getString(k, null);
			return s == null ? def : cpp.atof(s, def);
		}

		/// <summary>
		/// Accepts 1/0 and true/false.
		/// </summary>
		public bool getBool(string k, bool def)
		{
			string s = getString(k, null);
			return s == null ? def : KMLReader.isTrue(s);
		}

		/// <summary>
		/// The raw bytes of a sized value, or the UTF-8 of a text value; null when missing.
		/// </summary>
		public byte[] getBytes(string k)
		{
			KMLTree t = findProperty(k);
			if (t == null)
				return null;
			return t.value as byte[] ?? Encoding.UTF8.GetBytes((string)t.value);
		}

		public object getSerializedProperty(string k, Type t)
		{
			byte[] b = getBytes(k);
			return b == null ? null : KMLReader.deserialize(b, t);
		}
	}
}
