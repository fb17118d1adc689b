/*
 * Converts a save-data component, its nested status record and its hero-area records to and from
 * Easy Save 3 named properties, one field at a time. Each converter class stores itself in a
 * static Instance field from its constructor. The converters reach one another through those
 * fields: the component writer hands gameData to the status converter, and the status converter
 * hands its hero-area list to whichever converter the library resolves for that list. Reading
 * walks the stored property names, assigns each matching field and skips names it does not
 * recognise. The array converters wrap the element converters for arrays of each type.
 */
using System;
using System.Collections.Generic;
using ES3Internal;
using UnityEngine;
using UnityEngine.Scripting;

namespace ES3Types
{
[Preserve]
[ES3PropertiesAttribute("gameData")]
public class ES3Type_gameSaveData : ES3ComponentType
{
	/// <summary>
	/// Set by the constructor. Other converters read this field to reach this one, so it stays null
	/// until an instance has been constructed.
	/// </summary>
	public static ES3Type Instance;
		public ES3Type_gameSaveData() : base(typeof(gameSaveData))
	{
		Instance = this;
	}
	
	/// <summary>
	/// Stores only the nested gameData object, so no other state on the component is written by
	/// this converter.
	/// </summary>
	protected override void WriteComponent(object obj, ES3Writer writer)
	{
		var instance = (gameSaveData)obj;
		
		writer.WriteProperty("gameData", instance.gameData, ES3Type_gameSaveStatus.Instance);
	}

	/// <summary>
	/// Fills the existing component instead of creating one. If the stored data has no gameData
	/// property, the field keeps whatever value it already held.
	/// </summary>
	protected override void ReadComponent<T>(ES3Reader reader, object obj)
	{
		var instance = (gameSaveData)obj;
		foreach(string propertyName in reader.Properties)
		{
			switch(propertyName)
			{			
				
				case "gameData":
					instance.gameData = reader.Read<gameSaveData.gameSaveStatus>(ES3Type_gameSaveStatus.Instance);
					break;
				default:
					// Consumes the value of an unrecognised property so the loop can move on to
					// the next stored name.
					reader.Skip();
					break;
			}
		}
	}
}


public class ES3Type_gameSaveDataArray : ES3ArrayType
{
	public static ES3Type Instance;

	/// <summary>
	/// Receives whatever ES3Type_gameSaveData.Instance holds at the moment this constructor runs.
	/// The element converter therefore has to be constructed first, or this array type gets a null
	/// element type.
	/// </summary>
	public ES3Type_gameSaveDataArray() : base(typeof(gameSaveData[]), ES3Type_gameSaveData.Instance)
	{
		Instance = this;
	}
}
/// <summary>
/// These 21 names, the WriteProperty keys and the case labels in ReadObject must stay identical
/// strings. If a key is renamed in only one place, its stored value falls into the default branch
/// on load and is skipped.
/// </summary>
[Preserve]
[ES3PropertiesAttribute("gameLevel", "gameSubLevel", "isRemovedAds", "bloodLevel", "spearNumLevel", "spearPowerLevel", "runSpeedLevel", "choosenSkinIndex", "choosenSpearSkinIndex", "currGameOffTime", "gameMoney", "gameDiamond", "isMusicOn", "isSoundOn", "isVibrateOn", "heroLevel", "wallLevel", "dizzyLevel", "unlockedAreaNum", "heroAreaList", "areaLevel")]
public class ES3Type_gameSaveStatus : ES3ObjectType
{
	public static ES3Type Instance;
	
	public ES3Type_gameSaveStatus() : base(typeof(gameSaveData.gameSaveStatus))
	{ 
		Instance = this;
	}
	
	protected override void WriteObject(object obj, ES3Writer writer)
	{
		var instance = (gameSaveData.gameSaveStatus)obj;
		writer.WriteProperty("gameLevel", instance.gameLevel, ES3Type_int.Instance);
		writer.WriteProperty("gameSubLevel", instance.gameSubLevel, ES3Type_int.Instance);
		writer.WriteProperty("isRemovedAds", instance.isRemovedAds, ES3Type_bool.Instance);
		writer.WriteProperty("bloodLevel", instance.bloodLevel, ES3Type_int.Instance);
		writer.WriteProperty("spearNumLevel", instance.spearNumLevel, ES3Type_int.Instance);
		writer.WriteProperty("spearPowerLevel", instance.spearPowerLevel, ES3Type_int.Instance);
		writer.WriteProperty("runSpeedLevel", instance.runSpeedLevel, ES3Type_int.Instance);
		writer.WriteProperty("choosenSkinIndex", instance.choosenSkinIndex, ES3Type_int.Instance);
		writer.WriteProperty("choosenSpearSkinIndex", instance.choosenSpearSkinIndex, ES3Type_int.Instance);
		writer.WriteProperty("currGameOffTime", instance.currGameOffTime, ES3Type_string.Instance);
		writer.WriteProperty("gameMoney", instance.gameMoney, ES3Type_int.Instance);
		writer.WriteProperty("gameDiamond", instance.gameDiamond, ES3Type_int.Instance);
		writer.WriteProperty("isMusicOn", instance.isMusicOn, ES3Type_bool.Instance);
		writer.WriteProperty("isSoundOn", instance.isSoundOn, ES3Type_bool.Instance);
		writer.WriteProperty("isVibrateOn", instance.isVibrateOn, ES3Type_bool.Instance);
		writer.WriteProperty("heroLevel", instance.heroLevel, ES3Type_int.Instance);
		writer.WriteProperty("wallLevel", instance.wallLevel, ES3Type_int.Instance);
		writer.WriteProperty("dizzyLevel", instance.dizzyLevel, ES3Type_int.Instance);
		writer.WriteProperty("unlockedAreaNum", instance.unlockedAreaNum, ES3Type_int.Instance);
		// No converter is passed here, so the library resolves one from the list's type. The read
		// side matches this by calling Read with only the generic type argument.
		writer.WriteProperty("heroAreaList", instance.heroAreaList);
		writer.WriteProperty("areaLevel", instance.areaLevel, ES3Type_int.Instance);
	}

