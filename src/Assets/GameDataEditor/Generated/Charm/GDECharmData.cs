/*
 * Holds one Charm item: two flags (active, hidden), two integers (cp, price) and five strings, all
 * addressed through the item key. Construction registers the key with GDEDataManager under the
 * schema name. Loading runs in two steps: LoadFromDict copies values from a dictionary, then
 * LoadFromSavedData replaces every field with what GDEDataManager returns for this key, passing
 * the dictionary value along. After loading, each property setter forwards a changed value to
 * GDEDataManager, and SaveToDict rebuilds a dictionary tagged "Charm" from the current fields.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDECharmData : IGDEData
    {
        /// <summary>
        /// Backing fields start at false, 0 and null until a load method or a setter fills them.
        /// Reads through the properties see those defaults before any load.
        /// </summary>
        bool _active;
        bool _hidden;
        int _cp;
        int _price;
        string _name;
        string _description;
        string _icon;
        string _rarity;
        string _unlockCondition;

        public GDECharmData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public bool active
{
    get { return _active; }
    set
    {
        // Only a real change reaches GDEDataManager: setting active to true while it is already
        // true makes no SetBool call. The field is updated before the call, so SetBool receives
        // the new value.
        if( _active != value )
        {
            _active = value;
            GDEDataManager.SetBool( _key, activeKey, _active );
        }
    }
}

public bool hidden
{
    get { return _hidden; }
    set
    {
        if( _hidden != value )
        {
            _hidden = value;
            GDEDataManager.SetBool( _key, hiddenKey, _hidden );
        }
    }
}

public int cp
{
    get { return _cp; }
    set
    {
        // Integer comparison: changing cp from 3 to 5 calls SetInt with 5, and setting 5 again
        // does nothing.
        if( _cp != value )
        {
            _cp = value;
            GDEDataManager.SetInt( _key, cpKey, _cp );
        }
    }
}

public int price
{
    get { return _price; }
    set
    {
        if( _price != value )
        {
            _price = value;
            GDEDataManager.SetInt( _key, priceKey, _price );
        }
    }
}

public string name
{
    get { return _name; }
    set
    {
        // name is compared by content, so reassigning an equal string leaves GDEDataManager
        // untouched.
        if( _name != value )
        {
            _name = value;
            GDEDataManager.SetString( _key, nameKey, _name );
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

public string icon
{
    get { return _icon; }
    set
    {
        if( _icon != value )
        {
            _icon = value;
            GDEDataManager.SetString( _key, iconKey, _icon );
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

public string unlockCondition
{
    get { return _unlockCondition; }
    set
    {
        if( _unlockCondition != value )
        {
            _unlockCondition = value;
            GDEDataManager.SetString( _key, unlockConditionKey, _unlockCondition );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            // The schema tag "Charm" is the first entry. The nine field entries follow in
            // declaration order, each produced by ToGDEDict under the same key string used for
            // loading.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Charm"} };
            dict.Merge( true, active.ToGDEDict(activeKey) );
            dict.Merge( true, hidden.ToGDEDict(hiddenKey) );
            dict.Merge( true, cp.ToGDEDict(cpKey) );
            dict.Merge( true, price.ToGDEDict(priceKey) );
            dict.Merge( true, name.ToGDEDict(nameKey) );
            dict.Merge( true, description.ToGDEDict(descriptionKey) );
            dict.Merge( true, icon.ToGDEDict(iconKey) );
            dict.Merge( true, rarity.ToGDEDict(rarityKey) );
            dict.Merge( true, unlockCondition.ToGDEDict(unlockConditionKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            // With no dictionary, the fields keep their current values, and only GDEDataManager's
            // results are applied.
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
// These nine fields are out arguments, so each is overwritten by whatever its TryGet call writes,
// whether or not the key is present. No earlier value can be carried through these lines.
dict.TryGetBool( activeKey, out _active );
dict.TryGetBool( hiddenKey, out _hidden );
dict.TryGetInt( cpKey, out _cp );
dict.TryGetInt( priceKey, out _price );
dict.TryGetString( nameKey, out _name );
dict.TryGetString( descriptionKey, out _description );
dict.TryGetString( iconKey, out _icon );
dict.TryGetString( rarityKey, out _rarity );
dict.TryGetString( unlockConditionKey, out _unlockCondition );
            // Runs after the dictionary reads so that the values just read are what gets passed to
            // GDEDataManager's getters.
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
// Each getter is given the item key, the field's key string and the field's current value, and its
// return value replaces the field.
_active = GDEDataManager.GetBool( _key, activeKey, _active );
_hidden = GDEDataManager.GetBool( _key, hiddenKey, _hidden );
_cp = GDEDataManager.GetInt( _key, cpKey, _cp );
_price = GDEDataManager.GetInt( _key, priceKey, _price );
_name = GDEDataManager.GetString( _key, nameKey, _name );
_description = GDEDataManager.GetString( _key, descriptionKey, _description );
_icon = GDEDataManager.GetString( _key, iconKey, _icon );
_rarity = GDEDataManager.GetString( _key, rarityKey, _rarity );
_unlockCondition = GDEDataManager.GetString( _key, unlockConditionKey, _unlockCondition );
        }
        
        /// <summary>
        /// Key strings are shared by the dictionary reads, the GDEDataManager calls and SaveToDict,
        /// so changing one renames the field in all three places.
        /// </summary>
        static string activeKey = "active";
        
        static string hiddenKey = "hidden";
        
        static string cpKey = "cp";
        
        static string priceKey = "price";
        
        static string nameKey = "name";
        
        static string descriptionKey = "description";
        
        static string iconKey = "icon";
        
        static string rarityKey = "rarity";
        
        static string unlockConditionKey = "unlockCondition";
    }
}
