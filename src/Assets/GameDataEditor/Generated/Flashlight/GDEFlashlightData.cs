/*
 * Holds one Flashlight item: an active flag, an integer cost and six strings, including spritePath
 * and prefab. The constructor registers the key with GDEDataManager. LoadFromDict copies
 * dictionary values into the fields and then hands each one to GDEDataManager through
 * LoadFromSavedData, whose results become the final values. Setters push changed values to
 * GDEDataManager, and SaveToDict emits a dictionary tagged "Flashlight" using the same key
 * strings.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEFlashlightData : IGDEData
    {
        /// <summary>
        /// The fields are private, so outside code reads and writes them through the properties,
        /// and changes reach GDEDataManager that way.
        /// </summary>
        bool _active;
        int _cost;
        string _name;
        string _flavorText;
        string _flashlightType;
        string _rarity;
        string _spritePath;
        string _prefab;

        public GDEFlashlightData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public bool active
{
    get { return _active; }
    set
    {
        if( _active != value )
        {
            _active = value;
            GDEDataManager.SetBool( _key, activeKey, _active );
        }
    }
}

public int cost
{
    get { return _cost; }
    set
    {
        // cost uses integer comparison: going from 10 to 12 sends 12 via SetInt, while 12 to 12
        // sends nothing.
        if( _cost != value )
        {
            _cost = value;
            GDEDataManager.SetInt( _key, costKey, _cost );
        }
    }
}

public string name
{
    get { return _name; }
    set
    {
        if( _name != value )
        {
            _name = value;
            GDEDataManager.SetString( _key, nameKey, _name );
        }
    }
}

public string flavorText
{
    get { return _flavorText; }
    set
    {
        if( _flavorText != value )
        {
            _flavorText = value;
            GDEDataManager.SetString( _key, flavorTextKey, _flavorText );
        }
    }
}

public string flashlightType
{
    get { return _flashlightType; }
    set
    {
        if( _flashlightType != value )
        {
            _flashlightType = value;
            GDEDataManager.SetString( _key, flashlightTypeKey, _flashlightType );
        }
    }
}

public string rarity
{
    get { return _rarity; }
    set
    {
        // rarity is forwarded under rarityKey only when its content differs from the stored
        // string.
        if( _rarity != value )
        {
            _rarity = value;
            GDEDataManager.SetString( _key, rarityKey, _rarity );
        }
    }
}

public string spritePath
{
    get { return _spritePath; }
    set
    {
        if( _spritePath != value )
        {
            _spritePath = value;
            GDEDataManager.SetString( _key, spritePathKey, _spritePath );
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
            // The "_gdeSchema" entry names the schema, and the eight field entries come after it.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Flashlight"} };
            dict.Merge( true, active.ToGDEDict(activeKey) );
            dict.Merge( true, cost.ToGDEDict(costKey) );
            dict.Merge( true, name.ToGDEDict(nameKey) );
            dict.Merge( true, flavorText.ToGDEDict(flavorTextKey) );
            dict.Merge( true, flashlightType.ToGDEDict(flashlightTypeKey) );
            dict.Merge( true, rarity.ToGDEDict(rarityKey) );
            dict.Merge( true, spritePath.ToGDEDict(spritePathKey) );
            dict.Merge( true, prefab.ToGDEDict(prefabKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            // Null input is accepted: in that case the method falls back to LoadFromSavedData
            // alone.
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
// Each out argument is assigned by its TryGet call whether or not the key exists, so a prior value
// cannot survive these lines.
dict.TryGetBool( activeKey, out _active );
dict.TryGetInt( costKey, out _cost );
dict.TryGetString( nameKey, out _name );
dict.TryGetString( flavorTextKey, out _flavorText );
dict.TryGetString( flashlightTypeKey, out _flashlightType );
dict.TryGetString( rarityKey, out _rarity );
dict.TryGetString( spritePathKey, out _spritePath );
dict.TryGetString( prefabKey, out _prefab );
            // Called last so that GDEDataManager is handed the dictionary values as the current
            // ones.
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
// The bool, the int and the six strings are each replaced by the result of the matching
// GDEDataManager getter.
_active = GDEDataManager.GetBool( _key, activeKey, _active );
_cost = GDEDataManager.GetInt( _key, costKey, _cost );
_name = GDEDataManager.GetString( _key, nameKey, _name );
_flavorText = GDEDataManager.GetString( _key, flavorTextKey, _flavorText );
_flashlightType = GDEDataManager.GetString( _key, flashlightTypeKey, _flashlightType );
_rarity = GDEDataManager.GetString( _key, rarityKey, _rarity );
_spritePath = GDEDataManager.GetString( _key, spritePathKey, _spritePath );
_prefab = GDEDataManager.GetString( _key, prefabKey, _prefab );
        }
        
        /// <summary>
        /// These are the same key strings that the dictionary reads and SaveToDict use, so changing
        /// one changes the name in all three.
        /// </summary>
        static string activeKey = "active";
        
        static string costKey = "cost";
        
        static string nameKey = "name";
        
        static string flavorTextKey = "flavorText";
        
        static string flashlightTypeKey = "flashlightType";
        
        static string rarityKey = "rarity";
        
        static string spritePathKey = "spritePath";
        
        static string prefabKey = "prefab";
    }
}
