// Stand-in for ExitGames.Client.Photon (the Photon client library under PUN): Hashtable and Protocol.Serialize/Deserialize.
using System;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	/// <summary>Photon's Hashtable: reading a missing key gives null instead of throwing.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public Hashtable(int capacity) : base(capacity) { }

		public new object this[object key]
		{
			get
			{
				object value;
				return TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}

		/// <summary>Copies the string keys of another table in (PUN's MergeStringKeys), then drops keys whose value is null.</summary>
		internal void MergeStringKeys(Hashtable from)
		{
			if (from == null) return;
			foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(from))
				if (kv.Key is string) this[kv.Key] = kv.Value;
			foreach (object key in new List<object>(Keys))
				if (base[key] == null) Remove(key);
		}

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<object, object> kv in this) parts.Add("(" + kv.Key + ")=" + kv.Value);
			return "{" + string.Join(", ", parts.ToArray()) + "}";
		}
	}

	/// <summary>Photon's value serializer. This binary format is this stand-in's own: a type code, then the value.</summary>
	public static class Protocol
	{
		static readonly Type[] types = { typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float), typeof(double), typeof(string), typeof(Hashtable), typeof(object[]) };
		const string codes = "obkilfdshz";
		const byte NullCode = (byte)'*', ArrayCode = (byte)'y';

		public static byte[] Serialize(object obj)
		{
			MemoryStream ms = new MemoryStream();
			using (BinaryWriter w = new BinaryWriter(ms)) Write(w, obj);
			return ms.ToArray();
		}

		public static object Deserialize(byte[] serializedData)
		{
			using (BinaryReader r = new BinaryReader(new MemoryStream(serializedData))) return Read(r);
		}

		/// <summary>
		/// Only these ten types and arrays of them are accepted. Photon's serializer also takes
		/// dictionaries and registered custom types, which throw here.
		/// </summary>
		static byte Code(Type t)
		{
			int i = Array.IndexOf(types, t);
			if (i < 0) throw new Exception("cannot serialize(): " + t);
			return (byte)codes[i];
		}

		static void Write(BinaryWriter w, object v)
		{
			if (v == null) { w.Write(NullCode); return; }
			Type t = v.GetType();
			if (t.IsArray && t != typeof(object[]))
			{
				Type et = t.GetElementType();
				Array a = (Array)v;
				w.Write(ArrayCode);
				w.Write(Code(et));
				w.Write(a.Length);
				foreach (object e in a)
				{
					if (et.IsPrimitive) WriteValue(w, e, et);
					else Write(w, e);
				}
				return;
			}
			w.Write(Code(t));
			WriteValue(w, v, t);
		}

		// Array elements of a primitive type are written bare; others carry their own code, so null survives.
		static void WriteValue(BinaryWriter w, object v, Type t)
		{
			if (t == typeof(bool)) w.Write((bool)v);
			else if (t == typeof(byte)) w.Write((byte)v);
			else if (t == typeof(short)) w.Write((short)v);
			else if (t == typeof(int)) w.Write((int)v);
			else if (t == typeof(long)) w.Write((long)v);
			else if (t == typeof(float)) w.Write((float)v);
			else if (t == typeof(double)) w.Write((double)v);
			else if (t == typeof(string)) w.Write((string)v);
			else if (t == typeof(object[]))
			{
				object[] a = (object[])v;
				w.Write(a.Length);
				foreach (object e in a) Write(w, e);
			}
			else if (t == typeof(Hashtable))
			{
				Hashtable h = (Hashtable)v;
				w.Write(h.Count);
				foreach (KeyValuePair<object, object> kv in h) { Write(w, kv.Key); Write(w, kv.Value); }
			}
		}

		static object Read(BinaryReader r)
		{
			byte code = r.ReadByte();
			if (code == NullCode) return null;
			if (code != ArrayCode) return ReadValue(r, TypeOf(code));
			Type et = TypeOf(r.ReadByte());
			Array a = Array.CreateInstance(et, r.ReadInt32());
			for (int i = 0; i < a.Length; i++)
				a.SetValue(et.IsPrimitive ? ReadValue(r, et) : Read(r), i);
			return a;
		}

		static Type TypeOf(byte code)
		{
			int i = codes.IndexOf((char)code);
			if (i < 0) throw new Exception("cannot deserialize(): unknown type code " + code);
			return types[i];
		}

		static object ReadValue(BinaryReader r, Type t)
		{
			if (t == typeof(bool)) return r.ReadBoolean();
			if (t == typeof(byte)) return r.ReadByte();
			if (t == typeof(short)) return r.ReadInt16();
			if (t == typeof(int)) return r.ReadInt32();
			if (t == typeof(long)) return r.ReadInt64();
			if (t == typeof(float)) return r.ReadSingle();
			if (t == typeof(double)) return r.ReadDouble();
			if (t == typeof(string)) return r.ReadString();
			int n = r.ReadInt32();
			if (t == typeof(object[]))
			{
				object[] a = new object[n];
				for (int i = 0; i < n; i++) a[i] = Read(r);
				return a;
			}
			Hashtable h = new Hashtable(n);
			for (int i = 0; i < n; i++)
			{
				object key = Read(r);
				h[key] = Read(r);
			}
			return h;
		}
	}
}
