/*
 * Holds one CharmUpgrades record of 51 typed values: 20 bools, 10 ints, 20 floats and one string.
 * Each value lives in a private field and is mirrored into GDEDataManager under this item's _key
 * plus a per-field key string. Reads come straight from the fields, and a setter writes to its
 * field and then to GDEDataManager only when the value changes. LoadFromDict fills the fields from
 * a dictionary and then passes them through LoadFromSavedData, while SaveToDict builds a new
 * dictionary tagged with the schema name. The Reset methods call GDEDataManager.ResetToDefault and
 * reread fields, and ShallowClone copies every value into a new instance with a fresh key.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// Derives from IGDEData, which supplies _key and the virtual members overridden below; the
    /// base(key) call in the constructor shows it is a class. Building an instance loads nothing,
    /// so every field holds its C# default (false, 0, 0f or null) until LoadFromDict,
    /// LoadFromSavedData, a Reset method or a setter changes it.
    /// </summary>
    public class GDECharmUpgradesData : IGDEData
    {
        /// <summary>
        /// Backing fields for the twenty bool values. The getters read them directly, and
        /// LoadFromDict, LoadFromSavedData and the Reset methods also write them directly. Those
        /// writes bypass the setters, so loading or resetting never sends anything back through
        /// GDEDataManager.SetBool.
        /// </summary>
        bool _healAfterRoom;
        bool _reviveOnDeath;
        bool _fireProof;
        bool _poisonProof;
        bool _slippery;
        bool _poisonBody;
        bool _bubbleGumShield;
        bool _candiesEnabled;
        bool _cursesEnabled;
        bool _sugarBombGauge;
        bool _candyBurstGauge;
        bool _ectoMeter;
        bool _soulMeter;
        bool _flashlightDestroysProjectiles;
        bool _gooberSpawn;
        bool _boobatSpawn;
        bool _talvanixSpawn;
        bool _hopscotchSpawn;
        bool _valroVelSpawn;
        bool _goldenValroVelSpawn;
        /// <summary>
        /// Backing fields for the ten int values, listed in the same order SaveToDict, LoadFromDict
        /// and LoadFromSavedData use. Nothing in this class bounds them, so zero or a negative
        /// number is stored and saved exactly as given.
        /// </summary>
        int _heartsModifier;
        int _soulHeartModifier;
        int _healAfterRoomAmount;
        int _bubbleGumShieldHealth;
        int _soulRemovalAfterRoom;
        int _soulGainFromEating;
        int _dropEmberStepCount;
        int _enemyDestroyCount;
        int _ectoplasmNumber;
        int _soulNumber;
        /// <summary>
        /// Backing fields for the twenty float values. The names mention multipliers, percents and
        /// a distance, but no range is enforced anywhere in this class. A value such as -1f or 0f
        /// is accepted by its setter and written out unchanged.
        /// </summary>
        float _heartDropMultiplier;
        float _soulHeartDropMultiplier;
        float _soulDropMultiplier;
        float _ectoplasmDropMultiplier;
        float _invincibilityTimeMultiplier;
        float _chainDrainMultiplier;
        float _heartDrainMultiplier;
        float _fireDamageMultiplier;
        float _poisonDamageMultiplier;
        float _physicalDamageMultiplier;
        float _projectileDamageMultiplier;
        float _speedMultiplier;
        float _bossHealthMultiplier;
        float _candiesPercent;
        float _cursesPercent;
        float _xpPercentBonus;
        float _heartCollectedMultiplier;
        float _noDamagePercentChance;
        float _magnetAttractDistance;
        float _soulFinalMultiplier;
        /// <summary>
        /// The only reference-type field. It is null until a load, a Reset or the setter assigns
        /// it, so code that reads charmId from a freshly built instance must expect null.
        /// </summary>
        string _charmId;

        /// <summary>
        /// Passes the key to the base class and then registers that key with GDEDataManager under
        /// this schema's name. Registration happens inside the constructor, so in ShallowClone the
        /// object initializer's setters only run after the new key is already registered. Each
        /// call, including every clone, adds one registration.
        /// </summary>
        public GDECharmUpgradesData(string key)
            : base(key)
        {
            GDEDataManager.RegisterItem( this.SchemaName(), key );
        }

/// <summary>
/// Every property follows the same pattern: the getter returns the backing field, and the setter
/// stores and forwards only a changed value. For a bool, assigning true twice in a row reaches
/// GDEDataManager.SetBool once, and assigning false afterwards reaches it again.
/// </summary>
public bool healAfterRoom
{
    get { return _healAfterRoom; }
    set
    {
        // This inequality guard skips the GDEDataManager call when nothing changes. Repeated
        // assignments of the same value therefore leave the stored data untouched.
        if( _healAfterRoom != value )
        {
            _healAfterRoom = value;
            // The field is updated before this call, so SetBool receives the new value. It goes
            // with this item's _key and the field key, the same pair that LoadFromSavedData and
            // Reset_healAfterRoom later use to read it back.
            GDEDataManager.SetBool( _key, healAfterRoomKey, _healAfterRoom );
        }
    }
}

public bool reviveOnDeath
{
    get { return _reviveOnDeath; }
    set
    {
        if( _reviveOnDeath != value )
        {
            _reviveOnDeath = value;
            GDEDataManager.SetBool( _key, reviveOnDeathKey, _reviveOnDeath );
        }
    }
}

public bool fireProof
{
    get { return _fireProof; }
    set
    {
        if( _fireProof != value )
        {
            _fireProof = value;
            GDEDataManager.SetBool( _key, fireProofKey, _fireProof );
        }
    }
}

public bool poisonProof
{
    get { return _poisonProof; }
    set
    {
        if( _poisonProof != value )
        {
            _poisonProof = value;
            GDEDataManager.SetBool( _key, poisonProofKey, _poisonProof );
        }
    }
}

public bool slippery
{
    get { return _slippery; }
    set
    {
        if( _slippery != value )
        {
            _slippery = value;
            GDEDataManager.SetBool( _key, slipperyKey, _slippery );
        }
    }
}

public bool poisonBody
{
    get { return _poisonBody; }
    set
    {
        if( _poisonBody != value )
        {
            _poisonBody = value;
            GDEDataManager.SetBool( _key, poisonBodyKey, _poisonBody );
        }
    }
}

/// <summary>
/// Kept apart from bubbleGumShieldHealth: nothing in this class ties the flag to the health value,
/// so either can be changed, saved or reset without the other.
/// </summary>
public bool bubbleGumShield
{
    get { return _bubbleGumShield; }
    set
    {
        if( _bubbleGumShield != value )
        {
            _bubbleGumShield = value;
            GDEDataManager.SetBool( _key, bubbleGumShieldKey, _bubbleGumShield );
        }
    }
}

/// <summary>
/// Independent of candiesPercent; turning this flag off leaves the percent value stored as it was,
/// and the reverse also holds.
/// </summary>
public bool candiesEnabled
{
    get { return _candiesEnabled; }
    set
    {
        if( _candiesEnabled != value )
        {
            _candiesEnabled = value;
            GDEDataManager.SetBool( _key, candiesEnabledKey, _candiesEnabled );
        }
    }
}

public bool cursesEnabled
{
    get { return _cursesEnabled; }
    set
    {
        if( _cursesEnabled != value )
        {
            _cursesEnabled = value;
            GDEDataManager.SetBool( _key, cursesEnabledKey, _cursesEnabled );
        }
    }
}

public bool sugarBombGauge
{
    get { return _sugarBombGauge; }
    set
    {
        if( _sugarBombGauge != value )
        {
            _sugarBombGauge = value;
            GDEDataManager.SetBool( _key, sugarBombGaugeKey, _sugarBombGauge );
        }
    }
}

public bool candyBurstGauge
{
    get { return _candyBurstGauge; }
    set
    {
        if( _candyBurstGauge != value )
        {
            _candyBurstGauge = value;
            GDEDataManager.SetBool( _key, candyBurstGaugeKey, _candyBurstGauge );
        }
    }
}

/// <summary>
/// No code here links this flag to ectoplasmNumber or ectoplasmDropMultiplier; each of them is
/// stored and reset on its own.
/// </summary>
public bool ectoMeter
{
    get { return _ectoMeter; }
    set
    {
        if( _ectoMeter != value )
        {
            _ectoMeter = value;
            GDEDataManager.SetBool( _key, ectoMeterKey, _ectoMeter );
        }
    }
}

public bool soulMeter
{
    get { return _soulMeter; }
    set
    {
        if( _soulMeter != value )
        {
            _soulMeter = value;
            GDEDataManager.SetBool( _key, soulMeterKey, _soulMeter );
        }
    }
}

public bool flashlightDestroysProjectiles
{
    get { return _flashlightDestroysProjectiles; }
    set
    {
        if( _flashlightDestroysProjectiles != value )
        {
            _flashlightDestroysProjectiles = value;
            GDEDataManager.SetBool( _key, flashlightDestroysProjectilesKey, _flashlightDestroysProjectiles );
        }
    }
}

public bool gooberSpawn
{
    get { return _gooberSpawn; }
    set
    {
        if( _gooberSpawn != value )
        {
            _gooberSpawn = value;
            GDEDataManager.SetBool( _key, gooberSpawnKey, _gooberSpawn );
        }
    }
}

public bool boobatSpawn
{
    get { return _boobatSpawn; }
    set
    {
        if( _boobatSpawn != value )
        {
            _boobatSpawn = value;
            GDEDataManager.SetBool( _key, boobatSpawnKey, _boobatSpawn );
        }
    }
}

public bool talvanixSpawn
{
    get { return _talvanixSpawn; }
    set
    {
        if( _talvanixSpawn != value )
        {
            _talvanixSpawn = value;
            GDEDataManager.SetBool( _key, talvanixSpawnKey, _talvanixSpawn );
        }
    }
}

public bool hopscotchSpawn
{
    get { return _hopscotchSpawn; }
    set
    {
        if( _hopscotchSpawn != value )
        {
            _hopscotchSpawn = value;
            GDEDataManager.SetBool( _key, hopscotchSpawnKey, _hopscotchSpawn );
        }
    }
}

public bool valroVelSpawn
{
    get { return _valroVelSpawn; }
    set
    {
        if( _valroVelSpawn != value )
        {
            _valroVelSpawn = value;
            GDEDataManager.SetBool( _key, valroVelSpawnKey, _valroVelSpawn );
        }
    }
}

public bool goldenValroVelSpawn
{
    get { return _goldenValroVelSpawn; }
    set
    {
        if( _goldenValroVelSpawn != value )
        {
            _goldenValroVelSpawn = value;
            GDEDataManager.SetBool( _key, goldenValroVelSpawnKey, _goldenValroVelSpawn );
        }
    }
}

/// <summary>
/// Int properties use SetInt behind the same guard. The comparison is exact, so assigning 3 over 3
/// is skipped while 3 to 4 is written. There is no clamping, so a caller can store -2 here and
/// SaveToDict will emit -2.
/// </summary>
public int heartsModifier
{
    get { return _heartsModifier; }
    set
    {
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
        if( _soulHeartModifier != value )
        {
            _soulHeartModifier = value;
            GDEDataManager.SetInt( _key, soulHeartModifierKey, _soulHeartModifier );
        }
    }
}

/// <summary>
/// Stored separately from the healAfterRoom flag. Setting an amount of 5 while the flag is false
/// still writes 5 through SetInt, and nothing here checks the two against each other.
/// </summary>
public int healAfterRoomAmount
{
    get { return _healAfterRoomAmount; }
    set
    {
        if( _healAfterRoomAmount != value )
        {
            _healAfterRoomAmount = value;
            GDEDataManager.SetInt( _key, healAfterRoomAmountKey, _healAfterRoomAmount );
        }
    }
}

public int bubbleGumShieldHealth
{
    get { return _bubbleGumShieldHealth; }
    set
    {
        if( _bubbleGumShieldHealth != value )
        {
            _bubbleGumShieldHealth = value;
            GDEDataManager.SetInt( _key, bubbleGumShieldHealthKey, _bubbleGumShieldHealth );
        }
    }
}

public int soulRemovalAfterRoom
{
    get { return _soulRemovalAfterRoom; }
    set
    {
        if( _soulRemovalAfterRoom != value )
        {
            _soulRemovalAfterRoom = value;
            GDEDataManager.SetInt( _key, soulRemovalAfterRoomKey, _soulRemovalAfterRoom );
        }
    }
}

public int soulGainFromEating
{
    get { return _soulGainFromEating; }
    set
    {
        if( _soulGainFromEating != value )
        {
            _soulGainFromEating = value;
            GDEDataManager.SetInt( _key, soulGainFromEatingKey, _soulGainFromEating );
        }
    }
}

public int dropEmberStepCount
{
    get { return _dropEmberStepCount; }
    set
    {
        if( _dropEmberStepCount != value )
        {
            _dropEmberStepCount = value;
            GDEDataManager.SetInt( _key, dropEmberStepCountKey, _dropEmberStepCount );
        }
    }
}

public int enemyDestroyCount
{
    get { return _enemyDestroyCount; }
    set
    {
        if( _enemyDestroyCount != value )
        {
            _enemyDestroyCount = value;
            GDEDataManager.SetInt( _key, enemyDestroyCountKey, _enemyDestroyCount );
        }
    }
}

public int ectoplasmNumber
{
    get { return _ectoplasmNumber; }
    set
    {
        if( _ectoplasmNumber != value )
        {
            _ectoplasmNumber = value;
            GDEDataManager.SetInt( _key, ectoplasmNumberKey, _ectoplasmNumber );
        }
    }
}

public int soulNumber
{
    get { return _soulNumber; }
    set
    {
        if( _soulNumber != value )
        {
            _soulNumber = value;
            GDEDataManager.SetInt( _key, soulNumberKey, _soulNumber );
        }
    }
}

/// <summary>
/// Float properties compare with !=, which is exact: 1.0f and 1.0000001f count as different, and
/// assigning one after the other writes both. No tolerance is applied.
/// </summary>
public float heartDropMultiplier
{
    get { return _heartDropMultiplier; }
    set
    {
        // Assigning NaN always passes this guard, because NaN is unequal to every value including
        // itself. Assigning NaN again and again therefore calls SetFloat every time.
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
        if( _soulDropMultiplier != value )
        {
            _soulDropMultiplier = value;
            GDEDataManager.SetFloat( _key, soulDropMultiplierKey, _soulDropMultiplier );
        }
    }
}

public float ectoplasmDropMultiplier
{
    get { return _ectoplasmDropMultiplier; }
    set
    {
        if( _ectoplasmDropMultiplier != value )
        {
            _ectoplasmDropMultiplier = value;
            GDEDataManager.SetFloat( _key, ectoplasmDropMultiplierKey, _ectoplasmDropMultiplier );
        }
    }
}

public float invincibilityTimeMultiplier
{
    get { return _invincibilityTimeMultiplier; }
    set
    {
        if( _invincibilityTimeMultiplier != value )
        {
            _invincibilityTimeMultiplier = value;
            GDEDataManager.SetFloat( _key, invincibilityTimeMultiplierKey, _invincibilityTimeMultiplier );
        }
    }
}

public float chainDrainMultiplier
{
    get { return _chainDrainMultiplier; }
    set
    {
        if( _chainDrainMultiplier != value )
        {
            _chainDrainMultiplier = value;
            GDEDataManager.SetFloat( _key, chainDrainMultiplierKey, _chainDrainMultiplier );
        }
    }
}

public float heartDrainMultiplier
{
    get { return _heartDrainMultiplier; }
    set
    {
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
        if( _projectileDamageMultiplier != value )
        {
            _projectileDamageMultiplier = value;
            GDEDataManager.SetFloat( _key, projectileDamageMultiplierKey, _projectileDamageMultiplier );
        }
    }
}

public float speedMultiplier
{
    get { return _speedMultiplier; }
    set
    {
        if( _speedMultiplier != value )
        {
            _speedMultiplier = value;
            GDEDataManager.SetFloat( _key, speedMultiplierKey, _speedMultiplier );
        }
    }
}

public float bossHealthMultiplier
{
    get { return _bossHealthMultiplier; }
    set
    {
        if( _bossHealthMultiplier != value )
        {
            _bossHealthMultiplier = value;
            GDEDataManager.SetFloat( _key, bossHealthMultiplierKey, _bossHealthMultiplier );
        }
    }
}

/// <summary>
/// Not coupled to candiesEnabled; the percent is kept and saved even while that flag is false.
/// </summary>
public float candiesPercent
{
    get { return _candiesPercent; }
    set
    {
        if( _candiesPercent != value )
        {
            _candiesPercent = value;
            GDEDataManager.SetFloat( _key, candiesPercentKey, _candiesPercent );
        }
    }
}

public float cursesPercent
{
    get { return _cursesPercent; }
    set
    {
        if( _cursesPercent != value )
        {
            _cursesPercent = value;
            GDEDataManager.SetFloat( _key, cursesPercentKey, _cursesPercent );
        }
    }
}

public float xpPercentBonus
{
    get { return _xpPercentBonus; }
    set
    {
        if( _xpPercentBonus != value )
        {
            _xpPercentBonus = value;
            GDEDataManager.SetFloat( _key, xpPercentBonusKey, _xpPercentBonus );
        }
    }
}

public float heartCollectedMultiplier
{
    get { return _heartCollectedMultiplier; }
    set
    {
        if( _heartCollectedMultiplier != value )
        {
            _heartCollectedMultiplier = value;
            GDEDataManager.SetFloat( _key, heartCollectedMultiplierKey, _heartCollectedMultiplier );
        }
    }
}

public float noDamagePercentChance
{
    get { return _noDamagePercentChance; }
    set
    {
        if( _noDamagePercentChance != value )
        {
            _noDamagePercentChance = value;
            GDEDataManager.SetFloat( _key, noDamagePercentChanceKey, _noDamagePercentChance );
        }
    }
}

public float magnetAttractDistance
{
    get { return _magnetAttractDistance; }
    set
    {
        if( _magnetAttractDistance != value )
        {
            _magnetAttractDistance = value;
            GDEDataManager.SetFloat( _key, magnetAttractDistanceKey, _magnetAttractDistance );
        }
    }
}

public float soulFinalMultiplier
{
    get { return _soulFinalMultiplier; }
    set
    {
        if( _soulFinalMultiplier != value )
        {
            _soulFinalMultiplier = value;
            GDEDataManager.SetFloat( _key, soulFinalMultiplierKey, _soulFinalMultiplier );
        }
    }
}

/// <summary>
/// For the string property, != compares contents, not references, so an equal string built
/// somewhere else is skipped. Assigning null over null is skipped too, while going from a non-null
/// id to null is written through SetString.
/// </summary>
public string charmId
{
    get { return _charmId; }
    set
    {
        if( _charmId != value )
        {
            _charmId = value;
            GDEDataManager.SetString( _key, charmIdKey, _charmId );
        }
    }
}

        /// <summary>
        /// Builds a new dictionary from the in-memory fields, reading each value through its public
        /// getter. Values that other code changed in GDEDataManager appear here only after this
        /// instance reloads them through LoadFromSavedData, LoadFromDict or a Reset method.
        /// </summary>
        public override Dictionary<string,object> SaveToDict()
        {
            // The first entry tags the result with the schema name CharmUpgrades under _gdeSchema,
            // so every dictionary built here names the schema it came from.
            var dict = new Dictionary<string,object>() { {"_gdeSchema","CharmUpgrades"} };
            // ToGDEDict turns each property into a small dictionary keyed by its field key, and
            // Merge adds it to the result; every one of the fifty-one calls passes true as the
            // first argument. The calls follow the field declaration order: bools, then ints, then
            // floats, then the string.
            dict.Merge( true, healAfterRoom.ToGDEDict(healAfterRoomKey) );
            dict.Merge( true, reviveOnDeath.ToGDEDict(reviveOnDeathKey) );
            dict.Merge( true, fireProof.ToGDEDict(fireProofKey) );
            dict.Merge( true, poisonProof.ToGDEDict(poisonProofKey) );
            dict.Merge( true, slippery.ToGDEDict(slipperyKey) );
            dict.Merge( true, poisonBody.ToGDEDict(poisonBodyKey) );
            dict.Merge( true, bubbleGumShield.ToGDEDict(bubbleGumShieldKey) );
            dict.Merge( true, candiesEnabled.ToGDEDict(candiesEnabledKey) );
            dict.Merge( true, cursesEnabled.ToGDEDict(cursesEnabledKey) );
            dict.Merge( true, sugarBombGauge.ToGDEDict(sugarBombGaugeKey) );
            dict.Merge( true, candyBurstGauge.ToGDEDict(candyBurstGaugeKey) );
            dict.Merge( true, ectoMeter.ToGDEDict(ectoMeterKey) );
            dict.Merge( true, soulMeter.ToGDEDict(soulMeterKey) );
            dict.Merge( true, flashlightDestroysProjectiles.ToGDEDict(flashlightDestroysProjectilesKey) );
            dict.Merge( true, gooberSpawn.ToGDEDict(gooberSpawnKey) );
            dict.Merge( true, boobatSpawn.ToGDEDict(boobatSpawnKey) );
            dict.Merge( true, talvanixSpawn.ToGDEDict(talvanixSpawnKey) );
            dict.Merge( true, hopscotchSpawn.ToGDEDict(hopscotchSpawnKey) );
            dict.Merge( true, valroVelSpawn.ToGDEDict(valroVelSpawnKey) );
            dict.Merge( true, goldenValroVelSpawn.ToGDEDict(goldenValroVelSpawnKey) );
            dict.Merge( true, heartsModifier.ToGDEDict(heartsModifierKey) );
            dict.Merge( true, soulHeartModifier.ToGDEDict(soulHeartModifierKey) );
            dict.Merge( true, healAfterRoomAmount.ToGDEDict(healAfterRoomAmountKey) );
            dict.Merge( true, bubbleGumShieldHealth.ToGDEDict(bubbleGumShieldHealthKey) );
            dict.Merge( true, soulRemovalAfterRoom.ToGDEDict(soulRemovalAfterRoomKey) );
            dict.Merge( true, soulGainFromEating.ToGDEDict(soulGainFromEatingKey) );
            dict.Merge( true, dropEmberStepCount.ToGDEDict(dropEmberStepCountKey) );
            dict.Merge( true, enemyDestroyCount.ToGDEDict(enemyDestroyCountKey) );
            dict.Merge( true, ectoplasmNumber.ToGDEDict(ectoplasmNumberKey) );
            dict.Merge( true, soulNumber.ToGDEDict(soulNumberKey) );
            dict.Merge( true, heartDropMultiplier.ToGDEDict(heartDropMultiplierKey) );
            dict.Merge( true, soulHeartDropMultiplier.ToGDEDict(soulHeartDropMultiplierKey) );
            dict.Merge( true, soulDropMultiplier.ToGDEDict(soulDropMultiplierKey) );
            dict.Merge( true, ectoplasmDropMultiplier.ToGDEDict(ectoplasmDropMultiplierKey) );
            dict.Merge( true, invincibilityTimeMultiplier.ToGDEDict(invincibilityTimeMultiplierKey) );
            dict.Merge( true, chainDrainMultiplier.ToGDEDict(chainDrainMultiplierKey) );
            dict.Merge( true, heartDrainMultiplier.ToGDEDict(heartDrainMultiplierKey) );
            dict.Merge( true, fireDamageMultiplier.ToGDEDict(fireDamageMultiplierKey) );
            dict.Merge( true, poisonDamageMultiplier.ToGDEDict(poisonDamageMultiplierKey) );
            dict.Merge( true, physicalDamageMultiplier.ToGDEDict(physicalDamageMultiplierKey) );
            dict.Merge( true, projectileDamageMultiplier.ToGDEDict(projectileDamageMultiplierKey) );
            dict.Merge( true, speedMultiplier.ToGDEDict(speedMultiplierKey) );
            dict.Merge( true, bossHealthMultiplier.ToGDEDict(bossHealthMultiplierKey) );
            dict.Merge( true, candiesPercent.ToGDEDict(candiesPercentKey) );
            dict.Merge( true, cursesPercent.ToGDEDict(cursesPercentKey) );
            dict.Merge( true, xpPercentBonus.ToGDEDict(xpPercentBonusKey) );
            dict.Merge( true, heartCollectedMultiplier.ToGDEDict(heartCollectedMultiplierKey) );
            dict.Merge( true, noDamagePercentChance.ToGDEDict(noDamagePercentChanceKey) );
            dict.Merge( true, magnetAttractDistance.ToGDEDict(magnetAttractDistanceKey) );
            dict.Merge( true, soulFinalMultiplier.ToGDEDict(soulFinalMultiplierKey) );
            // charmId is merged last, and whatever the field holds goes to ToGDEDict, including
            // null when the item was never loaded or assigned.
            dict.Merge( true, charmId.ToGDEDict(charmIdKey) );
            
            // A new dictionary is built on every call, so changing the returned object does not
            // change this instance's fields.
            return dict;
        }

        /// <summary>
        /// The body is empty, so calling this with either value of rebuildKeyList changes nothing
        /// for this schema.
        /// </summary>
        public override void UpdateCustomItems( bool rebuildKeyList )
        {
        }

        /// <summary>
        /// Loads field values in two layers: first from the given dictionary, then through
        /// LoadFromSavedData. Because that call comes last, it has the final say on every field.
        /// ResetAll uses this method to reload after its resets.
        /// </summary>
        public override void LoadFromDict( string dataKey, Dictionary<string,object> dict)
        {
            // The key is set first because LoadFromSavedData and every later setter or Reset call
            // use _key to address this item.
            _key = dataKey;
            
            // A null dictionary skips the first layer entirely. The fields keep whatever they held
            // before, and only LoadFromSavedData updates them.
            if( dict == null )
            {
                LoadFromSavedData( dataKey );
                return;
            }
            
// Each TryGet call writes its field through an out parameter. C# requires the callee to assign an
// out parameter on every return path, so the field is overwritten on every call whether or not the
// key is in the dictionary.
dict.TryGetBool( healAfterRoomKey, out _healAfterRoom );
dict.TryGetBool( reviveOnDeathKey, out _reviveOnDeath );
dict.TryGetBool( fireProofKey, out _fireProof );
dict.TryGetBool( poisonProofKey, out _poisonProof );
dict.TryGetBool( slipperyKey, out _slippery );
dict.TryGetBool( poisonBodyKey, out _poisonBody );
dict.TryGetBool( bubbleGumShieldKey, out _bubbleGumShield );
dict.TryGetBool( candiesEnabledKey, out _candiesEnabled );
dict.TryGetBool( cursesEnabledKey, out _cursesEnabled );
dict.TryGetBool( sugarBombGaugeKey, out _sugarBombGauge );
dict.TryGetBool( candyBurstGaugeKey, out _candyBurstGauge );
dict.TryGetBool( ectoMeterKey, out _ectoMeter );
dict.TryGetBool( soulMeterKey, out _soulMeter );
dict.TryGetBool( flashlightDestroysProjectilesKey, out _flashlightDestroysProjectiles );
dict.TryGetBool( gooberSpawnKey, out _gooberSpawn );
dict.TryGetBool( boobatSpawnKey, out _boobatSpawn );
dict.TryGetBool( talvanixSpawnKey, out _talvanixSpawn );
dict.TryGetBool( hopscotchSpawnKey, out _hopscotchSpawn );
dict.TryGetBool( valroVelSpawnKey, out _valroVelSpawn );
dict.TryGetBool( goldenValroVelSpawnKey, out _goldenValroVelSpawn );
// The int fields are read with TryGetInt. Their keys differ from the bool keys above, so no two
// calls read the same entry.
dict.TryGetInt( heartsModifierKey, out _heartsModifier );
dict.TryGetInt( soulHeartModifierKey, out _soulHeartModifier );
dict.TryGetInt( healAfterRoomAmountKey, out _healAfterRoomAmount );
dict.TryGetInt( bubbleGumShieldHealthKey, out _bubbleGumShieldHealth );
dict.TryGetInt( soulRemovalAfterRoomKey, out _soulRemovalAfterRoom );
dict.TryGetInt( soulGainFromEatingKey, out _soulGainFromEating );
dict.TryGetInt( dropEmberStepCountKey, out _dropEmberStepCount );
dict.TryGetInt( enemyDestroyCountKey, out _enemyDestroyCount );
dict.TryGetInt( ectoplasmNumberKey, out _ectoplasmNumber );
dict.TryGetInt( soulNumberKey, out _soulNumber );
// The float fields are read with TryGetFloat. Like every line in this block, these are direct
// field writes that skip the setters, so nothing is sent to GDEDataManager while the dictionary is
// read.
dict.TryGetFloat( heartDropMultiplierKey, out _heartDropMultiplier );
dict.TryGetFloat( soulHeartDropMultiplierKey, out _soulHeartDropMultiplier );
dict.TryGetFloat( soulDropMultiplierKey, out _soulDropMultiplier );
dict.TryGetFloat( ectoplasmDropMultiplierKey, out _ectoplasmDropMultiplier );
dict.TryGetFloat( invincibilityTimeMultiplierKey, out _invincibilityTimeMultiplier );
dict.TryGetFloat( chainDrainMultiplierKey, out _chainDrainMultiplier );
dict.TryGetFloat( heartDrainMultiplierKey, out _heartDrainMultiplier );
dict.TryGetFloat( fireDamageMultiplierKey, out _fireDamageMultiplier );
dict.TryGetFloat( poisonDamageMultiplierKey, out _poisonDamageMultiplier );
dict.TryGetFloat( physicalDamageMultiplierKey, out _physicalDamageMultiplier );
dict.TryGetFloat( projectileDamageMultiplierKey, out _projectileDamageMultiplier );
dict.TryGetFloat( speedMultiplierKey, out _speedMultiplier );
dict.TryGetFloat( bossHealthMultiplierKey, out _bossHealthMultiplier );
dict.TryGetFloat( candiesPercentKey, out _candiesPercent );
dict.TryGetFloat( cursesPercentKey, out _cursesPercent );
dict.TryGetFloat( xpPercentBonusKey, out _xpPercentBonus );
dict.TryGetFloat( heartCollectedMultiplierKey, out _heartCollectedMultiplier );
dict.TryGetFloat( noDamagePercentChanceKey, out _noDamagePercentChance );
dict.TryGetFloat( magnetAttractDistanceKey, out _magnetAttractDistance );
dict.TryGetFloat( soulFinalMultiplierKey, out _soulFinalMultiplier );
// charmId is the only field read with TryGetString, and its out parameter overwrites the field in
// the same way.
dict.TryGetString( charmIdKey, out _charmId );
            // Runs after every TryGet, so the values just taken from the dictionary are what
            // LoadFromSavedData finds in the fields and passes into its own calls.
            LoadFromSavedData( dataKey );
        
        }
        
        /// <summary>
        /// Rereads all fifty-one fields from GDEDataManager using _key and each field key.
        /// LoadFromDict calls it as the fallback when its dictionary is null and as the second
        /// layer when it is not.
        /// </summary>
        public override void LoadFromSavedData( string dataKey )
        {
            // Calling this directly with a different key switches the instance: every Get below
            // reads that other item's entries, and later setters and Reset calls use it too.
            _key = dataKey;
            
// Each Get call receives the field's current value as its third argument, and its return value
// replaces the field. So the value left by LoadFromDict, or by any earlier load, is what is handed
// in for that field.
_healAfterRoom = GDEDataManager.GetBool( _key, healAfterRoomKey, _healAfterRoom );
_reviveOnDeath = GDEDataManager.GetBool( _key, reviveOnDeathKey, _reviveOnDeath );
_fireProof = GDEDataManager.GetBool( _key, fireProofKey, _fireProof );
_poisonProof = GDEDataManager.GetBool( _key, poisonProofKey, _poisonProof );
_slippery = GDEDataManager.GetBool( _key, slipperyKey, _slippery );
_poisonBody = GDEDataManager.GetBool( _key, poisonBodyKey, _poisonBody );
_bubbleGumShield = GDEDataManager.GetBool( _key, bubbleGumShieldKey, _bubbleGumShield );
_candiesEnabled = GDEDataManager.GetBool( _key, candiesEnabledKey, _candiesEnabled );
_cursesEnabled = GDEDataManager.GetBool( _key, cursesEnabledKey, _cursesEnabled );
_sugarBombGauge = GDEDataManager.GetBool( _key, sugarBombGaugeKey, _sugarBombGauge );
_candyBurstGauge = GDEDataManager.GetBool( _key, candyBurstGaugeKey, _candyBurstGauge );
_ectoMeter = GDEDataManager.GetBool( _key, ectoMeterKey, _ectoMeter );
_soulMeter = GDEDataManager.GetBool( _key, soulMeterKey, _soulMeter );
_flashlightDestroysProjectiles = GDEDataManager.GetBool( _key, flashlightDestroysProjectilesKey, _flashlightDestroysProjectiles );
_gooberSpawn = GDEDataManager.GetBool( _key, gooberSpawnKey, _gooberSpawn );
_boobatSpawn = GDEDataManager.GetBool( _key, boobatSpawnKey, _boobatSpawn );
_talvanixSpawn = GDEDataManager.GetBool( _key, talvanixSpawnKey, _talvanixSpawn );
_hopscotchSpawn = GDEDataManager.GetBool( _key, hopscotchSpawnKey, _hopscotchSpawn );
_valroVelSpawn = GDEDataManager.GetBool( _key, valroVelSpawnKey, _valroVelSpawn );
_goldenValroVelSpawn = GDEDataManager.GetBool( _key, goldenValroVelSpawnKey, _goldenValroVelSpawn );
_heartsModifier = GDEDataManager.GetInt( _key, heartsModifierKey, _heartsModifier );
_soulHeartModifier = GDEDataManager.GetInt( _key, soulHeartModifierKey, _soulHeartModifier );
_healAfterRoomAmount = GDEDataManager.GetInt( _key, healAfterRoomAmountKey, _healAfterRoomAmount );
_bubbleGumShieldHealth = GDEDataManager.GetInt( _key, bubbleGumShieldHealthKey, _bubbleGumShieldHealth );
_soulRemovalAfterRoom = GDEDataManager.GetInt( _key, soulRemovalAfterRoomKey, _soulRemovalAfterRoom );
_soulGainFromEating = GDEDataManager.GetInt( _key, soulGainFromEatingKey, _soulGainFromEating );
_dropEmberStepCount = GDEDataManager.GetInt( _key, dropEmberStepCountKey, _dropEmberStepCount );
_enemyDestroyCount = GDEDataManager.GetInt( _key, enemyDestroyCountKey, _enemyDestroyCount );
_ectoplasmNumber = GDEDataManager.GetInt( _key, ectoplasmNumberKey, _ectoplasmNumber );
_soulNumber = GDEDataManager.GetInt( _key, soulNumberKey, _soulNumber );
_heartDropMultiplier = GDEDataManager.GetFloat( _key, heartDropMultiplierKey, _heartDropMultiplier );
_soulHeartDropMultiplier = GDEDataManager.GetFloat( _key, soulHeartDropMultiplierKey, _soulHeartDropMultiplier );
_soulDropMultiplier = GDEDataManager.GetFloat( _key, soulDropMultiplierKey, _soulDropMultiplier );
_ectoplasmDropMultiplier = GDEDataManager.GetFloat( _key, ectoplasmDropMultiplierKey, _ectoplasmDropMultiplier );
_invincibilityTimeMultiplier = GDEDataManager.GetFloat( _key, invincibilityTimeMultiplierKey, _invincibilityTimeMultiplier );
_chainDrainMultiplier = GDEDataManager.GetFloat( _key, chainDrainMultiplierKey, _chainDrainMultiplier );
_heartDrainMultiplier = GDEDataManager.GetFloat( _key, heartDrainMultiplierKey, _heartDrainMultiplier );
_fireDamageMultiplier = GDEDataManager.GetFloat( _key, fireDamageMultiplierKey, _fireDamageMultiplier );
_poisonDamageMultiplier = GDEDataManager.GetFloat( _key, poisonDamageMultiplierKey, _poisonDamageMultiplier );
_physicalDamageMultiplier = GDEDataManager.GetFloat( _key, physicalDamageMultiplierKey, _physicalDamageMultiplier );
_projectileDamageMultiplier = GDEDataManager.GetFloat( _key, projectileDamageMultiplierKey, _projectileDamageMultiplier );
_speedMultiplier = GDEDataManager.GetFloat( _key, speedMultiplierKey, _speedMultiplier );
_bossHealthMultiplier = GDEDataManager.GetFloat( _key, bossHealthMultiplierKey, _bossHealthMultiplier );
_candiesPercent = GDEDataManager.GetFloat( _key, candiesPercentKey, _candiesPercent );
_cursesPercent = GDEDataManager.GetFloat( _key, cursesPercentKey, _cursesPercent );
_xpPercentBonus = GDEDataManager.GetFloat( _key, xpPercentBonusKey, _xpPercentBonus );
_heartCollectedMultiplier = GDEDataManager.GetFloat( _key, heartCollectedMultiplierKey, _heartCollectedMultiplier );
_noDamagePercentChance = GDEDataManager.GetFloat( _key, noDamagePercentChanceKey, _noDamagePercentChance );
_magnetAttractDistance = GDEDataManager.GetFloat( _key, magnetAttractDistanceKey, _magnetAttractDistance );
_soulFinalMultiplier = GDEDataManager.GetFloat( _key, soulFinalMultiplierKey, _soulFinalMultiplier );
// charmId is read with GetString, and the current string is passed in; it is null if the field was
// never assigned.
_charmId = GDEDataManager.GetString( _key, charmIdKey, _charmId );
        }

        /// <summary>
        /// Creates a separate copy under a new random key and leaves the source unchanged. Values
        /// are copied through the public setters rather than the fields, so the copy's values also
        /// reach GDEDataManager under the new key. Only values that differ from a fresh instance's
        /// C# defaults are written, as traced below.
        /// </summary>
        public GDECharmUpgradesData ShallowClone()
        {
            // Guid.NewGuid gives a new 128-bit identifier on each call, and ToString renders it as
            // 32 hex digits in five hyphenated groups. Each clone therefore gets a key distinct
            // from the source's and from every other clone's.
            var schemaKey = System.Guid.NewGuid().ToString();
            
            // Worked case: the source has speedMultiplier 1.5 and fireProof false, and the new
            // instance starts with 0f and false. The speedMultiplier setter sees 0 != 1.5 and
            // calls SetFloat for the new key, while fireProof sees false == false and sends
            // nothing. Any field that still equals its default is therefore not written under the
            // clone's key.
            return new GDECharmUpgradesData( schemaKey ) { healAfterRoom = this.healAfterRoom, reviveOnDeath = this.reviveOnDeath, fireProof = this.fireProof, poisonProof = this.poisonProof, slippery = this.slippery, poisonBody = this.poisonBody, bubbleGumShield = this.bubbleGumShield, candiesEnabled = this.candiesEnabled, cursesEnabled = this.cursesEnabled, sugarBombGauge = this.sugarBombGauge, candyBurstGauge = this.candyBurstGauge, ectoMeter = this.ectoMeter, soulMeter = this.soulMeter, flashlightDestroysProjectiles = this.flashlightDestroysProjectiles, gooberSpawn = this.gooberSpawn, boobatSpawn = this.boobatSpawn, talvanixSpawn = this.talvanixSpawn, hopscotchSpawn = this.hopscotchSpawn, valroVelSpawn = this.valroVelSpawn, goldenValroVelSpawn = this.goldenValroVelSpawn, heartsModifier = this.heartsModifier, soulHeartModifier = this.soulHeartModifier, healAfterRoomAmount = this.healAfterRoomAmount, bubbleGumShieldHealth = this.bubbleGumShieldHealth, soulRemovalAfterRoom = this.soulRemovalAfterRoom, soulGainFromEating = this.soulGainFromEating, dropEmberStepCount = this.dropEmberStepCount, enemyDestroyCount = this.enemyDestroyCount, ectoplasmNumber = this.ectoplasmNumber, soulNumber = this.soulNumber, heartDropMultiplier = this.heartDropMultiplier, soulHeartDropMultiplier = this.soulHeartDropMultiplier, soulDropMultiplier = this.soulDropMultiplier, ectoplasmDropMultiplier = this.ectoplasmDropMultiplier, invincibilityTimeMultiplier = this.invincibilityTimeMultiplier, chainDrainMultiplier = this.chainDrainMultiplier, heartDrainMultiplier = this.heartDrainMultiplier, fireDamageMultiplier = this.fireDamageMultiplier, poisonDamageMultiplier = this.poisonDamageMultiplier, physicalDamageMultiplier = this.physicalDamageMultiplier, projectileDamageMultiplier = this.projectileDamageMultiplier, speedMultiplier = this.speedMultiplier, bossHealthMultiplier = this.bossHealthMultiplier, candiesPercent = this.candiesPercent, cursesPercent = this.cursesPercent, xpPercentBonus = this.xpPercentBonus, heartCollectedMultiplier = this.heartCollectedMultiplier, noDamagePercentChance = this.noDamagePercentChance, magnetAttractDistance = this.magnetAttractDistance, soulFinalMultiplier = this.soulFinalMultiplier, charmId = this.charmId };
        }
        
        public GDECharmUpgradesData DeepClone()
        {
            // The shallow copy is returned unchanged. Every field is a bool, int, float or string,
            // and strings cannot be changed in place, so there is no nested object for a deeper
            // copy to duplicate.
            var c = ShallowClone();
            
            return c;
        }

/// <summary>
/// Each Reset method restores one field. It asks GDEDataManager to reset that field key for this
/// item, fetches the item's whole dictionary and copies only that one entry back into the field.
/// The other fifty fields in memory stay as they were.
/// </summary>
public void Reset_healAfterRoom()
{
    // Order matters: the field is refreshed from the dictionary fetched after the reset call, not
    // before it.
    GDEDataManager.ResetToDefault( _key, healAfterRoomKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    // Unlike LoadFromDict, this is not followed by LoadFromSavedData, so the field takes the
    // dictionary entry directly. Because of the out parameter, the field is assigned even when the
    // key is missing.
    data.TryGetBool( healAfterRoomKey, out _healAfterRoom );
}
public void Reset_reviveOnDeath()
{
    GDEDataManager.ResetToDefault( _key, reviveOnDeathKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( reviveOnDeathKey, out _reviveOnDeath );
}
public void Reset_fireProof()
{
    GDEDataManager.ResetToDefault( _key, fireProofKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( fireProofKey, out _fireProof );
}
public void Reset_poisonProof()
{
    GDEDataManager.ResetToDefault( _key, poisonProofKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( poisonProofKey, out _poisonProof );
}
public void Reset_slippery()
{
    GDEDataManager.ResetToDefault( _key, slipperyKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( slipperyKey, out _slippery );
}
public void Reset_poisonBody()
{
    GDEDataManager.ResetToDefault( _key, poisonBodyKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( poisonBodyKey, out _poisonBody );
}
public void Reset_bubbleGumShield()
{
    GDEDataManager.ResetToDefault( _key, bubbleGumShieldKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( bubbleGumShieldKey, out _bubbleGumShield );
}
public void Reset_candiesEnabled()
{
    GDEDataManager.ResetToDefault( _key, candiesEnabledKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( candiesEnabledKey, out _candiesEnabled );
}
public void Reset_cursesEnabled()
{
    GDEDataManager.ResetToDefault( _key, cursesEnabledKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( cursesEnabledKey, out _cursesEnabled );
}
public void Reset_sugarBombGauge()
{
    GDEDataManager.ResetToDefault( _key, sugarBombGaugeKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( sugarBombGaugeKey, out _sugarBombGauge );
}
public void Reset_candyBurstGauge()
{
    GDEDataManager.ResetToDefault( _key, candyBurstGaugeKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( candyBurstGaugeKey, out _candyBurstGauge );
}
public void Reset_ectoMeter()
{
    GDEDataManager.ResetToDefault( _key, ectoMeterKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( ectoMeterKey, out _ectoMeter );
}
public void Reset_soulMeter()
{
    GDEDataManager.ResetToDefault( _key, soulMeterKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( soulMeterKey, out _soulMeter );
}
public void Reset_flashlightDestroysProjectiles()
{
    GDEDataManager.ResetToDefault( _key, flashlightDestroysProjectilesKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( flashlightDestroysProjectilesKey, out _flashlightDestroysProjectiles );
}
public void Reset_gooberSpawn()
{
    GDEDataManager.ResetToDefault( _key, gooberSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( gooberSpawnKey, out _gooberSpawn );
}
public void Reset_boobatSpawn()
{
    GDEDataManager.ResetToDefault( _key, boobatSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( boobatSpawnKey, out _boobatSpawn );
}
public void Reset_talvanixSpawn()
{
    GDEDataManager.ResetToDefault( _key, talvanixSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( talvanixSpawnKey, out _talvanixSpawn );
}
public void Reset_hopscotchSpawn()
{
    GDEDataManager.ResetToDefault( _key, hopscotchSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( hopscotchSpawnKey, out _hopscotchSpawn );
}
public void Reset_valroVelSpawn()
{
    GDEDataManager.ResetToDefault( _key, valroVelSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( valroVelSpawnKey, out _valroVelSpawn );
}
public void Reset_goldenValroVelSpawn()
{
    GDEDataManager.ResetToDefault( _key, goldenValroVelSpawnKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetBool( goldenValroVelSpawnKey, out _goldenValroVelSpawn );
}
/// <summary>
/// The int Reset methods differ from the bool ones only in reading back with TryGetInt. Each still
/// refreshes its single field alone; ResetAll is the member that refreshes every field at once.
/// </summary>
public void Reset_heartsModifier()
{
    GDEDataManager.ResetToDefault( _key, heartsModifierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( heartsModifierKey, out _heartsModifier );
}
public void Reset_soulHeartModifier()
{
    GDEDataManager.ResetToDefault( _key, soulHeartModifierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( soulHeartModifierKey, out _soulHeartModifier );
}
public void Reset_healAfterRoomAmount()
{
    GDEDataManager.ResetToDefault( _key, healAfterRoomAmountKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( healAfterRoomAmountKey, out _healAfterRoomAmount );
}
public void Reset_bubbleGumShieldHealth()
{
    GDEDataManager.ResetToDefault( _key, bubbleGumShieldHealthKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( bubbleGumShieldHealthKey, out _bubbleGumShieldHealth );
}
public void Reset_soulRemovalAfterRoom()
{
    GDEDataManager.ResetToDefault( _key, soulRemovalAfterRoomKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( soulRemovalAfterRoomKey, out _soulRemovalAfterRoom );
}
public void Reset_soulGainFromEating()
{
    GDEDataManager.ResetToDefault( _key, soulGainFromEatingKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( soulGainFromEatingKey, out _soulGainFromEating );
}
public void Reset_dropEmberStepCount()
{
    GDEDataManager.ResetToDefault( _key, dropEmberStepCountKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( dropEmberStepCountKey, out _dropEmberStepCount );
}
public void Reset_enemyDestroyCount()
{
    GDEDataManager.ResetToDefault( _key, enemyDestroyCountKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( enemyDestroyCountKey, out _enemyDestroyCount );
}
public void Reset_ectoplasmNumber()
{
    GDEDataManager.ResetToDefault( _key, ectoplasmNumberKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( ectoplasmNumberKey, out _ectoplasmNumber );
}
public void Reset_soulNumber()
{
    GDEDataManager.ResetToDefault( _key, soulNumberKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetInt( soulNumberKey, out _soulNumber );
}
/// <summary>
/// The float Reset methods read back with TryGetFloat. The setter is not used, so the refreshed
/// value is not sent to SetFloat again.
/// </summary>
public void Reset_heartDropMultiplier()
{
    GDEDataManager.ResetToDefault( _key, heartDropMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( heartDropMultiplierKey, out _heartDropMultiplier );
}
public void Reset_soulHeartDropMultiplier()
{
    GDEDataManager.ResetToDefault( _key, soulHeartDropMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( soulHeartDropMultiplierKey, out _soulHeartDropMultiplier );
}
public void Reset_soulDropMultiplier()
{
    GDEDataManager.ResetToDefault( _key, soulDropMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( soulDropMultiplierKey, out _soulDropMultiplier );
}
public void Reset_ectoplasmDropMultiplier()
{
    GDEDataManager.ResetToDefault( _key, ectoplasmDropMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( ectoplasmDropMultiplierKey, out _ectoplasmDropMultiplier );
}
public void Reset_invincibilityTimeMultiplier()
{
    GDEDataManager.ResetToDefault( _key, invincibilityTimeMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( invincibilityTimeMultiplierKey, out _invincibilityTimeMultiplier );
}
public void Reset_chainDrainMultiplier()
{
    GDEDataManager.ResetToDefault( _key, chainDrainMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( chainDrainMultiplierKey, out _chainDrainMultiplier );
}
public void Reset_heartDrainMultiplier()
{
    GDEDataManager.ResetToDefault( _key, heartDrainMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( heartDrainMultiplierKey, out _heartDrainMultiplier );
}
public void Reset_fireDamageMultiplier()
{
    GDEDataManager.ResetToDefault( _key, fireDamageMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( fireDamageMultiplierKey, out _fireDamageMultiplier );
}
public void Reset_poisonDamageMultiplier()
{
    GDEDataManager.ResetToDefault( _key, poisonDamageMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( poisonDamageMultiplierKey, out _poisonDamageMultiplier );
}
public void Reset_physicalDamageMultiplier()
{
    GDEDataManager.ResetToDefault( _key, physicalDamageMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( physicalDamageMultiplierKey, out _physicalDamageMultiplier );
}
public void Reset_projectileDamageMultiplier()
{
    GDEDataManager.ResetToDefault( _key, projectileDamageMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( projectileDamageMultiplierKey, out _projectileDamageMultiplier );
}
public void Reset_speedMultiplier()
{
    GDEDataManager.ResetToDefault( _key, speedMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( speedMultiplierKey, out _speedMultiplier );
}
public void Reset_bossHealthMultiplier()
{
    GDEDataManager.ResetToDefault( _key, bossHealthMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( bossHealthMultiplierKey, out _bossHealthMultiplier );
}
public void Reset_candiesPercent()
{
    GDEDataManager.ResetToDefault( _key, candiesPercentKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( candiesPercentKey, out _candiesPercent );
}
public void Reset_cursesPercent()
{
    GDEDataManager.ResetToDefault( _key, cursesPercentKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( cursesPercentKey, out _cursesPercent );
}
public void Reset_xpPercentBonus()
{
    GDEDataManager.ResetToDefault( _key, xpPercentBonusKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( xpPercentBonusKey, out _xpPercentBonus );
}
public void Reset_heartCollectedMultiplier()
{
    GDEDataManager.ResetToDefault( _key, heartCollectedMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( heartCollectedMultiplierKey, out _heartCollectedMultiplier );
}
public void Reset_noDamagePercentChance()
{
    GDEDataManager.ResetToDefault( _key, noDamagePercentChanceKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( noDamagePercentChanceKey, out _noDamagePercentChance );
}
public void Reset_magnetAttractDistance()
{
    GDEDataManager.ResetToDefault( _key, magnetAttractDistanceKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( magnetAttractDistanceKey, out _magnetAttractDistance );
}
public void Reset_soulFinalMultiplier()
{
    GDEDataManager.ResetToDefault( _key, soulFinalMultiplierKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    data.TryGetFloat( soulFinalMultiplierKey, out _soulFinalMultiplier );
}
public void Reset_charmId()
{
    GDEDataManager.ResetToDefault( _key, charmIdKey );
    Dictionary<string,object> data;
    GDEDataManager.Get( _key, out data );
    // The string is read back with TryGetString, which assigns the field through its out parameter
    // on every path, so null is possible if that is what it assigns.
    data.TryGetString( charmIdKey, out _charmId );
}

        /// <summary>
        /// Covers all fifty-one field keys, in an order that differs from the declaration order,
        /// then fetches the item's dictionary once and reloads every field through LoadFromDict. A
        /// field added to the class only gets reset here if its key is also added to this list.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault( _key, charmIdKey );
            GDEDataManager.ResetToDefault( _key, heartsModifierKey );
            GDEDataManager.ResetToDefault( _key, soulHeartModifierKey );
            GDEDataManager.ResetToDefault( _key, heartDropMultiplierKey );
            GDEDataManager.ResetToDefault( _key, soulHeartDropMultiplierKey );
            GDEDataManager.ResetToDefault( _key, soulDropMultiplierKey );
            GDEDataManager.ResetToDefault( _key, ectoplasmDropMultiplierKey );
            GDEDataManager.ResetToDefault( _key, healAfterRoomAmountKey );
            GDEDataManager.ResetToDefault( _key, healAfterRoomKey );
            GDEDataManager.ResetToDefault( _key, reviveOnDeathKey );
            GDEDataManager.ResetToDefault( _key, invincibilityTimeMultiplierKey );
            GDEDataManager.ResetToDefault( _key, chainDrainMultiplierKey );
            GDEDataManager.ResetToDefault( _key, heartDrainMultiplierKey );
            GDEDataManager.ResetToDefault( _key, fireProofKey );
            GDEDataManager.ResetToDefault( _key, poisonProofKey );
            GDEDataManager.ResetToDefault( _key, fireDamageMultiplierKey );
            GDEDataManager.ResetToDefault( _key, poisonDamageMultiplierKey );
            GDEDataManager.ResetToDefault( _key, physicalDamageMultiplierKey );
            GDEDataManager.ResetToDefault( _key, projectileDamageMultiplierKey );
            GDEDataManager.ResetToDefault( _key, speedMultiplierKey );
            GDEDataManager.ResetToDefault( _key, bossHealthMultiplierKey );
            GDEDataManager.ResetToDefault( _key, slipperyKey );
            GDEDataManager.ResetToDefault( _key, poisonBodyKey );
            GDEDataManager.ResetToDefault( _key, bubbleGumShieldKey );
            GDEDataManager.ResetToDefault( _key, bubbleGumShieldHealthKey );
            GDEDataManager.ResetToDefault( _key, candiesEnabledKey );
            GDEDataManager.ResetToDefault( _key, cursesEnabledKey );
            GDEDataManager.ResetToDefault( _key, candiesPercentKey );
            GDEDataManager.ResetToDefault( _key, cursesPercentKey );
            GDEDataManager.ResetToDefault( _key, soulRemovalAfterRoomKey );
            GDEDataManager.ResetToDefault( _key, soulGainFromEatingKey );
            GDEDataManager.ResetToDefault( _key, dropEmberStepCountKey );
            GDEDataManager.ResetToDefault( _key, enemyDestroyCountKey );
            GDEDataManager.ResetToDefault( _key, sugarBombGaugeKey );
            GDEDataManager.ResetToDefault( _key, candyBurstGaugeKey );
            GDEDataManager.ResetToDefault( _key, ectoMeterKey );
            GDEDataManager.ResetToDefault( _key, soulMeterKey );
            GDEDataManager.ResetToDefault( _key, ectoplasmNumberKey );
            GDEDataManager.ResetToDefault( _key, soulNumberKey );
            GDEDataManager.ResetToDefault( _key, xpPercentBonusKey );
            GDEDataManager.ResetToDefault( _key, heartCollectedMultiplierKey );
            GDEDataManager.ResetToDefault( _key, noDamagePercentChanceKey );
            GDEDataManager.ResetToDefault( _key, flashlightDestroysProjectilesKey );
            GDEDataManager.ResetToDefault( _key, gooberSpawnKey );
            GDEDataManager.ResetToDefault( _key, boobatSpawnKey );
            GDEDataManager.ResetToDefault( _key, talvanixSpawnKey );
            GDEDataManager.ResetToDefault( _key, hopscotchSpawnKey );
            GDEDataManager.ResetToDefault( _key, magnetAttractDistanceKey );
            GDEDataManager.ResetToDefault( _key, soulFinalMultiplierKey );
            GDEDataManager.ResetToDefault( _key, valroVelSpawnKey );
            GDEDataManager.ResetToDefault( _key, goldenValroVelSpawnKey );
            
            // The dictionary is fetched once, after all the resets, so every field reloads from
            // the same post-reset state.
            Dictionary<string,object> data;
            GDEDataManager.Get( _key, out data );
            
            // If data comes back null, LoadFromDict skips the dictionary layer and reloads only
            // through LoadFromSavedData. Otherwise both layers run, with saved data applied last,
            // as in any other load.
            LoadFromDict( _key, data );
        }
        
        /// <summary>
        /// These strings name each value in dictionaries and in GDEDataManager calls, and each one
        /// equals its property name. They are static, so all instances share them. The setter,
        /// SaveToDict, both load methods and the Reset methods for a field must all use the same
        /// string.
        /// </summary>
        static string healAfterRoomKey = "healAfterRoom";
        
        static string reviveOnDeathKey = "reviveOnDeath";
        
        static string fireProofKey = "fireProof";
        
        static string poisonProofKey = "poisonProof";
        
        static string slipperyKey = "slippery";
        
        static string poisonBodyKey = "poisonBody";
        
        static string bubbleGumShieldKey = "bubbleGumShield";
        
        static string candiesEnabledKey = "candiesEnabled";
        
        static string cursesEnabledKey = "cursesEnabled";
        
        static string sugarBombGaugeKey = "sugarBombGauge";
        
        static string candyBurstGaugeKey = "candyBurstGauge";
        
        static string ectoMeterKey = "ectoMeter";
        
        static string soulMeterKey = "soulMeter";
        
        static string flashlightDestroysProjectilesKey = "flashlightDestroysProjectiles";
        
        static string gooberSpawnKey = "gooberSpawn";
        
        static string boobatSpawnKey = "boobatSpawn";
        
        static string talvanixSpawnKey = "talvanixSpawn";
        
        static string hopscotchSpawnKey = "hopscotchSpawn";
        
        static string valroVelSpawnKey = "valroVelSpawn";
        
        static string goldenValroVelSpawnKey = "goldenValroVelSpawn";
        
        /// <summary>
        /// Changing one of these strings changes where that field is read and written. Entries
        /// stored under the old string would no longer be found by this class.
        /// </summary>
        static string heartsModifierKey = "heartsModifier";
        
        static string soulHeartModifierKey = "soulHeartModifier";
        
        static string healAfterRoomAmountKey = "healAfterRoomAmount";
        
        static string bubbleGumShieldHealthKey = "bubbleGumShieldHealth";
        
        static string soulRemovalAfterRoomKey = "soulRemovalAfterRoom";
        
        static string soulGainFromEatingKey = "soulGainFromEating";
        
        static string dropEmberStepCountKey = "dropEmberStepCount";
        
        static string enemyDestroyCountKey = "enemyDestroyCount";
        
        static string ectoplasmNumberKey = "ectoplasmNumber";
        
        static string soulNumberKey = "soulNumber";
        
        /// <summary>
        /// The float keys follow. Keys must stay unique across all three types, because two fields
        /// sharing a string would read and write the same entry in dictionaries and in
        /// GDEDataManager.
        /// </summary>
        static string heartDropMultiplierKey = "heartDropMultiplier";
        
        static string soulHeartDropMultiplierKey = "soulHeartDropMultiplier";
        
        static string soulDropMultiplierKey = "soulDropMultiplier";
        
        static string ectoplasmDropMultiplierKey = "ectoplasmDropMultiplier";
        
        static string invincibilityTimeMultiplierKey = "invincibilityTimeMultiplier";
        
        static string chainDrainMultiplierKey = "chainDrainMultiplier";
        
        static string heartDrainMultiplierKey = "heartDrainMultiplier";
        
        static string fireDamageMultiplierKey = "fireDamageMultiplier";
        
        static string poisonDamageMultiplierKey = "poisonDamageMultiplier";
        
        static string physicalDamageMultiplierKey = "physicalDamageMultiplier";
        
        static string projectileDamageMultiplierKey = "projectileDamageMultiplier";
        
        static string speedMultiplierKey = "speedMultiplier";
        
        static string bossHealthMultiplierKey = "bossHealthMultiplier";
        
        static string candiesPercentKey = "candiesPercent";
        
        static string cursesPercentKey = "cursesPercent";
        
        static string xpPercentBonusKey = "xpPercentBonus";
        
        static string heartCollectedMultiplierKey = "heartCollectedMultiplier";
        
        static string noDamagePercentChanceKey = "noDamagePercentChance";
        
        static string magnetAttractDistanceKey = "magnetAttractDistance";
        
        static string soulFinalMultiplierKey = "soulFinalMultiplier";
        
        /// <summary>
        /// The last key and the only one for a string value. The charmId setter, SaveToDict,
        /// LoadFromDict, LoadFromSavedData, Reset_charmId and ResetAll all use it.
        /// </summary>
        static string charmIdKey = "charmId";
    }
}
