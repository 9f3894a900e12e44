/*
 * Builds small dictionaries that describe one named field in the editor's stored form. Each
 * ToGDEDict puts the value under fieldName and a type tag under "_gdeType_" plus fieldName. List
 * overloads add "_gdeIsList_" plus fieldName, set to 1 for a flat list or 2 for a list of lists.
 * ToDictValue turns one value into its stored shape: primitives are passed through, vectors and
 * colors become component dictionaries, and data objects become their Key. The list overloads call
 * ToDictValue for each element. Asset and data lists instead hand the whole list to GetPathList or
 * GetKeyList.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
/// <summary>
/// Every ToGDEDict call builds and returns a new dictionary. A caller can therefore change or merge
/// the result without touching what other calls return.
/// </summary>
public static class ToGDEDictExtensions
{
	#region bool
	
	/// <summary>
	/// Returns the bool boxed as object, so it can share a value slot with the nested dictionaries
	/// made for vector and color fields.
	/// </summary>
	public static object ToDictValue(this bool variable)
	{
		return variable;
	}
	
	/// <summary>
	/// The tag is added first, then the value. With fieldName "hp" the keys are "_gdeType_hp" and
	/// "hp". A null fieldName still formats the tag key as "_gdeType_", but the second Add then
	/// throws ArgumentNullException.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this bool variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Bool.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion bool
	
	#region int
	/// <summary>
	/// Same pass-through as the bool version: the int is boxed unchanged.
	/// </summary>
	public static object ToDictValue(this int variable)
	{
		return variable;
	}
	
	/// <summary>
	/// Same two-entry layout as the bool overload, tagged with the string form of
	/// BasicFieldType.Int.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this int variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Int.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion int
	
	#region float
	/// <summary>
	/// The value is boxed as a float. No widening to double happens here.
	/// </summary>
	public static object ToDictValue(this float variable)
	{
		return variable;
	}
	
	public static Dictionary<string, object> ToGDEDict(this float variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Float.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion float
	
	#region string
	/// <summary>
	/// A null string passes through as null. Dictionary accepts null values, so the string
	/// ToGDEDict stores null under fieldName instead of throwing.
	/// </summary>
	public static object ToDictValue(this string variable)
	{
		return variable;
	}
	
	/// <summary>
	/// Same layout as the other primitive overloads, tagged with the string form of
	/// BasicFieldType.String.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this string variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.String.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion string
	
	#region Vector2
	/// <summary>
	/// A vector becomes a nested dictionary keyed by component name. Vector2(1.5, -2) yields {"x":
	/// 1.5, "y": -2}, with float values.
	/// </summary>
	public static object ToDictValue(this Vector2 variable)
	{
		return new Dictionary<string, object>(){
			{"x", variable.x},
			{"y", variable.y}
		};
	}
	
	public static Dictionary<string, object> ToGDEDict(this Vector2 variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector2.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion
	
	#region Vector3
	/// <summary>
	/// Adds a "z" entry to the Vector2 shape, so Vector3(1, 2, 3) becomes {"x": 1, "y": 2, "z": 3}.
	/// </summary>
	public static object ToDictValue(this Vector3 variable)
	{
		return new Dictionary<string, object>(){
			{"x", variable.x},
			{"y", variable.y},
			{"z", variable.z}
		};
	}
	
	public static Dictionary<string, object> ToGDEDict(this Vector3 variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector3.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion Vector3
	
	#region Vector4
	/// <summary>
	/// Has four entries, x, y, z and then w, extending the Vector3 layout.
	/// </summary>
	public static object ToDictValue(this Vector4 variable)
	{
		return new Dictionary<string, object>(){
			{"x", variable.x},
			{"y", variable.y},
			{"z", variable.z},
			{"w", variable.w}
		};
	}
	
	public static Dictionary<string, object> ToGDEDict(this Vector4 variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector4.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion Vector4
	
	#region Color
	
	/// <summary>
	/// Uses the channel names r, g, b and a instead of x, y, z and w, and stores Unity's float
	/// channels unchanged.
	/// </summary>
	public static object ToDictValue(this Color variable)
	{
		return new Dictionary<string, object>(){
			{"r", variable.r},
			{"g", variable.g},
			{"b", variable.b},
			{"a", variable.a}
		};
	}
	
	public static Dictionary<string, object> ToGDEDict(this Color variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Color.ToString());
		dict.Add(fieldName, ToDictValue(variable));
		return dict;
	}
	#endregion Color
	
	#region IGDEData
	/// <summary>
	/// Stores a data reference as its Key string, and a null reference yields an empty string. When
	/// T is a value type the null check always passes, so Key is always read.
	/// </summary>
	public static object ToDictValue<T>(this T variable)
		where T : IGDEData
	{
		string value = string.Empty;
		if (variable != null)
			value = variable.Key;	
		return value;
	}
	
	/// <summary>
	/// Unlike the basic overloads, the type tag comes from variable.SchemaName() rather than
	/// BasicFieldType. The value entry is added before the tag.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict<T>(this T variable, string fieldName)
		where T : IGDEData
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(fieldName, variable.ToDictValue());
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), variable.SchemaName());
		return dict;
	}
	#endregion
	
	#region GameObject
	/// <summary>
	/// Asset fields store the result of GetPath() under fieldName, not the object itself, and are
	/// tagged with the matching BasicFieldType.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this GameObject variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.GameObject.ToString());
		dict.Add(fieldName, variable.GetPath());
		return dict;
	}
	#endregion
	
	#region Texture2D
	/// <summary>
	/// Same layout as the GameObject overload, tagged as Texture2D.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this Texture2D variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Texture2D.ToString());
		dict.Add(fieldName, variable.GetPath());
		return dict;
	}
	#endregion
	
	#region Material
	/// <summary>
	/// Same path-based layout, tagged as Material.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this Material variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Material.ToString());
		dict.Add(fieldName, variable.GetPath());
		return dict;
	}
	#endregion
	
	#region AudioClip
	/// <summary>
	/// Same path-based layout, tagged as AudioClip.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this AudioClip variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.AudioClip.ToString());
		dict.Add(fieldName, variable.GetPath());
		return dict;
	}
	#endregion
	
	#region List<bool>
	/// <summary>
	/// A flat list adds a third entry, "_gdeIsList_" plus fieldName, set to the boxed int 1. A null
	/// list is stored as an empty List&lt;object&gt;, so the value key is always present. [true,
	/// false] is stored as a List&lt;object&gt; holding true and false.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<bool> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Bool.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			// Each element goes through the matching ToDictValue, so list items have the same
			// stored shape as a single field of that type.
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<bool>
	
	#region List<int>
	/// <summary>
	/// Same flat-list pattern as List&lt;bool&gt;: the type tag, depth marker 1, then the boxed
	/// elements in their original order.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<int> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Int.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<int>
	
	#region List<float>
	/// <summary>
	/// Floats stay boxed as float inside the list, matching the single float field.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<float> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Float.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<float>
	
	#region List<string>
	/// <summary>
	/// Null strings inside the list stay as null elements, because the string ToDictValue returns
	/// them unchanged.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<string> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.String.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<string>
	
	#region List<Vector2>
	/// <summary>
	/// Each Vector2 becomes its own component dictionary, so [(1,2), (3,4)] is stored as [{x:1,
	/// y:2}, {x:3, y:4}].
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Vector2> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector2.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<Vector2>
	
	#region List<Vector3>
	/// <summary>
	/// Same as List&lt;Vector2&gt;, with a z entry in each element's dictionary.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Vector3> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector3.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<Vector3>
	
	#region List<Vector4>
	/// <summary>
	/// Each element becomes an x, y, z, w dictionary, and list order is kept.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Vector4> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector4.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<Vector4>
	
	#region List<Color>
	/// <summary>
	/// Each color becomes an r, g, b, a dictionary, with one dictionary per element in order.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Color> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Color.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
			
		List<object> objList = new List<object>();
		if (variable != null)
		{
			for (int i = 0; i < variable.Count; i++)
			{
				objList.Add(variable[i].ToDictValue());
			}
		}
		dict.Add(fieldName, objList);
		return dict;
	}
	#endregion List<Color>
	
	#region List<IGDEData>
	/// <summary>
	/// Data lists take their tag from SchemaName&lt;T&gt;() called on the list. The stored value is
	/// whatever GetKeyList() returns, not the result of calling ToDictValue on each element.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict<T>(this List<T> variable, string fieldName)
		where T : IGDEData
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), variable.SchemaName<T>());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
		
		dict.Add(fieldName, variable.GetKeyList());
		return dict;
	}
	#endregion List<IGDEData>
	
	#region List<GameObject>
	/// <summary>
	/// Asset lists hand the stored value to GetPathList() and keep the flat depth marker 1.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<GameObject> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.GameObject.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
		
		dict.Add(fieldName, variable.GetPathList());
		return dict;
	}
	#endregion List<GameObject>
	
	#region List<Texture2D>
	/// <summary>
	/// Same delegation to GetPathList(), tagged as Texture2D.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Texture2D> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Texture2D.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
		
		dict.Add(fieldName, variable.GetPathList());
		return dict;
	}
	#endregion List<Texture2D>
	
	#region List<Material>
	/// <summary>
	/// Same delegation to GetPathList(), tagged as Material.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<Material> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Material.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
		
		dict.Add(fieldName, variable.GetPathList());
		return dict;
	}
	#endregion List<Material>
	
	#region List<AudioClip>
	/// <summary>
	/// Same delegation to GetPathList(), tagged as AudioClip.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<AudioClip> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.AudioClip.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 1);
		
		dict.Add(fieldName, variable.GetPathList());
		return dict;
	}
	#endregion List<AudioClip>
	
	#region List<List<bool>>
	/// <summary>
	/// Nested lists mark their depth with "_gdeIsList_" set to 2. A null outer list becomes an
	/// empty List&lt;List&lt;object&gt;&gt;. A null inner list becomes an empty inner list, so
	/// [[true], null] is stored as [[true], []].
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<bool>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Bool.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<bool> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (bool childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				// The inner list is added even when its source was null, which keeps every outer
				// index lined up with the source list.
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<bool>>
	
	#region List<List<int>>
	/// <summary>
	/// Same two-level pattern as List&lt;List&lt;bool&gt;&gt;, with each int boxed unchanged.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<int>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Int.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<int> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (int childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<int>>
	
	#region List<List<float>>
	/// <summary>
	/// Same two-level pattern, with floats boxed as float.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<float>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Float.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<float> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (float childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<float>>
	
	#region List<List<string>>
	/// <summary>
	/// Same two-level pattern. Null strings inside an inner list stay as null elements.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<string>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.String.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<string> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (string childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<string>>
	
	#region List<List<Vector2>>
	/// <summary>
	/// Two-level vector lists nest component dictionaries inside the inner lists, so [[(1,2)]]
	/// becomes [[{x:1, y:2}]].
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Vector2>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector2.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<Vector2> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (Vector2 childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<Vector2>>
	
	#region List<List<Vector3>>
	/// <summary>
	/// Same as the Vector2 version, with each inner element dictionary also holding z.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Vector3>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector3.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<Vector3> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (Vector3 childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<Vector3>>
	
	#region List<List<Vector4>>
	/// <summary>
	/// Same as the Vector3 version, with each inner element dictionary also holding w.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Vector4>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Vector4.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<Vector4> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (Vector4 childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<Vector4>>
	
	#region List<List<Color>>
	/// <summary>
	/// Each inner color becomes an r, g, b, a dictionary, so the result is a list of lists of
	/// dictionaries.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Color>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Color.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		List<List<object>> childListOfObj = new List<List<object>>();
		if (variable != null)
		{
			foreach (List<Color> childList in variable)
			{
				List<object> objList = new List<object>();
				if (childList != null)
				{
					foreach (Color childObj in childList)
					{
						objList.Add(childObj.ToDictValue());
					}
				}
				childListOfObj.Add(objList);
			}
		}
		dict.Add(fieldName, childListOfObj);
		
		return dict;
	}
	#endregion List<List<Color>>
	
	#region List<List<IGDEData>>
	/// <summary>
	/// A null outer list is replaced with an empty List&lt;List&lt;object&gt;&gt;. Otherwise the
	/// nested key structure is whatever GetKeyList() returns for the list of lists.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict<T>(this List<List<T>> variable, string fieldName)
		where T : IGDEData
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), variable.SchemaName<T>());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		if (variable != null)
		{
			dict.Add(fieldName, variable.GetKeyList());
		}
		else
		{
			dict.Add(fieldName, new List<List<object>>());
		}
		return dict;
	}
	#endregion List<List<IGDEData>>
	
	#region List<List<GameObject>>
	/// <summary>
	/// Nested asset lists use GetPathList() when the outer list is not null and an empty
	/// List&lt;List&lt;object&gt;&gt; when it is, under depth marker 2.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<GameObject>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.GameObject.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		if (variable != null)
		{
			dict.Add(fieldName, variable.GetPathList());
		}
		else
		{
			dict.Add(fieldName, new List<List<object>>());
		}
		return dict;
	}
	#endregion List<List<GameObject>>
	
	#region List<List<Texture2D>>
	/// <summary>
	/// Same null handling and GetPathList() delegation, tagged as Texture2D.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Texture2D>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Texture2D.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		if (variable != null)
		{
			dict.Add(fieldName, variable.GetPathList());
		}
		else
		{
			dict.Add(fieldName, new List<List<object>>());
		}
		return dict;
	}
	#endregion List<List<Texture2D>>
	
	#region List<List<Material>>
	/// <summary>
	/// Same null handling and GetPathList() delegation, tagged as Material.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<Material>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.Material.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		if (variable != null)
		{
			dict.Add(fieldName, variable.GetPathList());
		}
		else
		{
			dict.Add(fieldName, new List<List<object>>());
		}
		return dict;
	}
	#endregion List<List<Material>>
	
	#region List<List<AudioClip>>
	/// <summary>
	/// Same null handling and GetPathList() delegation, tagged as AudioClip.
	/// </summary>
	public static Dictionary<string, object> ToGDEDict(this List<List<AudioClip>> variable, string fieldName)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add(string.Format("{0}{1}", "_gdeType_", fieldName), BasicFieldType.AudioClip.ToString());
		dict.Add(string.Format("{0}{1}", "_gdeIsList_", fieldName), 2);
		
		if (variable != null)
		{
			dict.Add(fieldName, variable.GetPathList());
		}
		else
		{
			dict.Add(fieldName, new List<List<object>>());
		}
		
		return dict;
	}
	#endregion List<List<AudioClip>>
}
}
