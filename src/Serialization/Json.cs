/*
 * Reads and writes JSON through Newtonsoft.Json, with one shared settings object whose contract
 * resolver chooses members the way Unity does. The resolver replaces the member list with fields
 * gathered from the type and each of its base classes. It also decides how objects without a
 * parameterless constructor are created, and hooks Unity's serialization callbacks into every
 * write and read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Serialization
{
    // JSON of the save data with Unity's field rules: public fields and [SerializeField] fields are
    // written, static, readonly and [NonSerialized] fields are not, and neither are properties,
    // delegates, engine objects or types that are not [Serializable]; lists and arrays of
    // serializable types are. A type without a parameterless constructor is read without running one,
    // and ISerializationCallbackReceiver hears of each write and read.
    public static class Json
    {
        private static readonly JsonSerializerSettings SETTINGS = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, SETTINGS);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, SETTINGS);
        }

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                // Walks from the type up to, but not including, object. Inserting each base's
                // fields at the front puts base-class fields first, with each class keeping its
                // declaration order. DeclaredOnly keeps an inherited field from being collected
                // again for each subclass.
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                // Every chosen field is made both readable and writable, whatever its access
                // level.
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract contract = base.CreateObjectContract(type);
                // Value types always have a default value, so only reference types are checked.
                // When no instance constructor takes zero arguments, the object is created without
                // running any constructor. Field initializers are then skipped, and fields start
                // zeroed until the JSON fills them.
                if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                    contract.DefaultCreatorNonPublic = false;
                }
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                {
                    // OnBeforeSerialize runs just before an object is written, and
                    // OnAfterDeserialize runs once its fields have been read.
                    contract.OnSerializingCallbacks.Add((obj, context) => ((ISerializationCallbackReceiver)obj).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((obj, context) => ((ISerializationCallbackReceiver)obj).OnAfterDeserialize());
                }
                return contract;
            }

            private static bool IsSerialized(FieldInfo field)
            {
                return !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType);
            }

            private static bool IsSerializable(Type type)
            {
                // Arrays and List<T> are judged by their element type, so List<List<int>> passes.
                // Every other generic type is refused, Dictionary included. Any struct passes,
                // engine structs such as Vector3 among them. A class must be marked [Serializable]
                // and must not be a delegate.
                if (type.IsArray)
                    return IsSerializable(type.GetElementType());
                if (type.IsGenericType)
                    return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
                return type.IsValueType || type == typeof(string) || (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type));
            }
        }
    }
}
