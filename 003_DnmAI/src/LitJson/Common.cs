/*
 * Shared LitJson types: member metadata recording whether a member is a field and what its type
 * is, delegate shapes for exporting objects to a JsonWriter and importing values, context
 * conditions, and a wrapper factory.
 */
using System;
using System.Reflection;
namespace LitJson
{
	internal struct PropertyMetadata
	{
		public MemberInfo Info;

		public bool IsField;

		public Type Type;
	}
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	internal delegate object ImporterFunc(object input);
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
	public delegate IJsonWrapper WrapperFactory();
}
