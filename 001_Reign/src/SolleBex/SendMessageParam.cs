/*
 * Holds plain data for passing several values through a single SendMessage argument, and parses an
 * XML tree of items into objects. ItemProperty reads one property node's id, type name and raw
 * text, and converts that text on request according to its type. ProjectItem reads an item node,
 * collecting its properties and recursing into nested item nodes to build a tree with parent
 * links. Its lookups search properties by id or the tree by uid, and its typed accessors log an
 * error and return a default when a property is missing or has another type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

/* SendMessage() methods support only one parameter, this allows to use multiple parameters and get results */			
public class SendMessageParams
{
	public 	bool	bpar1 = false;
	public 	bool	bpar2 = false;
	public 	bool	bpar3 = false;

	public 	int		ipar1 = 0;
	public 	int		ipar2 = 0;
	public 	int		ipar3 = 0;

	public 	float	fpar1 = 0.0f;
	public 	float	fpar2 = 0.0f;
	public 	float	fpar3 = 0.0f;

	public 	bool	bret1 = false;
	public 	bool	bret2 = false;
	public 	bool	bret3 = false;

	public 	int		iret1 = 0;
	public 	int		iret2 = 0;
	public 	int		iret3 = 0;

	public 	float	fret1 = 0.0f;
	public 	float	fret2 = 0.0f;
	public 	float	fret3 = 0.0f;
}

namespace SolleBex 
{

	public class ItemProperty
	{
		/// <summary>
		/// Keeps its default enum value when the type text is missing or names no member.
		/// </summary>
		public PropertyType type;
		public string id = "";
		public string value = "";
			
		public ItemProperty()
		{
		}

		public void LoadXml(XmlNode parent)
		{			
			// Unknown child names are skipped; if a tag repeats, the last one wins.
			for(int i = 0; i < parent.ChildNodes.Count; ++i)
			{				
				if(parent.ChildNodes[i].Name == "template_id") {
					id = parent.ChildNodes[i].InnerText;
				} else if(parent.ChildNodes[i].Name == "template_type") {
					// IsDefined matches member names only, so numeric type text is ignored.
					if(Enum.IsDefined(typeof(PropertyType), parent.ChildNodes[i].InnerText))
						type = (PropertyType)Enum.Parse(typeof(PropertyType), parent.ChildNodes[i].InnerText);
				} else if(parent.ChildNodes[i].Name == "value") {
					this.value = parent.ChildNodes[i].InnerText;
				}
			}
		}
		
		public bool BoolValue()
		{
			if(type == PropertyType.typeBool)
			{
				int intValue = 0;
				// Only the text "1" gives true; "0", "true" or unparsable text all end with
				// intValue 0 and give false.
				int.TryParse(value, out intValue);
				return intValue == 1;
			}
			else
			{
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - BoolValue - invalid type="+type);
				return false;
			}
		}
		
		public int IntValue()
		{
			// Item prefixes are read as integers too; unlike enums, failed parsing here returns 0
			// without logging.
			if(type == PropertyType.typeInt || type == PropertyType.typeItemPrefix)
			{
				int intValue = 0;
				int.TryParse(value, out intValue);
				return intValue;
			}
			else if(type == PropertyType.typeEnum)
			{
				int intValue;
				if(int.TryParse(value, out intValue))return intValue;
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - IntValue - invalid enum value");
				return 0;
			}
			else
			{
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - IntValue - invalid type="+type);
				return 0;
			}
		}
		
		public float FloatValue()
		{
			if(type == PropertyType.typeFloat)
			{
				float floatValue = 0.0f;
				// Invariant culture makes "1.5" parse as 1.5 on any locale; unparsable text yields
				// 0.
				float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out floatValue);				
				return floatValue;
			}
			else
			{
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - FloatValue - invalid type="+type);
				return 0.0f;
			}
		}
		
		public string StringValue()
		{
			// Enum properties can also be read as their raw text.
			if(type == PropertyType.typeString || type == PropertyType.typeEnum)
				return value;
			else
			{
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - StringValue - invalid type="+type);
				return "";
			}
		}
		
