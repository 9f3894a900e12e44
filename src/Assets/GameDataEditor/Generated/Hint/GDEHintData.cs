/*
 * Wraps one Hint item with a single hint string. The item is registered with GDEDataManager when
 * created, loaded from a dictionary and then from GDEDataManager, and saved under a "Hint" schema
 * tag.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEHintData : IGDEData
    {
        string _hint;

        public GDEHintData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public string hint
{
    get { return _hint; }
    set
    {
        if( _hint != value )
        {
            _hint = value;
            GDEDataManager.SetString( _key, hintKey, _hint );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Hint"} };
            dict.Merge( true, hint.ToGDEDict(hintKey) );
            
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
            
// The out argument is assigned whether or not hintKey is present. LoadFromSavedData then replaces
// it with GDEDataManager's result.
dict.TryGetString( hintKey, out _hint );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_hint = GDEDataManager.GetString( _key, hintKey, _hint );
        }
        
        static string hintKey = "hint";
    }
}
