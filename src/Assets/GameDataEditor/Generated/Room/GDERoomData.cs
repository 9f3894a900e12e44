/*
 * Holds one Room item with name and banner strings. It is registered with GDEDataManager on
 * construction, loaded from a dictionary and then from GDEDataManager, and saved under a "Room"
 * tag.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDERoomData : IGDEData
    {
        string _name;
        string _banner;

        public GDERoomData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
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

public string banner
{
    get { return _banner; }
    set
    {
        // banner is sent to GDEDataManager only when its content changes.
        if( _banner != value )
        {
            _banner = value;
            GDEDataManager.SetString( _key, bannerKey, _banner );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Room"} };
            dict.Merge( true, name.ToGDEDict(nameKey) );
            dict.Merge( true, banner.ToGDEDict(bannerKey) );
            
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
            
// Both out arguments are assigned whether or not the keys are present; LoadFromSavedData then
// applies GDEDataManager's results.
dict.TryGetString( nameKey, out _name );
dict.TryGetString( bannerKey, out _banner );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_name = GDEDataManager.GetString( _key, nameKey, _name );
_banner = GDEDataManager.GetString( _key, bannerKey, _banner );
        }
        
        static string nameKey = "name";
        
        static string bannerKey = "banner";
    }
}
