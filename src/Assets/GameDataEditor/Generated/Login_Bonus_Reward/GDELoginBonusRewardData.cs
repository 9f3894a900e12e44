/*
 * Holds one LoginBonusReward item: soul and ectoplasm reward amounts and a tier string. It
 * registers with GDEDataManager on construction, loads from a dictionary and then from
 * GDEDataManager, forwards changed values from its setters and saves under a "LoginBonusReward"
 * tag.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDELoginBonusRewardData : IGDEData
    {
        int _soulReward;
        int _ectoplasmReward;
        string _tier;

        public GDELoginBonusRewardData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public int soulReward
{
    get { return _soulReward; }
    set
    {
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
        // ectoplasmReward going from 0 to 20 sends 20 via SetInt; repeating 20 sends nothing.
        if( _ectoplasmReward != value )
        {
            _ectoplasmReward = value;
            GDEDataManager.SetInt( _key, ectoplasmRewardKey, _ectoplasmReward );
        }
    }
}

public string tier
{
    get { return _tier; }
    set
    {
        // tier is compared by content, so an equal string never reaches SetString.
        if( _tier != value )
        {
            _tier = value;
            GDEDataManager.SetString( _key, tierKey, _tier );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            var dict = new Dictionary<string,object>() { {"_gdeSchema","LoginBonusReward"} };
            dict.Merge( true, soulReward.ToGDEDict(soulRewardKey) );
            dict.Merge( true, ectoplasmReward.ToGDEDict(ectoplasmRewardKey) );
            dict.Merge( true, tier.ToGDEDict(tierKey) );
            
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
            
// These out calls assign all three fields whether or not each key is present, before
// GDEDataManager's values replace them.
dict.TryGetInt( soulRewardKey, out _soulReward );
dict.TryGetInt( ectoplasmRewardKey, out _ectoplasmReward );
dict.TryGetString( tierKey, out _tier );
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
            
_soulReward = GDEDataManager.GetInt( _key, soulRewardKey, _soulReward );
_ectoplasmReward = GDEDataManager.GetInt( _key, ectoplasmRewardKey, _ectoplasmReward );
_tier = GDEDataManager.GetString( _key, tierKey, _tier );
        }
        
        /// <summary>
        /// The key strings are shared by loading, the setters and SaveToDict.
        /// </summary>
        static string soulRewardKey = "soulReward";
        
        static string ectoplasmRewardKey = "ectoplasmReward";
        
        static string tierKey = "tier";
    }
}
