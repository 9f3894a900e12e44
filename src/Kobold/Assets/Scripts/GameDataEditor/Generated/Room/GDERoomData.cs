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

        public GDERoomData ShallowClone()
        {
            var schemaKey = System.Guid.NewGuid().ToString();
            
            return new GDERoomData( schemaKey ) { name = this.name, banner = this.banner };
        }
        
        public GDERoomData DeepClone()
        {
            var c = ShallowClone();
            
            return c;
        }

public void Reset_name()
{
    GDEDataManager.ResetToDefault( _key, nameKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetString( nameKey, out _name );
}
public void Reset_banner()
{
    GDEDataManager.ResetToDefault( _key, bannerKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetString( bannerKey, out _banner );
}

        public void ResetAll()
        {
            GDEDataManager.ResetToDefault( _key, nameKey );
            GDEDataManager.ResetToDefault( _key, bannerKey );
            
            Dictionary<string,object> data;
            GDEDataManager.Get( _key, out data );
            
            LoadFromDict( _key, data );
        }
        
        static string nameKey = "name";
        
        static string bannerKey = "banner";
    }
}
