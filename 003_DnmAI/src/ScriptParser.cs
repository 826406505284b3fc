/*
 * Turns a command script into typed objects: the text is split into commands, each command into a
 * name and arguments, and the name selects a registered ScriptData subtype or the default one.
 * Arguments are copied by position into the subtype's public fields marked with
 * ScriptIndexAttribute, converted by ConvertToType. A type must be registered before parsing for
 * its name to take effect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

/// <summary>
/// 腳本指令解析器
/// </summary>
public class ScriptParser
{
	//-----------------------------------
	// Properties
	//-----------------------------------
	private char commandSplit;
	private char[] paramsSplit;
	private Dictionary<string,Type> registeredTypeMap;
	private Type defaultScriptType;
	
	public ScriptParser (char commandSplit,char[] paramsSplit)
	{
		this.commandSplit = commandSplit;
		this.paramsSplit = paramsSplit;
		registeredTypeMap = new Dictionary<string, Type>(StringComparer.Ordinal);
		defaultScriptType = typeof(ScriptData);
	}
	
	/// <summary>
	/// With these separators, move(1,2);say(hi) gives two commands: move with arguments 1 and 2,
	/// and say with hi.
	/// </summary>
	public ScriptParser():this (';',new char[]{'(',',',')'})
	{}
	
	#region Getter / Setter
	public Type DefaultScriptType
	{
		get{return defaultScriptType;}
		set{defaultScriptType = value;}
	}
	#endregion
	
	#region Public Operations
	/// <summary>
	/// 解析指令
	/// </summary>
	public List<ScriptData> Parse(string script)
	{
		if(string.IsNullOrEmpty(script))
		{
			// Null or empty input gives null, while whitespace alone gives an empty list.
			return null;
		}
		
		script = script.Trim();
		var scriptSplit = script.Split(commandSplit);
		List<ScriptData> list = new List<ScriptData>();
		foreach(var item in scriptSplit)
		{
			var data = ParseCommand(item);
			if(data!=null)
			{
				list.Add(data);
			}
		}
		return list;
	}
	
	public void RegisterType(string name,Type type)
	{
		if(registeredTypeMap.ContainsKey(name))
		{
			// The first type registered for a name is kept; later registrations are ignored.
			return;
		}
		registeredTypeMap.Add(name,type);
	}
	
	/// <summary>
	/// 解析命令
	/// </summary>
	public ScriptData ParseCommand(string script)
	{
		if(string.IsNullOrEmpty(script))
		{
			return null;
		}
		
		script = script.Trim();		
		// Empty pieces are dropped, so move(1,2) splits into move, 1 and 2 despite the closing
		// parenthesis; index 0 is the command name.
		var commandSplit = script.Split(paramsSplit,StringSplitOptions.RemoveEmptyEntries);
		int length = commandSplit.Length;
		if(length==0)
		{
			return null;
		}
		var cmdName = commandSplit[0];
		
		// 找不到指定類型時，使用預設類型
		Type type = registeredTypeMap.ContainsKey(cmdName)?
			registeredTypeMap[cmdName]:defaultScriptType;
		
		// The chosen type needs a public parameterless constructor and must derive from
		// ScriptData.
		var command = Activator.CreateInstance(type) as ScriptData;
		command.name = cmdName;
		
		// 填入指令參數
		Type indexType = typeof(ScriptIndexAttribute);
		FieldInfo[] fieldList = type.GetFields();
		foreach(var field in fieldList)
		{
			var attriList = field.GetCustomAttributes(indexType,false);
			if(attriList == null || attriList.Length==0)
			{
				continue;
			}
			
			var att = attriList[0] as ScriptIndexAttribute;
			// Indexes outside 1 to length-1 leave the field at its default; with move(1,2), an
			// index of 3 is skipped.
			if(att.Index<=0 || att.Index>=length)
			{
				continue;
			}
			
			// 一般欄位
			if(!field.FieldType.IsArray)
			{
				field.SetValue(command,ConvertToType(field.FieldType,commandSplit[att.Index]));
			}
			// 陣列形態
			else
			{
				ArrayList list = new ArrayList();
				Type listType = field.FieldType.GetElementType();
				// An array field takes every argument from its index to the end, so index 1 on
				// move(1,2) yields the array 1, 2.
				for(int i = att.Index;i<length;i++)
				{
					list.Add(ConvertToType(listType,commandSplit[i]));
				}
				field.SetValue(command,list.ToArray(listType));
			}
		}			
		return command;
	}
	
	public object ConvertToType(Type type,object dataValue)
	{
		// Conversion tries enum parsing, then the target's converter, then the source's converter,
		// then Convert.ChangeType; for an int field, the string 2 is taken by the first converter.
		if(type.IsEnum)
		{
			return Enum.Parse(type,(string)dataValue);
		}
		
		Type oldType = dataValue.GetType();
		var converter = TypeDescriptor.GetConverter(type);
		if(converter.CanConvertFrom(oldType))
		{
			return converter.ConvertFrom(dataValue);
		}
		
		converter = TypeDescriptor.GetConverter(oldType);
		if(converter.CanConvertTo(type))
		{
			return converter.ConvertTo(dataValue,type);
		}
        return Convert.ChangeType(dataValue, type);
	}
	#endregion
}

/// <summary>
/// 解析指令結果
/// </summary>
public class ScriptData
{
	public string name;
}

/// <summary>
/// 腳本指令索引長度
/// </summary>
[AttributeUsage(AttributeTargets.Field,AllowMultiple=false)]
public class ScriptIndexAttribute : Attribute
{
	/// <summary>
	/// 腳本指令索引長度
	/// </summary>
	private int index;
	
	public ScriptIndexAttribute (int index)
	{
		this.index = index;
	}
	
	#region Getter / Setter
	public int Index { get{ return index; } }
	#endregion
}