	/// <summary>
	/// Assigns only the properties present in the stored data and leaves every other field with its
	/// current value. For example, data holding only gameLevel and gameMoney changes just those two
	/// fields.
	/// </summary>
	protected override void ReadObject<T>(ES3Reader reader, object obj)
	{
		var instance = (gameSaveData.gameSaveStatus)obj;
		foreach(string propertyName in reader.Properties)
		{
			switch(propertyName)
			{
				
				
				case "gameLevel":
					instance.gameLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "gameSubLevel":
					instance.gameSubLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "isRemovedAds":
					instance.isRemovedAds = reader.Read<System.Boolean>(ES3Type_bool.Instance);
					break;
				case "bloodLevel":
					instance.bloodLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "spearNumLevel":
					instance.spearNumLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "spearPowerLevel":
					instance.spearPowerLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "runSpeedLevel":
					instance.runSpeedLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "choosenSkinIndex":
					instance.choosenSkinIndex = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "choosenSpearSkinIndex":
					instance.choosenSpearSkinIndex = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "currGameOffTime":
					instance.currGameOffTime = reader.Read<System.String>(ES3Type_string.Instance);
					break;
				case "gameMoney":
					instance.gameMoney = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "gameDiamond":
					instance.gameDiamond = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "isMusicOn":
					instance.isMusicOn = reader.Read<System.Boolean>(ES3Type_bool.Instance);
					break;
				case "isSoundOn":
					instance.isSoundOn = reader.Read<System.Boolean>(ES3Type_bool.Instance);
					break;
				case "isVibrateOn":
					instance.isVibrateOn = reader.Read<System.Boolean>(ES3Type_bool.Instance);
					break;
				case "heroLevel":
					instance.heroLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "wallLevel":
					instance.wallLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "dizzyLevel":
					instance.dizzyLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "unlockedAreaNum":
					instance.unlockedAreaNum = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "heroAreaList":
					// The element type heroAreaAttribute has its own converter, defined below in
					// this file.
					instance.heroAreaList = reader.Read<System.Collections.Generic.List<gameSaveData.heroAreaAttribute>>();
					break;
				case "areaLevel":
					instance.areaLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				default:
					reader.Skip();
					break;
			}
		}
	}

	/// <summary>
	/// Creates a fresh status object and fills it through the overload above. Any field missing
	/// from the stored data keeps the value the new object starts with.
	/// </summary>
	protected override object ReadObject<T>(ES3Reader reader)
	{
		var instance = new gameSaveData.gameSaveStatus();
		ReadObject<T>(reader, instance);
		return instance;
	}
}


public class ES3Type_gameSaveStatusArray : ES3ArrayType
{
	public static ES3Type Instance;

	public ES3Type_gameSaveStatusArray() : base(typeof(gameSaveData.gameSaveStatus[]), ES3Type_gameSaveStatus.Instance)
	{
		Instance = this;
	}
}
/// <summary>
/// Lists the three property names that both WriteObject and ReadObject use as keys.
/// </summary>
[Preserve]
[ES3PropertiesAttribute("areaID", "heroType", "heroAreaLevel")]
public class ES3Type_heroAreaAttribute : ES3ObjectType
{
	public static ES3Type Instance;
	
	public ES3Type_heroAreaAttribute() : base(typeof(gameSaveData.heroAreaAttribute))
	{ 
		Instance = this;
	}
	
	protected override void WriteObject(object obj, ES3Writer writer)
	{
		var instance = (gameSaveData.heroAreaAttribute)obj;
		writer.WriteProperty("areaID", instance.areaID, ES3Type_int.Instance);
		writer.WriteProperty("heroType", instance.heroType, ES3Type_int.Instance);
		writer.WriteProperty("heroAreaLevel", instance.heroAreaLevel, ES3Type_int.Instance);
	}

	/// <summary>
	/// Follows the same rule as the status reader: absent properties leave fields untouched, and
	/// unknown names are skipped.
	/// </summary>
	protected override void ReadObject<T>(ES3Reader reader, object obj)
	{
		var instance = (gameSaveData.heroAreaAttribute)obj;
		foreach(string propertyName in reader.Properties)
		{
			switch(propertyName)
			{
				
				
				case "areaID":
					instance.areaID = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "heroType":
					instance.heroType = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				case "heroAreaLevel":
					instance.heroAreaLevel = reader.Read<System.Int32>(ES3Type_int.Instance);
					break;
				default:
					reader.Skip();
					break;
			}
		}
	}

	/// <summary>
	/// Used when the library needs a new heroAreaAttribute, for example for each element of
	/// heroAreaList.
	/// </summary>
	protected override object ReadObject<T>(ES3Reader reader)
	{
		var instance = new gameSaveData.heroAreaAttribute();
		ReadObject<T>(reader, instance);
		return instance;
	}
}


public class ES3Type_heroAreaAttributeArray : ES3ArrayType
{
	public static ES3Type Instance;

	/// <summary>
	/// Captures ES3Type_heroAreaAttribute.Instance at construction, so that converter has to exist
	/// before this array type is built.
	/// </summary>
	public ES3Type_heroAreaAttributeArray() : base(typeof(gameSaveData.heroAreaAttribute[]), ES3Type_heroAreaAttribute.Instance)
	{
		Instance = this;
	}
}
}
