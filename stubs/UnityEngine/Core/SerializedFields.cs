// Stand-in for the Unity engine's serialization: Unity's field rules for defaults, copies on Instantiate, placeholders for empty references, and data files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields Unity serializes: public or [SerializeField], not [NonSerialized]; the stand-ins' own fields count too.</summary>
		internal static FieldInfo[] Fields(Type type)
		{
			if (_fields.TryGetValue(type, out FieldInfo[] f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			// Unlike Unity, the field's type is not checked here. A public field of a type Unity
			// does not serialize, such as a Dictionary, still counts, and Copy hands the copy that
			// same instance.
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(Flags).Where(x => !x.IsInitOnly && !x.IsLiteral && !x.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(x.FieldType)
					&& (x.IsPublic || x.IsDefined(typeof(SerializeField), true) || (t.Assembly == typeof(Object).Assembly && !x.Name.StartsWith("<")) || (x.Name.StartsWith("<") && x.IsDefined(typeof(SerializeField), true)))));
			return _fields[type] = list.ToArray();
		}

		private static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && !t.IsAbstract;
		}

		/// <summary>Unity never leaves a serialized string, array, list or serializable class null.</summary>
		internal static void ApplyDefaults(object o, int depth = 0)
		{
			// Defaults stop after six nested levels here, where Unity's serializer goes down ten.
			if (depth > 6) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				if (f.GetValue(o) != null || f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				Type t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) { v = Activator.CreateInstance(t); ApplyDefaults(v, depth + 1); }
				if (v != null) f.SetValue(o, v);
			}
		}

		/// <summary>Fills each empty serialized reference to a component or GameObject with a blank placeholder object, a child of the owner, and each empty asset reference with a blank asset.</summary>
		internal static void FillPlaceholders(Component owner, int depth)
		{
			// Unity leaves an unassigned reference field null, and using it throws
			// UnassignedReferenceException; this stub puts a blank object there instead, so such
			// code finds an object here.
			if (depth > 3 || owner is Transform) return;
			foreach (FieldInfo f in Fields(owner.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
				Type t = f.FieldType;
				if (!typeof(Object).IsAssignableFrom(t) || (f.GetValue(owner) is Object cur && cur)) continue;
				object v = Placeholder(t, f.Name, owner, depth);
				if (v != null) f.SetValue(owner, v);
			}
		}

		private static object Placeholder(Type t, string fieldName, Component owner, int depth)
		{
			if (t.IsAbstract || t.IsInterface || t == typeof(Object)) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				GameObject go = new GameObject(fieldName + " (placeholder)");
				go.transform.SetParent(owner.transform, false);
				if (t == typeof(GameObject)) return go;
				Component c = go.GetComponent(t) ?? go.AddComponent(t);
				foreach (Component x in go._components.ToArray()) FillPlaceholders(x, depth + 1);
				return c;
			}
			try { Object a = (Object)Activator.CreateInstance(t, true); a.name = fieldName; ApplyDefaults(a); return a; }
			catch { return null; }
		}

		/// <summary>Copies the serialized fields of one object to another, pointing references inside the copied tree at their copies.</summary>
		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
		}

		private static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			// Copies go only eight levels deep here, short of Unity's ten; below that, the copy
			// shares the original object.
			if (depth > 8) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v) c.Add(Copy(x, map, depth + 1));
				return c;
			}
			if (IsSerializableClass(t) || (t.IsClass && t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t)))
			{
				object c;
				try { c = Activator.CreateInstance(t, true); } catch { return v; }
				map[v] = c;
				CopyFields(v, c, map);
				return c;
			}
			return v;
		}

		/// <summary>Fills an object's serialized fields from a JSON data file, by field name, as Unity loads an asset.</summary>
		internal static void FromJson(object target, JsonElement json)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				string key = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
				if (!json.TryGetProperty(key, out JsonElement e)) continue;
				if (target is Component owner && typeof(Component).IsAssignableFrom(f.FieldType) && e.ValueKind == JsonValueKind.Array)
					f.SetValue(target, Child(owner, key, e.EnumerateArray().Select(x => x.GetString()).ToArray(), f.FieldType));
				else f.SetValue(target, Read(e, f.FieldType, f.GetValue(target)));
			}
		}

		/// <summary>A child object of a prefab, written in its data file as the names of the components it carries.</summary>
		private static Component Child(Component owner, string name, string[] components, Type fieldType)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(owner.transform, false);
			foreach (string c in components) go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c)).First(x => x != null));
			return go.GetComponent(fieldType);
		}

		private static object Read(JsonElement e, Type t, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt32());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = e.EnumerateArray().Select(x => Read(x, et, null)).ToList();
				if (t.IsArray) { Array a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object x in items) l.Add(x);
				return l;
			}
			if (typeof(Object).IsAssignableFrom(t)) return existing;
			object o = existing ?? Activator.CreateInstance(t, true);
			FromJson(o, e);
			return o;
		}
	}
}