		public TEnum EnumValue<TEnum>()
		{
			if(type == PropertyType.typeEnum)
			{
				int intValue;
				// Numeric text such as "2" is converted even if no member has that value; other
				// text is parsed as a member name, and an unknown name gives the value 0.
				if(int.TryParse(value, out intValue))
					return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
				else 
				{
					if(Enum.IsDefined(typeof(TEnum), value) == false)
						return (TEnum)Enum.ToObject(typeof(TEnum), 0);
					else
						return (TEnum)Enum.Parse(typeof(TEnum), value);
				}
			}
			else
			{
				UnityEngine.Debug.LogError("ItemProperty id="+id+" - EnumValue - invalid type="+type);
				return (TEnum)Enum.ToObject(typeof(TEnum), 0);
			}
		}
	}

	public class ProjectItem
	{
		public ProjectItem			parent = null;
		
		public string 				id = "";
		public int 					uid = 0;
		public string 				name = "";
		public List<ItemProperty>	properties = new List<ItemProperty>();
		/// <summary>
		/// Children are kept in document order, each with parent pointing back to this item.
		/// </summary>
		public List<ProjectItem>	childs = new List<ProjectItem>();
		public string				cachedGiverTownName = "";
		public string				cachedTargetTownName = "";
		public string				cachedNextGiverTownName = "";
		
		public ProjectItem()
		{
		}
		
		public void LoadXml(XmlNode parent)
		{			
			for(int i = 0; i < parent.ChildNodes.Count; ++i)
			{				
				if(parent.ChildNodes[i].Name == "template_id") {
					id = parent.ChildNodes[i].InnerText;
				} else if(parent.ChildNodes[i].Name == "uid") {
					// A missing or unparsable uid leaves 0.
					int.TryParse(parent.ChildNodes[i].InnerText, out uid);
				} else if(parent.ChildNodes[i].Name == "name") {
					name = parent.ChildNodes[i].InnerText;
				} else if(parent.ChildNodes[i].Name == "property") {
					ItemProperty property = new ItemProperty();
					property.LoadXml(parent.ChildNodes[i]);
					properties.Add(property);
				} else if(parent.ChildNodes[i].Name == "item") {
					ProjectItem childItem = new ProjectItem();
					childItem.parent = this;
					childItem.LoadXml(parent.ChildNodes[i]);
					childs.Add(childItem);
				}
			}
		}
		
		public bool HaveProperty(string id)
		{
			return FindProperty(id) != null;
		}
		
		/// <summary>
		/// Same check as HaveProperty.
		/// </summary>
		public bool HaveValue(string id)
		{
			return FindProperty(id) != null;
		}
		
		/// <summary>
		/// Returns the first match in document order; FindProperties collects every match.
		/// </summary>
		public ItemProperty FindProperty(string id)
		{
			for(int i = 0; i < properties.Count; ++i)
				if(properties[i].id == id) 
					return properties[i];
			return null;
		}

		public List<ItemProperty> FindProperties(string id)
		{
			List<ItemProperty> props = new List<ItemProperty>();
			for(int i = 0; i < properties.Count; ++i)
				if(properties[i].id == id) 
					props.Add(properties[i]);
			return props;
		}

		/// <summary>
		/// Matches by reference, not by id.
		/// </summary>
		public int GetPropertyIndex(ItemProperty property) 
		{
			for(int i = 0; i < properties.Count; ++i)
				if(properties[i] == property) 
						return i;
			return -1;
		}

		public int Find(ProjectItem item) 
		{
			for(int i = 0; i < childs.Count; ++i)
				if(childs[i] == item) 
						return i;
			return -1;
		}

		/// <summary>
		/// Depth-first search that checks this item before its children. For example,
		/// FindItemByUID(0) on a root without a uid element returns the root itself.
		/// </summary>
		public ProjectItem FindItemByUID(int _uid) 
		{
			if(_uid == uid) return this;
			for(int i = 0; i < childs.Count; ++i) {
				ProjectItem founded = childs[i].FindItemByUID(_uid);
				if(founded != null) return founded;
			}
			return null;
		}

		/// <summary>
		/// Uses the first matching property and logs when none exists; type mismatches are logged
		/// by ItemProperty.
		/// </summary>
		public bool BoolValue(string propertyId)
		{
			ItemProperty property = FindProperty(propertyId);
			if(property != null)
				return property.BoolValue();
			else
			{
				UnityEngine.Debug.LogError("ProjectItem id="+id+" - BoolValue - not found property id="+propertyId);
				return false;
			}
		}
		/// <summary>
		/// The plural accessors return an empty array without logging when nothing matches,
		/// converting each match in order.
		/// </summary>
		public bool[] BoolValues(string propertyId)
		{
			List<ItemProperty> foundedProperties = FindProperties(propertyId);
			bool[] results = new bool[foundedProperties.Count];
			for (int i = 0; i < foundedProperties.Count; i++) {
				results[i] = foundedProperties[i].BoolValue();
			}
			return results;
		}

		public int IntValue(string propertyId)
		{
			ItemProperty property = FindProperty(propertyId);
			if(property != null)
				return property.IntValue();
			else
			{
				UnityEngine.Debug.LogError("ProjectItem id="+id+" - IntValue - not found property id="+propertyId);
				return 0;
			}
		}
		public int[] IntValues(string propertyId)
		{
			List<ItemProperty> foundedProperties = FindProperties(propertyId);
			int[] results = new int[foundedProperties.Count];
			for (int i = 0; i < foundedProperties.Count; i++) {
				results[i] = foundedProperties[i].IntValue();
			}
			return results;
		}
		
		public float FloatValue(string propertyId)
		{
			ItemProperty property = FindProperty(propertyId);
			if(property != null)
				return property.FloatValue();
			else
			{
				UnityEngine.Debug.LogError("ProjectItem id="+id+" - FloatValue - not found property id="+propertyId);
				return 0.0f;
			}
		}
		public float[] FloatValues(string propertyId)
		{
			List<ItemProperty> foundedProperties = FindProperties(propertyId);
			float[] results = new float[foundedProperties.Count];
			for (int i = 0; i < foundedProperties.Count; i++) {
				results[i] = foundedProperties[i].FloatValue();
			}
			return results;
		}
		
		public string StringValue(string propertyId)
		{
			ItemProperty property = FindProperty(propertyId);
			if(property != null)
				return property.StringValue();
			else
			{
				UnityEngine.Debug.LogError("ProjectItem id="+id+" - StringValue - not found property id="+propertyId);
				return "";
			}
		}
		public string[] StringValues(string propertyId)
		{
			List<ItemProperty> foundedProperties = FindProperties(propertyId);
			string[] results = new string[foundedProperties.Count];
			for (int i = 0; i < foundedProperties.Count; i++) {
				results[i] = foundedProperties[i].StringValue();
			}
			return results;
		}
		
		/// <summary>
		/// Missing properties give the enum value 0, matching ItemProperty's fallback.
		/// </summary>
		public TEnum EnumValue<TEnum>(string propertyId)
		{
			ItemProperty property = FindProperty(propertyId);
			if(property != null)
				return property.EnumValue<TEnum>();
			else
			{
				UnityEngine.Debug.LogError("ProjectItem id="+id+" - EnumValue - not found property id="+propertyId);
				return (TEnum)Enum.ToObject(typeof(TEnum), 0);
			}
		}
		public TEnum[] EnumValues<TEnum>(string propertyId)
		{
			List<ItemProperty> foundedProperties = FindProperties(propertyId);
			TEnum[] results = new TEnum[foundedProperties.Count];
			for (int i = 0; i < foundedProperties.Count; i++) {
				results[i] = foundedProperties[i].EnumValue<TEnum>();
			}
			return results;
		}
	}


}
