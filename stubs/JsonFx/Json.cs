// Replacement for JsonFx (not served): the reader, writer and attributes that 001, 002 and 003
// call, handing on to the served Newtonsoft.Json. Public fields and settable public properties
// round-trip under their [JsonName] names; [JsonIgnore] members and values equal to their
// [DefaultValue] are left out, as JsonFx does, and a member left out reads as its [DefaultValue].
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Class)]
	public class JsonNameAttribute : Attribute
	{
		public string Name { get; private set; }

		public JsonNameAttribute(string name)
		{
			Name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute
	{
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, JsonFxContract.Settings);
		}
	}

	public static class JsonReader
	{
		public static object Deserialize(string value, Type type)
		{
			return JsonConvert.DeserializeObject(value, type, JsonFxContract.Settings);
		}

		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, typeof(T));
		}
	}

	internal class JsonFxContract : DefaultContractResolver
	{
		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new JsonFxContract(),
			DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore,
			MissingMemberHandling = MissingMemberHandling.Ignore,
		};

		protected override List<MemberInfo> GetSerializableMembers(Type objectType)
		{
			var members = new List<MemberInfo>();
			foreach (var field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				members.Add(field);
			foreach (var property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
					members.Add(property);
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			var name = member.GetCustomAttribute<JsonNameAttribute>(true);
			if (name != null && !string.IsNullOrEmpty(name.Name))
				property.PropertyName = name.Name;
			property.Ignored = member.IsDefined(typeof(JsonIgnoreAttribute), true);
			property.Readable = true;
			property.Writable = true;
			return property;
		}
	}
}
