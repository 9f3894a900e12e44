/*
 * Holds one LevelProgression item's rewards: a mysteryReward flag, four integer amounts (soul,
 * ectoplasm, cp, heartSpirit) and two strings, charmReward and flashlightReward. Construction
 * registers the key with GDEDataManager. LoadFromDict copies dictionary values into the fields,
 * then LoadFromSavedData replaces each with GDEDataManager's result, passing the copied value
 * along. The setters send only changed values to GDEDataManager, and SaveToDict produces a
 * dictionary tagged "LevelProgression".
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDELevelProgressionData : IGDEData
    {
        /// <summary>
        /// Fields default to false, 0 and null, which is what the properties return before any
        /// load.
        /// </summary>
        bool _mysteryReward;
        int _soulReward;
        int _ectoplasmReward;
        int _cpReward;
        int _heartSpiritReward;
        string _charmReward;
        string _flashlightReward;

        public GDELevelProgressionData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public bool mysteryReward
{
    get { return _mysteryReward; }
    set
    {
        if( _mysteryReward != value )
        {
            _mysteryReward = value;
            GDEDataManager.SetBool( _key, mysteryRewardKey, _mysteryReward );
        }
    }
}

public int soulReward
{
    get { return _soulReward; }
    set
    {
        // soulReward going from 50 to 75 calls SetInt with 75; the field changes first, so the
        // call sees 75.
        if( _soulReward != value )
        {
            _soulReward = value;
            GDEDataManager.SetInt( _key, soulRewardKey, _soulReward );
        }
    }
}

public int ectoplasmReward
{
    get { return _ectoplasmReward; }
    set
    {
        if( _ectoplasmReward != value )
        {
            _ectoplasmReward = value;
            GDEDataManager.SetInt( _key, ectoplasmRewardKey, _ectoplasmReward );
        }
    }
}

public int cpReward
{
    get { return _cpReward; }
    set
    {
        if( _cpReward != value )
        {
            _cpReward = value;
            GDEDataManager.SetInt( _key, cpRewardKey, _cpReward );
        }
    }
}

public int heartSpiritReward
{
    get { return _heartSpiritReward; }
    set
    {
        if( _heartSpiritReward != value )
        {
            _heartSpiritReward = value;
            GDEDataManager.SetInt( _key, heartSpiritRewardKey, _heartSpiritReward );
        }
    }
}

public string charmReward
{
    get { return _charmReward; }
    set
    {
        if( _charmReward != value )
        {
            // String content is compared, so setting charmReward to an equal string makes no call,
            // while setting it to null from a non-null value does.
            _charmReward = value;
            GDEDataManager.SetString( _key, charmRewardKey, _charmReward );
        }
    }
}

public string flashlightReward
{
    get { return _flashlightReward; }
    set
    {
        if( _flashlightReward != value )
        {
            _flashlightReward = value;
            GDEDataManager.SetString( _key, flashlightRewardKey, _flashlightReward );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            // Entries follow the schema tag in declaration order: the flag, the four integers,
            // then the two strings.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","LevelProgression"} };
            dict.Merge( true, mysteryReward.ToGDEDict(mysteryRewardKey) );
            dict.Merge( true, soulReward.ToGDEDict(soulRewardKey) );
            dict.Merge( true, ectoplasmReward.ToGDEDict(ectoplasmRewardKey) );
            dict.Merge( true, cpReward.ToGDEDict(cpRewardKey) );
            dict.Merge( true, heartSpiritReward.ToGDEDict(heartSpiritRewardKey) );
            dict.Merge( true, charmReward.ToGDEDict(charmRewardKey) );
            dict.Merge( true, flashlightReward.ToGDEDict(flashlightRewardKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            // A null dictionary keeps the current rewards as the values handed to GDEDataManager.
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
// These are out arguments, so each of these seven fields receives whatever its TryGet call writes,
// whether or not the key is present.
dict.TryGetBool( mysteryRewardKey, out _mysteryReward );
dict.TryGetInt( soulRewardKey, out _soulReward );
dict.TryGetInt( ectoplasmRewardKey, out _ectoplasmReward );
dict.TryGetInt( cpRewardKey, out _cpReward );
dict.TryGetInt( heartSpiritRewardKey, out _heartSpiritReward );
dict.TryGetString( charmRewardKey, out _charmReward );
dict.TryGetString( flashlightRewardKey, out _flashlightReward );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
// GDEDataManager's getters supply the final values, with the field's current value as the third
// argument each time.
_mysteryReward = GDEDataManager.GetBool( _key, mysteryRewardKey, _mysteryReward );
_soulReward = GDEDataManager.GetInt( _key, soulRewardKey, _soulReward );
_ectoplasmReward = GDEDataManager.GetInt( _key, ectoplasmRewardKey, _ectoplasmReward );
_cpReward = GDEDataManager.GetInt( _key, cpRewardKey, _cpReward );
_heartSpiritReward = GDEDataManager.GetInt( _key, heartSpiritRewardKey, _heartSpiritReward );
_charmReward = GDEDataManager.GetString( _key, charmRewardKey, _charmReward );
_flashlightReward = GDEDataManager.GetString( _key, flashlightRewardKey, _flashlightReward );
        }
        
        /// <summary>
        /// Each key string serves the dictionary reads, the setters and SaveToDict alike.
        /// </summary>
        static string mysteryRewardKey = "mysteryReward";
        
        static string soulRewardKey = "soulReward";
        
        static string ectoplasmRewardKey = "ectoplasmReward";
        
        static string cpRewardKey = "cpReward";
        
        static string heartSpiritRewardKey = "heartSpiritReward";
        
        static string charmRewardKey = "charmReward";
        
        static string flashlightRewardKey = "flashlightReward";
    }
}
