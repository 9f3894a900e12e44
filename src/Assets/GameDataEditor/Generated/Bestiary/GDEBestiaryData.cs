/*
 * Holds one Bestiary item's name and rarity strings, addressed by an item key. The constructor
 * registers the key with GDEDataManager. LoadFromDict copies dictionary values into the fields,
 * then LoadFromSavedData replaces them with what GDEDataManager returns. The setters forward
 * changed values to GDEDataManager, and SaveToDict writes the fields back out under the same key
 * strings.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEBestiaryData : IGDEData
    {
        string _name;
        string _rarity;

        public GDEBestiaryData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public string name
{
    get { return _name; }
    set
    {
        // String != compares content, so assigning an equal string makes no SetString call, while
        // null against a non-null string counts as a change.
        if( _name != value )
        {
            _name = value;
            GDEDataManager.SetString( _key, nameKey, _name );
        }
    }
}

public string rarity
{
    get { return _rarity; }
    set
    {
        if( _rarity != value )
        {
            _rarity = value;
            GDEDataManager.SetString( _key, rarityKey, _rarity );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Bestiary"} };
            // Field entries are merged after the "_gdeSchema" entry, one per field. They are keyed
            // by the static key strings that the load methods also read.
            dict.Merge( true, name.ToGDEDict(nameKey) );
            dict.Merge( true, rarity.ToGDEDict(rarityKey) );
            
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
            
// These are out arguments, so both fields are assigned whatever TryGetString writes, even when the
// key is absent, before LoadFromSavedData runs.
dict.TryGetString( nameKey, out _name );
dict.TryGetString( rarityKey, out _rarity );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_name = GDEDataManager.GetString( _key, nameKey, _name );
_rarity = GDEDataManager.GetString( _key, rarityKey, _rarity );
        }
        
        static string nameKey = "name";
        
        static string rarityKey = "rarity";
    }
}
