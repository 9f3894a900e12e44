/*
 * Holds one FlashlightUpgrades item: an integer charmSlots and two description strings, keyed by
 * the item key. It registers with GDEDataManager when constructed, loads from a dictionary and
 * then from GDEDataManager, and forwards changed values through its setters.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEFlashlightUpgradesData : IGDEData
    {
        int _charmSlots;
        string _description;
        string _upgradeDescription;

        public GDEFlashlightUpgradesData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public int charmSlots
{
    get { return _charmSlots; }
    set
    {
        // charmSlots going from 2 to 3 calls SetInt with 3; assigning 3 again makes no call.
        if( _charmSlots != value )
        {
            _charmSlots = value;
            GDEDataManager.SetInt( _key, charmSlotsKey, _charmSlots );
        }
    }
}

public string description
{
    get { return _description; }
    set
    {
        if( _description != value )
        {
            _description = value;
            GDEDataManager.SetString( _key, descriptionKey, _description );
        }
    }
}

public string upgradeDescription
{
    get { return _upgradeDescription; }
    set
    {
        if( _upgradeDescription != value )
        {
            _upgradeDescription = value;
            GDEDataManager.SetString( _key, upgradeDescriptionKey, _upgradeDescription );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            // The tag string here is "FlashlightUpgrades", and the three field entries follow it.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","FlashlightUpgrades"} };
            dict.Merge( true, charmSlots.ToGDEDict(charmSlotsKey) );
            dict.Merge( true, description.ToGDEDict(descriptionKey) );
            dict.Merge( true, upgradeDescription.ToGDEDict(upgradeDescriptionKey) );
            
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
            
// These out calls write all three fields whether or not each key is present. LoadFromSavedData
// then gives GDEDataManager the last word.
dict.TryGetInt( charmSlotsKey, out _charmSlots );
dict.TryGetString( descriptionKey, out _description );
dict.TryGetString( upgradeDescriptionKey, out _upgradeDescription );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_charmSlots = GDEDataManager.GetInt( _key, charmSlotsKey, _charmSlots );
_description = GDEDataManager.GetString( _key, descriptionKey, _description );
_upgradeDescription = GDEDataManager.GetString( _key, upgradeDescriptionKey, _upgradeDescription );
        }
        
        static string charmSlotsKey = "charmSlots";
        
        static string descriptionKey = "description";
        
        static string upgradeDescriptionKey = "upgradeDescription";
    }
}
