// Stand-in for Unity's serializer: creates serialized fields when a component is made, and copies them on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	/// <summary>Unity 4's network RPC mark, which PUN classic uses for its RPCs.</summary>
	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }

	internal static class Serializer
	{
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> all = new Dictionary<Type, FieldInfo[]>();
		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !t.IsAbstract
				&& t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.IsGenericType) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		static IEnumerable<FieldInfo> Declared(Type type)
		{
			for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		/// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized].</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fs;
			if (serialized.TryGetValue(type, out fs)) return fs;
			fs = Declared(type).Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)).ToArray();
			serialized[type] = fs;
			return fs;
		}

		static FieldInfo[] AllFields(Type type)
		{
			FieldInfo[] fs;
			if (all.TryGetValue(type, out fs)) return fs;
			fs = Declared(type).Where(f => !f.IsNotSerialized).ToArray();
			all[type] = fs;
			return fs;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && (t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false)))
				|| IsSerializableClass(t);
		}

		static bool Unserializable(Type t)
		{
			return t.IsPointer || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface
				|| (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>));
		}

		internal static void Init(object target) { Init(target, 0); }

		static void Init(object target, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				Type t = f.FieldType;
				if (Unserializable(t) || f.GetValue(target) != null) continue;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsSerializableClass(t))
				{
					object v = Activator.CreateInstance(t, true);
					Init(v, depth + 1);
					f.SetValue(target, v);
				}
			}
		}

		/// <summary>Copies a component's state to its clone, pointing references inside the copied tree at the copies.</summary>
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool allFields)
		{
			// With allFields true, private fields lacking [SerializeField] are copied as well,
			// which Unity's Instantiate does not do, since it rebuilds only serialized fields.
			foreach (FieldInfo f in allFields ? AllFields(src.GetType()) : Fields(src.GetType()))
				if (!f.IsInitOnly) f.SetValue(dst, CopyValue(f.GetValue(src), map, allFields, 0));
			Behaviour b = src as Behaviour;
			if (b != null) ((Behaviour)dst).enabledFlag = b.enabledFlag;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool allFields, int depth)
		{
			// A null field stays null in the clone, while Unity's Instantiate fills a null string,
			// list or serializable-class field with an empty value.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, allFields, depth + 1), i);
				return copy;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map, allFields, depth + 1));
				return copy;
			}
			if (IsSerializableClass(t) && depth < 8)
			{
				// The copy takes the value's runtime type, whereas Unity goes by the declared
				// field type and would turn a subclass instance into the base class.
				object copy = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in allFields ? AllFields(t) : Fields(t))
					if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, allFields, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
