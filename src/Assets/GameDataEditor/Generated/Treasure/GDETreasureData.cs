/*
 * Holds one Treasure item: nineteen flags, four integer modifiers, eighteen float modifiers and
 * multipliers, and four strings (name, description, icon, treasureType), all addressed by the item
 * key. The constructor registers that key with GDEDataManager under the schema name. LoadFromDict
 * copies dictionary values into every field and then calls LoadFromSavedData, which replaces each
 * field with GDEDataManager's result for the key, passing the copied value along. Property setters
 * forward only changed values to the typed GDEDataManager setter, and SaveToDict rebuilds a
 * dictionary tagged "Treasure" from the current fields with the same key strings.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDETreasureData : IGDEData
    {
        /// <summary>
        /// The nineteen bool flags start false, so a flag read before any load returns false.
        /// </summary>
        bool _active;
        bool _reviveOnDeath;
        bool _fullHeartsAfterRoomClear;
        bool _convertMissingHearts;
        bool _convertSoulHeartPoints;
        bool _healAll;
        bool _removeAllHearts;
        bool _poisonBody;
        bool _floorHazardImmunity;
        bool _bubbleGumShield;
        bool _slippery;
        bool _spicyFeet;
        bool _voidMolli;
        bool _zappyMolli;
        bool _summonReaper;
        bool _summonFirefly;
        bool _summonMousse;
        bool _summonBunber;
        bool _summonZeke;
        /// <summary>
        /// The integer modifiers start at 0. A negative value is stored and forwarded like any
        /// other.
        /// </summary>
        int _heartsModifier;
        int _soulHeartModifier;
        int _maxheartsModifier;
        int _bubbleGumShieldHealth;
        /// <summary>
        /// Float fields start at 0f, not 1f, so before loading every multiplier here reads as zero.
        /// </summary>
        float _heartPercentModifier;
        float _soulHeartPercentModifier;
        float _heartPercentAdditiveModifier;
        float _soulHeartPercentAdditiveModifier;
        float _invincibilityTimeMultiplier;
        float _soulValueMultiplier;
        float _speedMultiplier;
        float _chainDrainMultiplier;
        float _heartFillMultiplier;
        float _heartDrainMultiplier;
        float _fireDamageMultiplier;
        float _poisonDamageMultiplier;
        float _physicalDamageMultiplier;
        float _projectileDamageMultiplier;
        float _heartDropMultiplier;
        float _soulHeartDropMultiplier;
        float _soulDropMultiplier;
        float _soulHeartValueMultiplier;
        /// <summary>
        /// String fields start null until a load or a setter fills them.
        /// </summary>
        string _name;
        string _description;
        string _icon;
        string _treasureType;

        /// <summary>
        /// The base constructor receives the key first. The key is then registered with
        /// GDEDataManager together with this type's schema name.
        /// </summary>
        public GDETreasureData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

public bool active
{
    get { return _active; }
    set
    {
        // Setting active to true when it already is makes no SetBool call. The field is updated
        // before the call, so SetBool sees the new value.
        if( _active != value )
        {
            _active = value;
            GDEDataManager.SetBool( _key, activeKey, _active );
        }
    }
}

public bool reviveOnDeath
{
    get { return _reviveOnDeath; }
    set
    {
        // reviveOnDeath follows the same change check: false to true sends true, and true to true
        // sends nothing.
        if( _reviveOnDeath != value )
        {
            _reviveOnDeath = value;
            GDEDataManager.SetBool( _key, reviveOnDeathKey, _reviveOnDeath );
        }
    }
}

public bool fullHeartsAfterRoomClear
{
    get { return _fullHeartsAfterRoomClear; }
    set
    {
        // Writes through SetBool under fullHeartsAfterRoomClearKey, the same key LoadFromDict and
        // LoadFromSavedData read.
        if( _fullHeartsAfterRoomClear != value )
        {
            _fullHeartsAfterRoomClear = value;
            GDEDataManager.SetBool( _key, fullHeartsAfterRoomClearKey, _fullHeartsAfterRoomClear );
        }
    }
}

public bool convertMissingHearts
{
    get { return _convertMissingHearts; }
    set
    {
        // A repeated assignment of the same flag value is ignored, so GDEDataManager sees one
        // SetBool call per actual change.
        if( _convertMissingHearts != value )
        {
            _convertMissingHearts = value;
            GDEDataManager.SetBool( _key, convertMissingHeartsKey, _convertMissingHearts );
        }
    }
}

public bool convertSoulHeartPoints
{
    get { return _convertSoulHeartPoints; }
    set
    {
        // convertSoulHeartPoints is forwarded under convertSoulHeartPointsKey only when it flips.
        if( _convertSoulHeartPoints != value )
        {
            _convertSoulHeartPoints = value;
            GDEDataManager.SetBool( _key, convertSoulHeartPointsKey, _convertSoulHeartPoints );
        }
    }
}

public bool healAll
{
    get { return _healAll; }
    set
    {
        // healAll going from false to true calls SetBool with true; assigning true again calls
        // nothing.
        if( _healAll != value )
        {
            _healAll = value;
            GDEDataManager.SetBool( _key, healAllKey, _healAll );
        }
    }
}

public bool removeAllHearts
{
    get { return _removeAllHearts; }
    set
    {
        // The stored field changes before SetBool runs, so a reader of removeAllHearts during the
        // call already sees the new value.
        if( _removeAllHearts != value )
        {
            _removeAllHearts = value;
            GDEDataManager.SetBool( _key, removeAllHeartsKey, _removeAllHearts );
        }
    }
}

public bool poisonBody
{
    get { return _poisonBody; }
    set
    {
        // poisonBody is sent under poisonBodyKey, the same string SaveToDict uses as the
        // dictionary key.
        if( _poisonBody != value )
        {
            _poisonBody = value;
            GDEDataManager.SetBool( _key, poisonBodyKey, _poisonBody );
        }
    }
}

public bool floorHazardImmunity
{
    get { return _floorHazardImmunity; }
    set
    {
        // Only a flip of floorHazardImmunity reaches GDEDataManager.
        if( _floorHazardImmunity != value )
        {
            _floorHazardImmunity = value;
            GDEDataManager.SetBool( _key, floorHazardImmunityKey, _floorHazardImmunity );
        }
    }
}

public bool bubbleGumShield
{
    get { return _bubbleGumShield; }
    set
    {
        // This flag is separate from bubbleGumShieldHealth; setting one neither reads nor changes
        // the other.
        if( _bubbleGumShield != value )
        {
            _bubbleGumShield = value;
            GDEDataManager.SetBool( _key, bubbleGumShieldKey, _bubbleGumShield );
        }
    }
}

public bool slippery
{
    get { return _slippery; }
    set
    {
        // slippery writes through SetBool under slipperyKey when its value changes.
        if( _slippery != value )
        {
            _slippery = value;
            GDEDataManager.SetBool( _key, slipperyKey, _slippery );
        }
    }
}

public bool spicyFeet
{
    get { return _spicyFeet; }
    set
    {
        // spicyFeet follows the same rule: false to true sends true, and false to false sends
        // nothing.
        if( _spicyFeet != value )
        {
            _spicyFeet = value;
            GDEDataManager.SetBool( _key, spicyFeetKey, _spicyFeet );
        }
    }
}

public bool voidMolli
{
    get { return _voidMolli; }
    set
    {
        // voidMolli is forwarded under voidMolliKey only on a change.
        if( _voidMolli != value )
        {
            _voidMolli = value;
            GDEDataManager.SetBool( _key, voidMolliKey, _voidMolli );
        }
    }
}

public bool zappyMolli
{
    get { return _zappyMolli; }
    set
    {
        // zappyMolli and voidMolli are independent fields, each with its own key and its own
        // change check.
        if( _zappyMolli != value )
        {
            _zappyMolli = value;
            GDEDataManager.SetBool( _key, zappyMolliKey, _zappyMolli );
        }
    }
}

public bool summonReaper
{
    get { return _summonReaper; }
    set
    {
        // summonReaper forwards through SetBool under summonReaperKey when its value differs.
        if( _summonReaper != value )
        {
            _summonReaper = value;
            GDEDataManager.SetBool( _key, summonReaperKey, _summonReaper );
        }
    }
}

public bool summonFirefly
{
    get { return _summonFirefly; }
    set
    {
        // Assigning the value already held to summonFirefly makes no call.
        if( _summonFirefly != value )
        {
            _summonFirefly = value;
            GDEDataManager.SetBool( _key, summonFireflyKey, _summonFirefly );
        }
    }
}

public bool summonMousse
{
    get { return _summonMousse; }
    set
    {
        // summonMousse goes through the same check before SetBool.
        if( _summonMousse != value )
        {
            _summonMousse = value;
            GDEDataManager.SetBool( _key, summonMousseKey, _summonMousse );
        }
    }
}

public bool summonBunber
{
    get { return _summonBunber; }
    set
    {
        // summonBunber is sent under summonBunberKey only when it changes.
        if( _summonBunber != value )
        {
            _summonBunber = value;
            GDEDataManager.SetBool( _key, summonBunberKey, _summonBunber );
        }
    }
}

public bool summonZeke
{
    get { return _summonZeke; }
    set
    {
        // summonZeke is the last flag; its key is read in LoadFromDict and LoadFromSavedData right
        // after summonBunberKey.
        if( _summonZeke != value )
        {
            _summonZeke = value;
            GDEDataManager.SetBool( _key, summonZekeKey, _summonZeke );
        }
    }
}

public int heartsModifier
{
    get { return _heartsModifier; }
    set
    {
        // heartsModifier uses integer comparison: 0 to 2 sends 2 via SetInt, and 2 to 2 sends
        // nothing.
        if( _heartsModifier != value )
        {
            _heartsModifier = value;
            GDEDataManager.SetInt( _key, heartsModifierKey, _heartsModifier );
        }
    }
}

public int soulHeartModifier
{
    get { return _soulHeartModifier; }
    set
    {
        // soulHeartModifier from -1 to 1 calls SetInt with 1; the sign is not checked here.
        if( _soulHeartModifier != value )
        {
            _soulHeartModifier = value;
            GDEDataManager.SetInt( _key, soulHeartModifierKey, _soulHeartModifier );
        }
    }
}

public int maxheartsModifier
{
    get { return _maxheartsModifier; }
    set
    {
        // maxheartsModifier is written under maxheartsModifierKey, spelled with a lowercase h in
        // both the property and the key.
        if( _maxheartsModifier != value )
        {
            _maxheartsModifier = value;
            GDEDataManager.SetInt( _key, maxheartsModifierKey, _maxheartsModifier );
        }
    }
}

public int bubbleGumShieldHealth
{
    get { return _bubbleGumShieldHealth; }
    set
    {
        // bubbleGumShieldHealth from 3 to 0 calls SetInt with 0; no range is enforced in this
        // setter.
        if( _bubbleGumShieldHealth != value )
        {
            _bubbleGumShieldHealth = value;
            GDEDataManager.SetInt( _key, bubbleGumShieldHealthKey, _bubbleGumShieldHealth );
        }
    }
}

public float heartPercentModifier
{
    get { return _heartPercentModifier; }
    set
    {
        // Float comparison is exact: 0.5f to 0.75f calls SetFloat, while 0f to -0f does not,
        // because the two compare equal.
        if( _heartPercentModifier != value )
        {
            _heartPercentModifier = value;
            GDEDataManager.SetFloat( _key, heartPercentModifierKey, _heartPercentModifier );
        }
    }
}

public float soulHeartPercentModifier
{
    get { return _soulHeartPercentModifier; }
    set
    {
        // Assigning float.NaN here always calls SetFloat, because NaN != NaN is true.
        if( _soulHeartPercentModifier != value )
        {
            _soulHeartPercentModifier = value;
            GDEDataManager.SetFloat( _key, soulHeartPercentModifierKey, _soulHeartPercentModifier );
        }
    }
}

public float heartPercentAdditiveModifier
{
    get { return _heartPercentAdditiveModifier; }
    set
    {
        // heartPercentAdditiveModifier has its own field and key, separate from
        // heartPercentModifier; changing one leaves the other as it is.
        if( _heartPercentAdditiveModifier != value )
        {
            _heartPercentAdditiveModifier = value;
            GDEDataManager.SetFloat( _key, heartPercentAdditiveModifierKey, _heartPercentAdditiveModifier );
        }
    }
}

public float soulHeartPercentAdditiveModifier
{
    get { return _soulHeartPercentAdditiveModifier; }
    set
    {
        // Sent under soulHeartPercentAdditiveModifierKey only when the float differs.
        if( _soulHeartPercentAdditiveModifier != value )
        {
            _soulHeartPercentAdditiveModifier = value;
            GDEDataManager.SetFloat( _key, soulHeartPercentAdditiveModifierKey, _soulHeartPercentAdditiveModifier );
        }
    }
}

public float invincibilityTimeMultiplier
{
    get { return _invincibilityTimeMultiplier; }
    set
    {
        // invincibilityTimeMultiplier going from 1f to 1.5f calls SetFloat with 1.5f; setting 1.5f
        // again makes no call.
        if( _invincibilityTimeMultiplier != value )
        {
            _invincibilityTimeMultiplier = value;
            GDEDataManager.SetFloat( _key, invincibilityTimeMultiplierKey, _invincibilityTimeMultiplier );
        }
    }
}

public float soulValueMultiplier
{
    get { return _soulValueMultiplier; }
    set
    {
        // soulValueMultiplier is forwarded via SetFloat on change.
        if( _soulValueMultiplier != value )
        {
            _soulValueMultiplier = value;
            GDEDataManager.SetFloat( _key, soulValueMultiplierKey, _soulValueMultiplier );
        }
    }
}

public float speedMultiplier
{
    get { return _speedMultiplier; }
    set
    {
        // speedMultiplier 1f to 1f makes no call; 1f to 2f sends 2f.
        if( _speedMultiplier != value )
        {
            _speedMultiplier = value;
            GDEDataManager.SetFloat( _key, speedMultiplierKey, _speedMultiplier );
        }
    }
}

public float chainDrainMultiplier
{
    get { return _chainDrainMultiplier; }
    set
    {
        // chainDrainMultiplier writes under chainDrainMultiplierKey when it changes.
        if( _chainDrainMultiplier != value )
        {
            _chainDrainMultiplier = value;
            GDEDataManager.SetFloat( _key, chainDrainMultiplierKey, _chainDrainMultiplier );
        }
    }
}

public float heartFillMultiplier
{
    get { return _heartFillMultiplier; }
    set
    {
        // heartFillMultiplier and heartDrainMultiplier are separate fields with their own keys.
        if( _heartFillMultiplier != value )
        {
            _heartFillMultiplier = value;
            GDEDataManager.SetFloat( _key, heartFillMultiplierKey, _heartFillMultiplier );
        }
    }
}

public float heartDrainMultiplier
{
    get { return _heartDrainMultiplier; }
    set
    {
        // heartDrainMultiplier is forwarded only when its value changes.
        if( _heartDrainMultiplier != value )
        {
            _heartDrainMultiplier = value;
            GDEDataManager.SetFloat( _key, heartDrainMultiplierKey, _heartDrainMultiplier );
        }
    }
}

public float fireDamageMultiplier
{
    get { return _fireDamageMultiplier; }
    set
    {
        // fireDamageMultiplier is the first of four damage multipliers, each with its own change
        // check.
        if( _fireDamageMultiplier != value )
        {
            _fireDamageMultiplier = value;
            GDEDataManager.SetFloat( _key, fireDamageMultiplierKey, _fireDamageMultiplier );
        }
    }
}

public float poisonDamageMultiplier
{
    get { return _poisonDamageMultiplier; }
    set
    {
        // poisonDamageMultiplier goes to GDEDataManager under poisonDamageMultiplierKey on change.
        if( _poisonDamageMultiplier != value )
        {
            _poisonDamageMultiplier = value;
            GDEDataManager.SetFloat( _key, poisonDamageMultiplierKey, _poisonDamageMultiplier );
        }
    }
}

public float physicalDamageMultiplier
{
    get { return _physicalDamageMultiplier; }
    set
    {
        // physicalDamageMultiplier is sent via SetFloat only if it differs.
        if( _physicalDamageMultiplier != value )
        {
            _physicalDamageMultiplier = value;
            GDEDataManager.SetFloat( _key, physicalDamageMultiplierKey, _physicalDamageMultiplier );
        }
    }
}

public float projectileDamageMultiplier
{
    get { return _projectileDamageMultiplier; }
    set
    {
        // projectileDamageMultiplier is the last of the damage multipliers and uses the same exact
        // float comparison.
        if( _projectileDamageMultiplier != value )
        {
            _projectileDamageMultiplier = value;
            GDEDataManager.SetFloat( _key, projectileDamageMultiplierKey, _projectileDamageMultiplier );
        }
    }
}

public float heartDropMultiplier
{
    get { return _heartDropMultiplier; }
    set
    {
        // heartDropMultiplier is forwarded under heartDropMultiplierKey when changed.
        if( _heartDropMultiplier != value )
        {
            _heartDropMultiplier = value;
            GDEDataManager.SetFloat( _key, heartDropMultiplierKey, _heartDropMultiplier );
        }
    }
}

public float soulHeartDropMultiplier
{
    get { return _soulHeartDropMultiplier; }
    set
    {
        // soulHeartDropMultiplier is kept apart from soulDropMultiplier by its own key.
        if( _soulHeartDropMultiplier != value )
        {
            _soulHeartDropMultiplier = value;
            GDEDataManager.SetFloat( _key, soulHeartDropMultiplierKey, _soulHeartDropMultiplier );
        }
    }
}

public float soulDropMultiplier
{
    get { return _soulDropMultiplier; }
    set
    {
        // soulDropMultiplier 0f to 0.5f sends 0.5f; repeating 0.5f sends nothing.
        if( _soulDropMultiplier != value )
        {
            _soulDropMultiplier = value;
            GDEDataManager.SetFloat( _key, soulDropMultiplierKey, _soulDropMultiplier );
        }
    }
}

public float soulHeartValueMultiplier
{
    get { return _soulHeartValueMultiplier; }
    set
    {
        // soulHeartValueMultiplier is the last float; its key is also the last float key read
        // during loading.
        if( _soulHeartValueMultiplier != value )
        {
            _soulHeartValueMultiplier = value;
            GDEDataManager.SetFloat( _key, soulHeartValueMultiplierKey, _soulHeartValueMultiplier );
        }
    }
}

public string name
{
    get { return _name; }
    set
    {
        // name is compared by content: an equal string skips SetString, while null against a
        // non-null string counts as a change.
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
        // description goes to SetString under descriptionKey when its content differs.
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
        // icon is stored as a string and forwarded only on a content change.
        if( _icon != value )
        {
            _icon = value;
            GDEDataManager.SetString( _key, iconKey, _icon );
        }
    }
}

public string treasureType
{
    get { return _treasureType; }
    set
    {
        // treasureType is the last field written by SaveToDict and read by both load methods.
        if( _treasureType != value )
        {
            _treasureType = value;
            GDEDataManager.SetString( _key, treasureTypeKey, _treasureType );
        }
    }
}

        public override Dictionary<string,object> SaveToDict()
        {
            // The "Treasure" tag goes in first, then one entry per field in declaration order.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","Treasure"} };
            // Flag entries come first, from active through summonZeke.
            dict.Merge( true, active.ToGDEDict(activeKey) );
            dict.Merge( true, reviveOnDeath.ToGDEDict(reviveOnDeathKey) );
            dict.Merge( true, fullHeartsAfterRoomClear.ToGDEDict(fullHeartsAfterRoomClearKey) );
            dict.Merge( true, convertMissingHearts.ToGDEDict(convertMissingHeartsKey) );
            dict.Merge( true, convertSoulHeartPoints.ToGDEDict(convertSoulHeartPointsKey) );
            dict.Merge( true, healAll.ToGDEDict(healAllKey) );
            dict.Merge( true, removeAllHearts.ToGDEDict(removeAllHeartsKey) );
            dict.Merge( true, poisonBody.ToGDEDict(poisonBodyKey) );
            dict.Merge( true, floorHazardImmunity.ToGDEDict(floorHazardImmunityKey) );
            dict.Merge( true, bubbleGumShield.ToGDEDict(bubbleGumShieldKey) );
            dict.Merge( true, slippery.ToGDEDict(slipperyKey) );
            dict.Merge( true, spicyFeet.ToGDEDict(spicyFeetKey) );
            dict.Merge( true, voidMolli.ToGDEDict(voidMolliKey) );
            dict.Merge( true, zappyMolli.ToGDEDict(zappyMolliKey) );
            dict.Merge( true, summonReaper.ToGDEDict(summonReaperKey) );
            dict.Merge( true, summonFirefly.ToGDEDict(summonFireflyKey) );
            dict.Merge( true, summonMousse.ToGDEDict(summonMousseKey) );
            dict.Merge( true, summonBunber.ToGDEDict(summonBunberKey) );
            dict.Merge( true, summonZeke.ToGDEDict(summonZekeKey) );
            // Integer entries follow the flags, starting with heartsModifier.
            dict.Merge( true, heartsModifier.ToGDEDict(heartsModifierKey) );
            dict.Merge( true, soulHeartModifier.ToGDEDict(soulHeartModifierKey) );
            dict.Merge( true, maxheartsModifier.ToGDEDict(maxheartsModifierKey) );
            dict.Merge( true, bubbleGumShieldHealth.ToGDEDict(bubbleGumShieldHealthKey) );
            // Float entries follow the integers, from heartPercentModifier to
            // soulHeartValueMultiplier.
            dict.Merge( true, heartPercentModifier.ToGDEDict(heartPercentModifierKey) );
            dict.Merge( true, soulHeartPercentModifier.ToGDEDict(soulHeartPercentModifierKey) );
            dict.Merge( true, heartPercentAdditiveModifier.ToGDEDict(heartPercentAdditiveModifierKey) );
            dict.Merge( true, soulHeartPercentAdditiveModifier.ToGDEDict(soulHeartPercentAdditiveModifierKey) );
            dict.Merge( true, invincibilityTimeMultiplier.ToGDEDict(invincibilityTimeMultiplierKey) );
            dict.Merge( true, soulValueMultiplier.ToGDEDict(soulValueMultiplierKey) );
            dict.Merge( true, speedMultiplier.ToGDEDict(speedMultiplierKey) );
            dict.Merge( true, chainDrainMultiplier.ToGDEDict(chainDrainMultiplierKey) );
            dict.Merge( true, heartFillMultiplier.ToGDEDict(heartFillMultiplierKey) );
            dict.Merge( true, heartDrainMultiplier.ToGDEDict(heartDrainMultiplierKey) );
            dict.Merge( true, fireDamageMultiplier.ToGDEDict(fireDamageMultiplierKey) );
            dict.Merge( true, poisonDamageMultiplier.ToGDEDict(poisonDamageMultiplierKey) );
            dict.Merge( true, physicalDamageMultiplier.ToGDEDict(physicalDamageMultiplierKey) );
            dict.Merge( true, projectileDamageMultiplier.ToGDEDict(projectileDamageMultiplierKey) );
            dict.Merge( true, heartDropMultiplier.ToGDEDict(heartDropMultiplierKey) );
            dict.Merge( true, soulHeartDropMultiplier.ToGDEDict(soulHeartDropMultiplierKey) );
            dict.Merge( true, soulDropMultiplier.ToGDEDict(soulDropMultiplierKey) );
            dict.Merge( true, soulHeartValueMultiplier.ToGDEDict(soulHeartValueMultiplierKey) );
            // The four string entries close the dictionary.
            dict.Merge( true, name.ToGDEDict(nameKey) );
            dict.Merge( true, description.ToGDEDict(descriptionKey) );
            dict.Merge( true, icon.ToGDEDict(iconKey) );
            dict.Merge( true, treasureType.ToGDEDict(treasureTypeKey) );
            
            return dict;
        }

        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            _key = dataKey;
            
            // With no dictionary, the current fields are what GDEDataManager's getters receive.
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
// The flags are out arguments, so each is assigned by its TryGetBool call whether or not its key
// is present.
dict.TryGetBool( activeKey, out _active );
dict.TryGetBool( reviveOnDeathKey, out _reviveOnDeath );
dict.TryGetBool( fullHeartsAfterRoomClearKey, out _fullHeartsAfterRoomClear );
dict.TryGetBool( convertMissingHeartsKey, out _convertMissingHearts );
dict.TryGetBool( convertSoulHeartPointsKey, out _convertSoulHeartPoints );
dict.TryGetBool( healAllKey, out _healAll );
dict.TryGetBool( removeAllHeartsKey, out _removeAllHearts );
dict.TryGetBool( poisonBodyKey, out _poisonBody );
dict.TryGetBool( floorHazardImmunityKey, out _floorHazardImmunity );
dict.TryGetBool( bubbleGumShieldKey, out _bubbleGumShield );
dict.TryGetBool( slipperyKey, out _slippery );
dict.TryGetBool( spicyFeetKey, out _spicyFeet );
dict.TryGetBool( voidMolliKey, out _voidMolli );
dict.TryGetBool( zappyMolliKey, out _zappyMolli );
dict.TryGetBool( summonReaperKey, out _summonReaper );
dict.TryGetBool( summonFireflyKey, out _summonFirefly );
dict.TryGetBool( summonMousseKey, out _summonMousse );
dict.TryGetBool( summonBunberKey, out _summonBunber );
dict.TryGetBool( summonZekeKey, out _summonZeke );
// The integers use TryGetInt with the same out-argument rule.
dict.TryGetInt( heartsModifierKey, out _heartsModifier );
dict.TryGetInt( soulHeartModifierKey, out _soulHeartModifier );
dict.TryGetInt( maxheartsModifierKey, out _maxheartsModifier );
dict.TryGetInt( bubbleGumShieldHealthKey, out _bubbleGumShieldHealth );
// The floats use TryGetFloat; a missing key still leaves the field with whatever the call writes.
dict.TryGetFloat( heartPercentModifierKey, out _heartPercentModifier );
dict.TryGetFloat( soulHeartPercentModifierKey, out _soulHeartPercentModifier );
dict.TryGetFloat( heartPercentAdditiveModifierKey, out _heartPercentAdditiveModifier );
dict.TryGetFloat( soulHeartPercentAdditiveModifierKey, out _soulHeartPercentAdditiveModifier );
dict.TryGetFloat( invincibilityTimeMultiplierKey, out _invincibilityTimeMultiplier );
dict.TryGetFloat( soulValueMultiplierKey, out _soulValueMultiplier );
dict.TryGetFloat( speedMultiplierKey, out _speedMultiplier );
dict.TryGetFloat( chainDrainMultiplierKey, out _chainDrainMultiplier );
dict.TryGetFloat( heartFillMultiplierKey, out _heartFillMultiplier );
dict.TryGetFloat( heartDrainMultiplierKey, out _heartDrainMultiplier );
dict.TryGetFloat( fireDamageMultiplierKey, out _fireDamageMultiplier );
dict.TryGetFloat( poisonDamageMultiplierKey, out _poisonDamageMultiplier );
dict.TryGetFloat( physicalDamageMultiplierKey, out _physicalDamageMultiplier );
dict.TryGetFloat( projectileDamageMultiplierKey, out _projectileDamageMultiplier );
dict.TryGetFloat( heartDropMultiplierKey, out _heartDropMultiplier );
dict.TryGetFloat( soulHeartDropMultiplierKey, out _soulHeartDropMultiplier );
dict.TryGetFloat( soulDropMultiplierKey, out _soulDropMultiplier );
dict.TryGetFloat( soulHeartValueMultiplierKey, out _soulHeartValueMultiplier );
// The strings are read last, matching the order in SaveToDict.
dict.TryGetString( nameKey, out _name );
dict.TryGetString( descriptionKey, out _description );
dict.TryGetString( iconKey, out _icon );
dict.TryGetString( treasureTypeKey, out _treasureType );
            // Called after every dictionary read so that GDEDataManager receives those values and
            // its results become final.
            LoadFromSavedData( dataKey );
        
        }
        
        public override void LoadFromSavedData( string dataKey )
        {
            // Sets the key itself, because this method can be called without going through
            // LoadFromDict.
            _key = dataKey;
            
// Each flag is replaced by GetBool's result for this key, with the current flag as the third
// argument.
_active = GDEDataManager.GetBool( _key, activeKey, _active );
_reviveOnDeath = GDEDataManager.GetBool( _key, reviveOnDeathKey, _reviveOnDeath );
_fullHeartsAfterRoomClear = GDEDataManager.GetBool( _key, fullHeartsAfterRoomClearKey, _fullHeartsAfterRoomClear );
_convertMissingHearts = GDEDataManager.GetBool( _key, convertMissingHeartsKey, _convertMissingHearts );
_convertSoulHeartPoints = GDEDataManager.GetBool( _key, convertSoulHeartPointsKey, _convertSoulHeartPoints );
_healAll = GDEDataManager.GetBool( _key, healAllKey, _healAll );
_removeAllHearts = GDEDataManager.GetBool( _key, removeAllHeartsKey, _removeAllHearts );
_poisonBody = GDEDataManager.GetBool( _key, poisonBodyKey, _poisonBody );
_floorHazardImmunity = GDEDataManager.GetBool( _key, floorHazardImmunityKey, _floorHazardImmunity );
_bubbleGumShield = GDEDataManager.GetBool( _key, bubbleGumShieldKey, _bubbleGumShield );
_slippery = GDEDataManager.GetBool( _key, slipperyKey, _slippery );
_spicyFeet = GDEDataManager.GetBool( _key, spicyFeetKey, _spicyFeet );
_voidMolli = GDEDataManager.GetBool( _key, voidMolliKey, _voidMolli );
_zappyMolli = GDEDataManager.GetBool( _key, zappyMolliKey, _zappyMolli );
_summonReaper = GDEDataManager.GetBool( _key, summonReaperKey, _summonReaper );
_summonFirefly = GDEDataManager.GetBool( _key, summonFireflyKey, _summonFirefly );
_summonMousse = GDEDataManager.GetBool( _key, summonMousseKey, _summonMousse );
_summonBunber = GDEDataManager.GetBool( _key, summonBunberKey, _summonBunber );
_summonZeke = GDEDataManager.GetBool( _key, summonZekeKey, _summonZeke );
// The integer modifiers are replaced through GetInt.
_heartsModifier = GDEDataManager.GetInt( _key, heartsModifierKey, _heartsModifier );
_soulHeartModifier = GDEDataManager.GetInt( _key, soulHeartModifierKey, _soulHeartModifier );
_maxheartsModifier = GDEDataManager.GetInt( _key, maxheartsModifierKey, _maxheartsModifier );
_bubbleGumShieldHealth = GDEDataManager.GetInt( _key, bubbleGumShieldHealthKey, _bubbleGumShieldHealth );
// The float fields are replaced through GetFloat.
_heartPercentModifier = GDEDataManager.GetFloat( _key, heartPercentModifierKey, _heartPercentModifier );
_soulHeartPercentModifier = GDEDataManager.GetFloat( _key, soulHeartPercentModifierKey, _soulHeartPercentModifier );
_heartPercentAdditiveModifier = GDEDataManager.GetFloat( _key, heartPercentAdditiveModifierKey, _heartPercentAdditiveModifier );
_soulHeartPercentAdditiveModifier = GDEDataManager.GetFloat( _key, soulHeartPercentAdditiveModifierKey, _soulHeartPercentAdditiveModifier );
_invincibilityTimeMultiplier = GDEDataManager.GetFloat( _key, invincibilityTimeMultiplierKey, _invincibilityTimeMultiplier );
_soulValueMultiplier = GDEDataManager.GetFloat( _key, soulValueMultiplierKey, _soulValueMultiplier );
_speedMultiplier = GDEDataManager.GetFloat( _key, speedMultiplierKey, _speedMultiplier );
_chainDrainMultiplier = GDEDataManager.GetFloat( _key, chainDrainMultiplierKey, _chainDrainMultiplier );
_heartFillMultiplier = GDEDataManager.GetFloat( _key, heartFillMultiplierKey, _heartFillMultiplier );
_heartDrainMultiplier = GDEDataManager.GetFloat( _key, heartDrainMultiplierKey, _heartDrainMultiplier );
_fireDamageMultiplier = GDEDataManager.GetFloat( _key, fireDamageMultiplierKey, _fireDamageMultiplier );
_poisonDamageMultiplier = GDEDataManager.GetFloat( _key, poisonDamageMultiplierKey, _poisonDamageMultiplier );
_physicalDamageMultiplier = GDEDataManager.GetFloat( _key, physicalDamageMultiplierKey, _physicalDamageMultiplier );
_projectileDamageMultiplier = GDEDataManager.GetFloat( _key, projectileDamageMultiplierKey, _projectileDamageMultiplier );
_heartDropMultiplier = GDEDataManager.GetFloat( _key, heartDropMultiplierKey, _heartDropMultiplier );
_soulHeartDropMultiplier = GDEDataManager.GetFloat( _key, soulHeartDropMultiplierKey, _soulHeartDropMultiplier );
_soulDropMultiplier = GDEDataManager.GetFloat( _key, soulDropMultiplierKey, _soulDropMultiplier );
_soulHeartValueMultiplier = GDEDataManager.GetFloat( _key, soulHeartValueMultiplierKey, _soulHeartValueMultiplier );
// The strings are replaced through GetString last.
_name = GDEDataManager.GetString( _key, nameKey, _name );
_description = GDEDataManager.GetString( _key, descriptionKey, _description );
_icon = GDEDataManager.GetString( _key, iconKey, _icon );
_treasureType = GDEDataManager.GetString( _key, treasureTypeKey, _treasureType );
        }
        
        /// <summary>
        /// Each key string is used by its setter, by both load methods and by SaveToDict, so
        /// renaming one renames the field in all four places.
        /// </summary>
        static string activeKey = "active";
        
        static string reviveOnDeathKey = "reviveOnDeath";
        
        static string fullHeartsAfterRoomClearKey = "fullHeartsAfterRoomClear";
        
        static string convertMissingHeartsKey = "convertMissingHearts";
        
        static string convertSoulHeartPointsKey = "convertSoulHeartPoints";
        
        static string healAllKey = "healAll";
        
        static string removeAllHeartsKey = "removeAllHearts";
        
        static string poisonBodyKey = "poisonBody";
        
        static string floorHazardImmunityKey = "floorHazardImmunity";
        
        static string bubbleGumShieldKey = "bubbleGumShield";
        
        static string slipperyKey = "slippery";
        
        static string spicyFeetKey = "spicyFeet";
        
        static string voidMolliKey = "voidMolli";
        
        static string zappyMolliKey = "zappyMolli";
        
        static string summonReaperKey = "summonReaper";
        
        static string summonFireflyKey = "summonFirefly";
        
        static string summonMousseKey = "summonMousse";
        
        static string summonBunberKey = "summonBunber";
        
        static string summonZekeKey = "summonZeke";
        
        /// <summary>
        /// Integer key strings begin here.
        /// </summary>
        static string heartsModifierKey = "heartsModifier";
        
        static string soulHeartModifierKey = "soulHeartModifier";
        
        static string maxheartsModifierKey = "maxheartsModifier";
        
        static string bubbleGumShieldHealthKey = "bubbleGumShieldHealth";
        
        /// <summary>
        /// Float key strings begin here.
        /// </summary>
        static string heartPercentModifierKey = "heartPercentModifier";
        
        static string soulHeartPercentModifierKey = "soulHeartPercentModifier";
        
        static string heartPercentAdditiveModifierKey = "heartPercentAdditiveModifier";
        
        static string soulHeartPercentAdditiveModifierKey = "soulHeartPercentAdditiveModifier";
        
        static string invincibilityTimeMultiplierKey = "invincibilityTimeMultiplier";
        
        static string soulValueMultiplierKey = "soulValueMultiplier";
        
        static string speedMultiplierKey = "speedMultiplier";
        
        static string chainDrainMultiplierKey = "chainDrainMultiplier";
        
        static string heartFillMultiplierKey = "heartFillMultiplier";
        
        static string heartDrainMultiplierKey = "heartDrainMultiplier";
        
        static string fireDamageMultiplierKey = "fireDamageMultiplier";
        
        static string poisonDamageMultiplierKey = "poisonDamageMultiplier";
        
        static string physicalDamageMultiplierKey = "physicalDamageMultiplier";
        
        static string projectileDamageMultiplierKey = "projectileDamageMultiplier";
        
        static string heartDropMultiplierKey = "heartDropMultiplier";
        
        static string soulHeartDropMultiplierKey = "soulHeartDropMultiplier";
        
        static string soulDropMultiplierKey = "soulDropMultiplier";
        
        static string soulHeartValueMultiplierKey = "soulHeartValueMultiplier";
        
        /// <summary>
        /// String key strings begin here.
        /// </summary>
        static string nameKey = "name";
        
        static string descriptionKey = "description";
        
        static string iconKey = "icon";
        
        static string treasureTypeKey = "treasureType";
    }
}
