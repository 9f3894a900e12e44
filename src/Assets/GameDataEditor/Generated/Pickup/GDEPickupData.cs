/*
 * Holds one Pickup item: an integer value, a float dropChance and a prefab string, addressed by
 * the item key. It registers with GDEDataManager, loads a dictionary and then GDEDataManager's
 * values, and forwards changed values from its setters.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEPickupData : IGDEData
    {
        int _value;
        float _dropChance;
        string _prefab;

        public GDEPickupData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public int value
{
    get { return _value; }
    set
    {
        // Inside this setter, _value is the field and value is the assigned value, so the
        // comparison is between the two.
        if( _value != value )
        {
            _value = value;
            GDEDataManager.SetInt( _key, valueKey, _value );
        }
    }
}

public float dropChance
{
    get { return _dropChance; }
    set
    {
        // Float comparison is exact. Going from 0.25f to 0.5f calls SetFloat, but 0f to -0f does
        // not, because they compare equal. Assigning float.NaN always calls, because NaN never
        // equals itself.
        if( _dropChance != value )
        {
            _dropChance = value;
            GDEDataManager.SetFloat( _key, dropChanceKey, _dropChance );
        }
    }
}

public string prefab
{
    get { return _prefab; }
    set
    {
        if( _prefab != value )
        {
            _prefab = value;
            GDEDataManager.SetString( _key, prefabKey, _prefab );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Pickup"} };
            // Here value is the property, so its current int goes into the dictionary under
            // valueKey.
            dict.Merge( true, value.ToGDEDict(valueKey) );
            dict.Merge( true, dropChance.ToGDEDict(dropChanceKey) );
            dict.Merge( true, prefab.ToGDEDict(prefabKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
dict.TryGetInt( valueKey, out _value );
// The float read uses TryGetFloat, and like the other out calls it assigns _dropChance even when
// the key is missing.
dict.TryGetFloat( dropChanceKey, out _dropChance );
dict.TryGetString( prefabKey, out _prefab );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_value = GDEDataManager.GetInt( _key, valueKey, _value );
_dropChance = GDEDataManager.GetFloat( _key, dropChanceKey, _dropChance );
_prefab = GDEDataManager.GetString( _key, prefabKey, _prefab );
        }
        
        static string valueKey = "value";
        
        static string dropChanceKey = "dropChance";
        
        static string prefabKey = "prefab";
    }
}
