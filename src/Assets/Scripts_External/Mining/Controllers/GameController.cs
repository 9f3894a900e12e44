/*
 * Drives a single run. InitializeGame builds a fresh GameState when none is valid, places the
 * start at the chosen room, and folds the current flashlight's charms into it through
 * SetupStatsForFlashlight and evaluateCharm. GenerateTreasuresForRun then fills the run's treasure
 * and NPC queues. createRoom, createPlayer and createEntranceDoor load prefabs by the room key
 * held in gameState, and the room must exist first because the player and entrance are placed on
 * its floor. Treasures and the maltose machine change the player's health and the gameState
 * modifiers, then SaveCheckpoint copies health back into gameState and persists it.
 */
using UnityEngine;
using DG.Tweening;
using GameDataEditor;

using System;
using System.Linq;
using System.Collections.Generic;


public class GameController : CnCController
{
  /// <summary>
  /// Number of treasure keys GenerateTreasuresForRun writes into gameState.queuedTreasures on each
  /// generation.
  /// </summary>
  public const int MAX_TREASURES = 15;
  public const int TREASURES_PER_ROOM = 3;

   /// <summary>
   /// Both events start with an empty delegate, so invoking them with no subscribers does not
   /// throw.
   /// </summary>
   public event Action<string> OnFlashlightChanged = delegate (string a) {};
  public event Action<string> OnRoomCreated = delegate (string a) { };
  public NPCEntity currentNPC { get; set; }
  public Room currentRoom { get { return m_currentRoom; } }
  public Player player { get { return m_player; } }
  public Door currentDoor { get { return m_currentDoor; } }
  public TreasurePedastal currentPedastal { get { return m_currentPedastal; } }

  /// <summary>
  /// Looked up on every read from the player data by the gameState flashlight key, so it follows
  /// changes to gameState.currentFlashlight with no caching.
  /// </summary>
  public FlashlightState currentFlashlight{ get { return m_dataController.playerData.GetFlashlightState(gameState.currentFlashlight);}}
  public bool disableSpawning;
  public GameState gameState;
  [HideInInspector] public GameMode m_gameMode;
  [HideInInspector] public string m_startingRoomName;

  [HideInInspector] public BossGift currentGift;

  
  [HideInInspector] public PhantomKingOmega phantomKingOmega;
  protected Room m_currentRoom;
  protected Player m_player;
  protected Transform m_entranceDoor;
  protected ApplicationController m_appController;
  protected PrefabController m_prefabController;
  protected Door m_currentDoor;
  protected TreasurePedastal m_currentPedastal;

  [HideInInspector] public string charmReward;
  [HideInInspector] public string flashlightReward;

  public bool shouldResetSpeedRunTimer;

  /// <summary>
  /// Built fresh by each GenerateTreasuresForRun call and used there to draw the run's NPC list
  /// from npcOptions.
  /// </summary>
  private Selectionator.Selector npcSelector;
  private List<NPCSelector> npcOptions;

  public override void Initialize()
  {
    base.Initialize();

    m_appController = ApplicationController.Instance;
    m_prefabController = m_appController.GetController<PrefabController>();
  }

  /// <summary>
  /// Copies the live player health into gameState when a player exists, then saves the state
  /// whether or not a player exists. Callers that change health must do so before calling this, or
  /// the old values are saved.
  /// </summary>
  public void SaveCheckpoint()
  {
    if(m_player)
    {
      gameState.hp = m_player.health.currentHealth;
      gameState.maxHp = m_player.health.maxHealth;
      gameState.shp = m_player.health.currentArmor;
    }

    m_dataController.SaveGameState();
  }

  public void ResetGameState()
  {
    gameState = new GameState();
	// Persists the new empty state right away, so the previous run's saved state is replaced on
	// disk as well as in memory.
	m_dataController.SaveGameState();
  }

  public void InitializeGame()
  {
    // An existing valid state is kept as it is, which lets a saved run resume. Only a missing or
    // invalid state gets the defaults below.
    if(gameState == null || !gameState.valid)
    {
      gameState = new GameState();

      gameState.gameMode = m_gameMode; 
      gameState.currentRoom = m_startingRoomName;
      // Health is counted in quarters of a heart: 3 hearts give maxHp 12, and soul hearts use the
      // same factor for shp.
      gameState.maxHp = m_dataController.playerData.heartData.hearts * 4;
      gameState.hp = gameState.maxHp;
      gameState.shp = m_dataController.playerData.heartData.soulHearts * 4;
      gameState.generateNewTreasures = true;
      gameState.currentFlashlight = m_dataController.playerData.lastFlashlight;

      // Each supported starting room sets the room it follows, its position in the room sequence
      // and how many rooms count as cleared. For example, starting in the undead room sets
      // lastRoom to the hell room, index 4 and 2 rooms cleared. A starting room not listed here
      // keeps the GameState defaults for these fields.
      if(gameState.currentRoom.Equals(GDEItemKeys.Room_HauntedRoom))
      {
        gameState.currentRoomIndex = 0;
        gameState.totalRoomsCleared = 0;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_HellRoom))
      {
        gameState.lastRoom = GDEItemKeys.Room_HauntedRoom;
        gameState.currentRoomIndex = 2;
        gameState.totalRoomsCleared = 1;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_UndeadRoom))
      {
        gameState.lastRoom = GDEItemKeys.Room_HellRoom;
        gameState.currentRoomIndex = 4;
        gameState.totalRoomsCleared = 2;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_GooeyRoom))
      {
        gameState.lastRoom = GDEItemKeys.Room_UndeadRoom;
        gameState.currentRoomIndex = 6;
        gameState.totalRoomsCleared = 3;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_PumpkinRoom))
      {
        gameState.lastRoom = GDEItemKeys.Room_GooeyRoom;
        gameState.currentRoomIndex = 8;
        gameState.totalRoomsCleared = 4;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_EvilRoom))
      {
        gameState.lastRoom = GDEItemKeys.Room_PumpkinRoom;
        gameState.currentRoomIndex = 10;
        gameState.totalRoomsCleared = 5;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_HallsOfSorrowCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_EvilRoom;
        gameState.currentRoomIndex = 11;
        gameState.totalRoomsCleared = 6;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_EmberCellarCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_HallsOfSorrowCC;
        gameState.currentRoomIndex = 13;
        gameState.totalRoomsCleared = 7;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_UndeadLibraryCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_EmberCellarCC;
        gameState.currentRoomIndex = 15;
        gameState.totalRoomsCleared = 8;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_DinetteOfDoomCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_UndeadLibraryCC;
        gameState.currentRoomIndex = 17;
        gameState.totalRoomsCleared = 9;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_BotanicalBallroomCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_DinetteOfDoomCC;
        gameState.currentRoomIndex = 19;
        gameState.totalRoomsCleared = 10;
      }
      else if(gameState.currentRoom.Equals(GDEItemKeys.Room_ShudderShadeStudyCC))
      {
        gameState.lastRoom = GDEItemKeys.Room_BotanicalBallroomCC;
        gameState.currentRoomIndex = 21;
        gameState.totalRoomsCleared = 11;
      }

      // Must run after maxHp, hp and shp are set, because evaluateCharm adds charm modifiers on
      // top of these base values.
      SetupStatsForFlashlight();

	  shouldResetSpeedRunTimer = true;

      // Marking the state valid makes later InitializeGame calls keep this state instead of
      // rebuilding it.
      gameState.valid = true;
      gameState.speedRunValid = true;

    }
  }

  /// <summary>
  /// Only records the key as the player's last flashlight and raises OnFlashlightChanged.
  /// gameState.currentFlashlight is not touched, so the running game keeps its flashlight until the
  /// state is rebuilt from lastFlashlight.
  /// </summary>
  public void setFlashlight(String  p_flashlightKey)
  {
    var dataController = m_controller.GetController<DataController>();
    var playerData = dataController.playerData;
    playerData.lastFlashlight = p_flashlightKey;
    OnFlashlightChanged(p_flashlightKey);
  }

  public void GenerateTreasuresForRun()
  {
    // The flag is cleared straight away, so treasures are generated once per run until something
    // sets generateNewTreasures again.
    if(!gameState.generateNewTreasures)
      return;
    gameState.generateNewTreasures = false;
    List<GDETreasureData> allCandies = GDEDataManager.GetAllItems<GDETreasureData>();
    // Inactive treasures are dropped before splitting, so neither pool can offer them.
    allCandies.RemoveAll(x => !x.active);
    List<GDETreasureData> candies = allCandies.FindAll(x => x.treasureType.Equals("CANDY"));
    List<GDETreasureData> curses = allCandies.FindAll(x => x.treasureType.Equals("CURSE"));

    //modify the treasures based on the current charms equipted
    FlashlightState flashlightState = m_dataController.playerData.GetFlashlightState(gameState.currentFlashlight);
    if(flashlightState.charms.Contains(GDEItemKeys.Charm_rallyCharm))
    {
      candies.RemoveAll(x => x.Key == GDEItemKeys.Treasure_YoloHaloBar);
    }
    if(flashlightState.charms.Contains(GDEItemKeys.Charm_bubbleGumCharm))
    {
      candies.RemoveAll(x => x.Key == GDEItemKeys.Treasure_MoonlitBubblegum);
      candies.RemoveAll(x => x.Key == GDEItemKeys.Treasure_ZappyTaffy);
    }

    // When moonlit bubblegum is still in the pool, a coin flip removes either it or zappy taffy,
    // so a run never offers both. With the bubble gum charm both were already removed above.
    if (candies.Any(x => x.Key == GDEItemKeys.Treasure_MoonlitBubblegum))
    {
      if (UnityEngine.Random.value >= 0.5f)
      {
        candies.RemoveAll(x => x.Key == GDEItemKeys.Treasure_MoonlitBubblegum);
      }
      else
      {
        candies.RemoveAll(x => x.Key == GDEItemKeys.Treasure_ZappyTaffy);
      }
    }

    // Treasures the player already holds are taken out of both pools so they are not offered
    // again.
    candies.RemoveAll(x => gameState.equipedTreasures.Any(y => y == x.Key));
    curses.RemoveAll(x => gameState.equipedTreasures.Any(y => y == x.Key));

    // Fisher-Yates shuffle. The integer Random.Range excludes its upper bound, so index i swaps
    // with a random index from i to the last element. Each ordering is equally likely.
    for (int i = 0; i < candies.Count; i++)
    {
      GDETreasureData temp = candies[i];
      int randomIndex = UnityEngine.Random.Range(i, candies.Count);
      candies[i] = candies[randomIndex];
      candies[randomIndex] = temp;
    }

    for (int i = 0; i < curses.Count; i++)
    {
      GDETreasureData temp = curses[i];
      int randomIndex = UnityEngine.Random.Range(i, curses.Count);
      curses[i] = curses[randomIndex];
      curses[randomIndex] = temp;
    }

    Queue<GDETreasureData> candyQueue = new Queue<GDETreasureData>(candies);
    Queue<GDETreasureData> cursesQueue = new Queue<GDETreasureData>(curses);

    gameState.currentTreasureIndex = 0;
    gameState.queuedTreasures = new List<string>();

    // Each slot is decided by two random rolls weighted by candiesPercent and cursesPercent, and
    // the higher roll wins, with ties going to candy. For example, with candiesPercent 1 and
    // cursesPercent 0.5, a curse wins about 25% of the time.
    for(int i = 0; i < MAX_TREASURES; ++i)
    {
      float candyRand  = UnityEngine.Random.Range(0f, gameState.candiesPercent);
      float curseRand  = UnityEngine.Random.Range(0f, gameState.cursesPercent);

      // Once both queues are exhausted they are rebuilt from the shuffled lists, so later slots
      // repeat the same order from the start.
      if (cursesQueue.Count <= 0 && candyQueue.Count <= 0)
      {
        candyQueue = new Queue<GDETreasureData>(candies);
        cursesQueue = new Queue<GDETreasureData>(curses);
      }
      else
      if (candyRand >= curseRand && candyQueue.Count <= 0)
      {
        // The candy roll won but no candies remain. Setting the curse roll to infinity makes the
        // comparison below pick a curse instead.
        curseRand = Mathf.Infinity;
      }
      else
      if (curseRand >= candyRand && cursesQueue.Count <= 0)
      {
        // The mirror case: a curse won but none remain, so the candy roll is forced to win.
        candyRand = Mathf.Infinity;
      }

      if(candyRand >= curseRand)
      {
        GDETreasureData data = candyQueue.Dequeue();  
        gameState.queuedTreasures.Add(data.Key);
      }
      else
      {
        GDETreasureData data = cursesQueue.Dequeue();
        gameState.queuedTreasures.Add(data.Key);
      }
    }

    //generate npc stuff
    gameState.npcs = new List<string>();
    gameState.currentNpcIndex = 0;
    npcSelector = new Selectionator.Selector(Selectionator.SelectionPivot.Mean, Selectionator.SelectionRange.All);

    npcOptions = new List<NPCSelector>{
     new NPCSelector(){npc = "NPC_NONE"},
     new NPCSelector(){npc = "PAIGE"},
     new NPCSelector(){npc = "HECTOR"},
     new NPCSelector(){npc = "BUNBER"},
    };

    //Check to see if talvanix is available
    FlashlightState flashlightData = m_dataController.playerData.GetFlashlightState(m_gameController.gameState.currentFlashlight);
    // TALVANIX joins the NPC options only when the flashlight has at least one charm and none of
    // them is the four eyes charm.
    if(flashlightData != null)
    {
      if(flashlightData.charms != null && flashlightData.charms.Count > 0)
      {
        if(!flashlightData.charms.Contains(GDEItemKeys.Charm_fourEyesCharm))
        {
          npcOptions.Add(new NPCSelector(){npc = "TALVANIX"});
        }
      }
    }

    // Fills five NPC slots. The selector may return the same entry more than once, and NPC_NONE is
    // one of the entries it can draw.
    for (int i = 0; i < 5; i++)
    {
      NPCSelector selected = npcSelector.Single(npcOptions);
      gameState.npcs.Add(selected.npc);
    }
  }

  public void SetupStatsForFlashlight()
  {
    PlayerData playerData = m_dataController.playerData;

    // Reads the flashlight from playerData.lastFlashlight. InitializeGame copies that key into
    // gameState.currentFlashlight just before calling this, so both refer to the same flashlight
    // there.
    FlashlightState currentFlashlight = playerData.GetFlashlightState(playerData.lastFlashlight);
    if (currentFlashlight.id.Equals(GDEItemKeys.Flashlight_OllysFlashlight))
    {
      // On Olly's flashlight every charm except the photograph is removed from this state's charm
      // list. The loop runs backwards so RemoveAt does not shift elements that have not been
      // checked yet.
      for (int i = currentFlashlight.charms.Count - 1; i > -1; i--)
      {
        if (!currentFlashlight.charms[i].Equals(GDEItemKeys.Charm_photograph))
        {
          currentFlashlight.charms.RemoveAt(i);
        }
      }
    }
    //cycle the charms and calculate the gameState
    for (int i = 0; i < currentFlashlight.charms.Count; ++i)
    {
      evaluateCharm(currentFlashlight.charms[i]);
    }
  }

  /// <summary>
  /// Adds a journal friend entry for each companion whose spawn flag is set in gameState. The flags
  /// come from charms, treasures and the maltose machine.
  /// </summary>
  public void MeetFriends()
  {
    if(gameState.boobatSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Churra);
    }

    if(gameState.gooberSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Goober);
    }

    if(gameState.hopscotchSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Hopscotch);
    }

    if(gameState.mousseSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Mousse);
    }

    if(gameState.zekeSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Zeke);
    }
    if(gameState.bunberSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Bunber);
    }

    if(gameState.talvanixSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Talvanix);
    }

    if(gameState.reaperSpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Reaper);
    }

    if(gameState.fireflySpawn)
    {
      journal.SetNewFriend(GDEItemKeys.JournalEntry_Firefly);
    }
  }

  public void evaluateCharm(string p_charmId)
  {
    PlayerData playerData = m_dataController.playerData;
    CharmState state = playerData.charmData.GetCharmState(p_charmId);
    // Charms with no stored state for the player contribute nothing.
    if(state == null) return;

    GDECharmUpgradesData upgradeData = CharmUtils.getCharmUpgradeData(state.id, state.level);

    //heart and health stuff
    gameState.maxHp += (upgradeData.heartsModifier * 4);
    // hp is reset to the new maximum after each charm, so a run set up through
    // SetupStatsForFlashlight starts at full health with all heart bonuses included.
    gameState.hp = gameState.maxHp;
    gameState.shp += (upgradeData.soulHeartModifier * 4);

    
    gameState.healAfterRoomAmount += upgradeData.healAfterRoomAmount;
    gameState.healAfterRoom = gameState.healAfterRoom || upgradeData.healAfterRoom;
    gameState.reviveOnDeath = gameState.reviveOnDeath || upgradeData.reviveOnDeath;
    gameState.invincibilityTimeMultiplier *= upgradeData.invincibilityTimeMultiplier;
    gameState.chainDrainMultiplier *= upgradeData.chainDrainMultiplier;
    gameState.heartDrainMultiplier *= upgradeData.heartDrainMultiplier;
    // Damage multipliers are additive and floored at 0.25. For example, 1.0 plus a charm value of
    // -0.9 gives 0.25, not 0.1.
    gameState.fireDamageMultiplier = Mathf.Clamp(gameState.fireDamageMultiplier
      + upgradeData.fireDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.poisonDamageMultiplier = Mathf.Clamp(gameState.poisonDamageMultiplier
      + upgradeData.poisonDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.physicalDamageMultipler = Mathf.Clamp(gameState.physicalDamageMultipler
      + upgradeData.physicalDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.projectileDamageMultiplier = Mathf.Clamp(gameState.projectileDamageMultiplier
      + upgradeData.projectileDamageMultiplier, 0.25f, float.PositiveInfinity);

    gameState.poisonBody = gameState.poisonBody || upgradeData.poisonBody;

    //estes são valores ruins espertinho < 1 faz coisas boas
    gameState.candiesPercent *= upgradeData.candiesPercent;
    gameState.cursesPercent *= upgradeData.cursesPercent;
    gameState.soulRemovalAfterRoom += upgradeData.soulRemovalAfterRoom;

    //souls e ectoplasma 
    gameState.soulGainFromEating += upgradeData.soulGainFromEating;
    gameState.dropEmberStepCount += upgradeData.dropEmberStepCount;

    //bubble gum shield
    gameState.bubbleGumShield = gameState.bubbleGumShield || upgradeData.bubbleGumShield;
    gameState.bubbleGumShieldHealth += upgradeData.bubbleGumShieldHealth;

    //charms aura flashlight post process
    gameState.hasDiscoveryCharm = gameState.hasDiscoveryCharm || upgradeData.charmId.Equals("discoveryCharm");
    gameState.hasShockwaveCharm = gameState.hasShockwaveCharm || upgradeData.charmId.Equals("shockwaveCharm");

    gameState.heartValue *= upgradeData.heartCollectedMultiplier;
    gameState.noDamagePercent += upgradeData.noDamagePercentChance;
    gameState.flashlightsDestroyProjectiles = gameState.flashlightsDestroyProjectiles || upgradeData.flashlightDestroysProjectiles;
    gameState.speedMultiplier *= upgradeData.speedMultiplier;
    gameState.heartDropMultiplier *= upgradeData.heartDropMultiplier;
    gameState.soulHeartDropMultiplier *= upgradeData.soulHeartDropMultiplier;
    gameState.soulDropMultiplier *= upgradeData.soulDropMultiplier;
    gameState.ectoplasmDropMultiplier *= upgradeData.ectoplasmDropMultiplier;
    
    gameState.slippery = gameState.slippery || upgradeData.slippery;
    gameState.gooberSpawn = gameState.gooberSpawn || upgradeData.gooberSpawn;
    gameState.boobatSpawn = gameState.boobatSpawn || upgradeData.boobatSpawn;
    gameState.talvanixSpawn = gameState.talvanixSpawn || upgradeData.talvanixSpawn;
    gameState.hopscotchSpawn = gameState.hopscotchSpawn || upgradeData.hopscotchSpawn;
    gameState.valroVelSpawn = gameState.valroVelSpawn || upgradeData.valroVelSpawn;
    gameState.goldenValroVelSpawn = gameState.goldenValroVelSpawn || upgradeData.goldenValroVelSpawn;
    //has maltose machine
    gameState.maltoseMachineEnabled = gameState.maltoseMachineEnabled || upgradeData.charmId == GDEItemKeys.Charm_inventorsCharm;

    gameState.sugarBombGauge = gameState.sugarBombGauge || upgradeData.sugarBombGauge;
    gameState.candyBurstGauge = gameState.candyBurstGauge || upgradeData.candyBurstGauge;
    gameState.ectoMeter = gameState.ectoMeter || upgradeData.ectoMeter;
    gameState.soulMeter = gameState.soulMeter || upgradeData.soulMeter;
    // Keeps the larger of the current count and the charm's count, so charms do not add their
    // counts together.
    gameState.enemyDestroyCount = (gameState.enemyDestroyCount > upgradeData.enemyDestroyCount)?gameState.enemyDestroyCount:upgradeData.enemyDestroyCount;

    gameState.soulNumber += upgradeData.soulNumber;
    gameState.ectoplasmNumber += upgradeData.ectoplasmNumber;

    gameState.xpPercentBonus += upgradeData.xpPercentBonus;
    gameState.magnetAttractDistance += upgradeData.magnetAttractDistance;
  }

  /// <summary>
  /// Records the treasure as equipped, then applies its health changes in a fixed order: flat heart
  /// changes, percentage scaling, the conversions, heal-all, remove-all, and finally the clamps.
  /// After that it folds its modifiers into gameState, advances the room index and saves. Changing
  /// the order changes the results, because each step reads the health left by the steps before it.
  /// </summary>
  public void addTreasure(string p_treasureId)
  {

    gameState.equipedTreasures.Add(p_treasureId);

    GDETreasureData data = new GDETreasureData(p_treasureId);

    //heart modifiers
    m_player.health.maxHealth += data.heartsModifier * 4;
    m_player.health.currentHealth += data.heartsModifier * 4;
    m_player.health.currentArmor += data.soulHeartModifier * 4;
    //--modifiers new data 
    m_player.health.maxHealth += (data.maxheartsModifier * 4);
    // The percentage modifier scales the maximum and truncates to an int. For example, maxHealth
    // 13 with 0.5 becomes 6.
    m_player.health.maxHealth = (int)(m_player.health.maxHealth * data.heartPercentModifier);
    m_player.health.currentArmor = (int)(m_player.health.currentArmor * data.soulHeartPercentModifier);
    // The additive percentage is taken from the already scaled maximum and added to both current
    // and maximum. For example, maxHealth 12 with 0.25 adds 3 to each.
    int heartPercentAdditive = (int)(m_player.health.maxHealth * data.heartPercentAdditiveModifier);
    m_player.health.currentHealth += heartPercentAdditive;
    m_player.health.maxHealth += heartPercentAdditive;

    int soulHeartPercentAdditive = (int)(m_player.health.currentArmor * data.soulHeartPercentAdditiveModifier);
    m_player.health.currentArmor += soulHeartPercentAdditive;

    // Moves the empty part of the heart bar into armor. For example, max 12 and current 8 give max
    // 8 and 4 more armor.
    if (data.convertMissingHearts)
    {
      int missingHearts = m_player.health.maxHealth - m_player.health.currentHealth;
      m_player.health.maxHealth = m_player.health.currentHealth;
      m_player.health.currentArmor += missingHearts;
    }

    // The opposite conversion: all armor becomes both maximum and current health, and armor drops
    // to zero.
    if (data.convertSoulHeartPoints)
    {
      m_player.health.maxHealth += m_player.health.currentArmor;
      m_player.health.currentHealth += m_player.health.currentArmor;
      m_player.health.currentArmor = 0;
    }

    if (data.healAll)
    {
      m_player.health.currentHealth = m_player.health.maxHealth;
    }

    if (data.removeAllHearts)
    {
      m_player.health.maxHealth = 0;
      m_player.health.currentHealth = 0;
    }

    // If nothing is left in either pool, the player is kept alive with one armor point and no
    // heart containers.
    if (m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
    {
      m_player.health.currentArmor = 1;
      m_player.health.maxHealth = 0;
    }

    if (m_player.health.maxHealth < 0)
    {
      m_player.health.maxHealth = 0;
    }
    if (m_player.health.currentHealth < 0)
    {
      m_player.health.currentHealth = 0;
    }

    // Current health never exceeds the maximum after the clamps above.
    if (m_player.health.currentHealth > m_player.health.maxHealth)
    {
      m_player.health.currentHealth = m_player.health.maxHealth;
    }
    gameState.reviveOnDeath = gameState.reviveOnDeath || data.reviveOnDeath;
    // Treasures scale these gameState values multiplicatively. The maltose machine adds its
    // modifiers instead.
    gameState.invincibilityTimeMultiplier *= data.invincibilityTimeMultiplier;

    //score modifier
    gameState.soulValue *= data.soulValueMultiplier;
    gameState.healAfterRoom = gameState.healAfterRoom || data.fullHeartsAfterRoomClear;
    //speed modifier
    gameState.speedMultiplier *= data.speedMultiplier;
    gameState.chainDrainMultiplier *= data.chainDrainMultiplier;
    gameState.heartFillMultiplier *= data.heartFillMultiplier;
    gameState.heartDrainMultiplier *= data.heartDrainMultiplier;
 
    gameState.fireDamageMultiplier = Mathf.Clamp(gameState.fireDamageMultiplier 
      + data.fireDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.poisonDamageMultiplier = Mathf.Clamp(gameState.poisonDamageMultiplier
      + data.poisonDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.physicalDamageMultipler = Mathf.Clamp(gameState.physicalDamageMultipler
      + data.physicalDamageMultiplier, 0.25f, float.PositiveInfinity);
    gameState.projectileDamageMultiplier = Mathf.Clamp(gameState.projectileDamageMultiplier
      + data.projectileDamageMultiplier, 0.25f, float.PositiveInfinity);

    //poison player
    gameState.poisonBody = gameState.poisonBody || data.poisonBody;
    //fire immunity
    gameState.floorHazardImmunity = gameState.floorHazardImmunity || data.floorHazardImmunity;

    //bubble gum shield
    gameState.bubbleGumShield = gameState.bubbleGumShield || data.bubbleGumShield;
    gameState.bubbleGumShieldHealth += data.bubbleGumShieldHealth;

    //loot modifiers
    gameState.heartDropMultiplier *= data.heartDropMultiplier;
    gameState.soulHeartDropMultiplier *= data.soulHeartDropMultiplier;
    gameState.soulDropMultiplier *= data.soulDropMultiplier;
    gameState.soulHeartValue *= data.soulHeartValueMultiplier;

    //animal friends
    gameState.reaperSpawn = gameState.reaperSpawn || data.summonReaper;
    gameState.fireflySpawn = gameState.fireflySpawn || data.summonFirefly;
    gameState.mousseSpawn = gameState.mousseSpawn || data.summonMousse;
    gameState.bunberSpawn = gameState.bunberSpawn || data.summonBunber;
    gameState.zekeSpawn = gameState.zekeSpawn || data.summonZeke;
    gameState.spicyFeet = gameState.spicyFeet || data.spicyFeet;
    gameState.voidMolli = gameState.voidMolli || data.voidMolli;
    gameState.zappyMolli = gameState.zappyMolli || data.zappyMolli;
    gameState.slippery = gameState.slippery || data.slippery;

    // Applies the new modifiers to the player before SaveCheckpoint copies the player's health
    // into gameState.
    m_player.applyModifications();
    gameState.IncrementRoomIndex();
    SaveCheckpoint();
  }

  /// <summary>
  /// Uses the same heart steps as addTreasure but adds removeHalfHearts and has no percentage or
  /// conversion steps. The gameState changes here are additive and clamped at zero, not multiplied.
  /// It does not advance the room index.
  /// </summary>
  public void UseMaltoseMachine(MaltoseData _maltoseData)
  {
    //heart modifiers
    MaltoseData data = _maltoseData;
    m_player.health.maxHealth += data.heartsModifier * 4;
    m_player.health.currentHealth += data.heartsModifier * 4;
    m_player.health.currentArmor += data.soulHeartModifier * 4;
    //--modifiers new data 
    m_player.health.maxHealth += (data.maxHeartsModifier * 4);
    if (data.healAll)
    {
      m_player.health.currentHealth = m_player.health.maxHealth;
    }
    if (data.removeAllHearts)
    {
      m_player.health.maxHealth = 0;
      m_player.health.currentHealth = 0;
    }
    if (data.removeHalfHearts)
    {
      // Halves the maximum with truncation, for example 13 to 6, then lowers current health to the
      // new maximum if it was above it.
      m_player.health.maxHealth = (int)(m_player.health.maxHealth * 0.5f);
      m_player.health.currentHealth = m_player.health.currentHealth > m_player.health.maxHealth ? m_player.health.maxHealth : m_player.health.currentHealth;
    }
    if (m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
    {
      m_player.health.currentArmor = 1;
      m_player.health.maxHealth = 0;
    }
    if (m_player.health.maxHealth < 0)
    {
      m_player.health.maxHealth = 0;
    }
    if (m_player.health.currentHealth < 0)
    {
      m_player.health.currentHealth = 0;
    }
    if (m_player.health.currentHealth > m_player.health.maxHealth)
    {
      m_player.health.currentHealth = m_player.health.maxHealth;
    }
    gameState.reviveOnDeath = gameState.reviveOnDeath || data.reviveOnDeath;
    // Modifiers here are additive offsets. Clamping at zero keeps a negative modifier from turning
    // the multiplier negative.
    gameState.invincibilityTimeMultiplier = Mathf.Clamp(gameState.invincibilityTimeMultiplier + data.invincibilityTimeModifier, 0, float.PositiveInfinity);

    //score modifier
    gameState.soulValue = Mathf.Clamp(gameState.soulValue + data.soulValueModifier, 0, float.PositiveInfinity);
    gameState.healAfterRoom = gameState.healAfterRoom || data.healAfterRoom;
    //speed modifier
    gameState.speedMultiplier += data.speedModifier;
    gameState.chainDrainMultiplier = Mathf.Clamp(gameState.chainDrainMultiplier + data.chainDrainModifier, 0, float.PositiveInfinity);
    gameState.heartFillMultiplier = Mathf.Clamp(gameState.heartFillMultiplier + data.heartFillModifier, 0, float.PositiveInfinity);
    gameState.heartDrainMultiplier = Mathf.Clamp(gameState.heartDrainMultiplier + data.heartDrainModifier, 0, float.PositiveInfinity);

    gameState.fireDamageMultiplier = Mathf.Clamp(gameState.fireDamageMultiplier + data.fireDamageModifier, 0.25f, float.PositiveInfinity);
    gameState.poisonDamageMultiplier = Mathf.Clamp(gameState.poisonDamageMultiplier + data.poisonDamageModifier, 0.25f, float.PositiveInfinity);
    gameState.physicalDamageMultipler = Mathf.Clamp(gameState.physicalDamageMultipler + data.physicalDamageModifier, 0.25f, float.PositiveInfinity);
    gameState.projectileDamageMultiplier = Mathf.Clamp(gameState.projectileDamageMultiplier + data.projectileDamageModifier, 0.25f, float.PositiveInfinity);

    //poison player
    gameState.poisonBody = gameState.poisonBody || data.poisonBody;
    //fire immunity
    gameState.floorHazardImmunity = gameState.floorHazardImmunity || data.floorHazardImmunity;

    //bubble gum shield
    gameState.bubbleGumShield = gameState.bubbleGumShield || data.bubbleGumShield;
    // Shield health is kept between 0 and 3 inclusive.
    gameState.bubbleGumShieldHealth = Mathf.Clamp(gameState.bubbleGumShieldHealth + data.bubbleGumShieldHealth,0,3);

    //loot modifiers
    gameState.heartDropMultiplier = Mathf.Clamp(gameState.heartDropMultiplier + data.heartDropModifier,0,float.PositiveInfinity);
    gameState.soulHeartDropMultiplier = Mathf.Clamp(gameState.soulHeartDropMultiplier + data.soulHeartDropModifier, 0,float.PositiveInfinity);

    //animal friends
    gameState.reaperSpawn = gameState.reaperSpawn || data.reaperSpawn;
    gameState.fireflySpawn = gameState.fireflySpawn || data.fireflySpawn;
    gameState.mousseSpawn = gameState.mousseSpawn || data.mousseSpawn;
    gameState.bunberSpawn = gameState.bunberSpawn || data.bunberSpawn;
    gameState.zekeSpawn = gameState.zekeSpawn || data.zekeSpawn;

    //chiles negros
    gameState.spicyFeet = gameState.spicyFeet || data.spicyFeet;
    gameState.voidMolli = gameState.voidMolli || data.voidMolli;
    gameState.zappyMolli = gameState.zappyMolli || data.zappyMolli;
    gameState.slippery = gameState.slippery || data.slippery;

    m_player.applyModifications();
    // A treasure room is also asked to reapply modifications so it reflects the new state.
    if (m_currentRoom is TreasureRoom)
    {
      TreasureRoom room = m_currentRoom as TreasureRoom;
      room.applyModifications();
    }
    SaveCheckpoint();
  }

  public Room createRoom()
  {
    // Only one room exists at a time: the previous room object is destroyed before the next one is
    // loaded.
    if (m_currentRoom != null )
    {
      GameObject.Destroy(m_currentRoom.gameObject);
    }

    // The prefab is looked up in Resources under the gameState room key. When no prefab matches
    // the key, the room is taken from GameSettings.roomOrder at the current index.
    GameObject roomPrefab = Resources.Load<GameObject>("Prefabs/Rooms/" + gameState.currentRoom);

    if(roomPrefab == null)
    {

      // returns to node first room
      if (gameState.currentRoomIndex >= GameSettings.roomOrder.Count)
      {
        // When the index is past the end of roomOrder, it is set to 21 and the room name is read
        // from that slot.
        gameState.currentRoomIndex = 21;
        gameState.currentRoom = GameSettings.roomOrder[gameState.currentRoomIndex];
      }
      else
      {
        gameState.currentRoom = GameSettings.roomOrder[gameState.currentRoomIndex];
      }

      roomPrefab = Resources.Load<GameObject>("Prefabs/Rooms/" + gameState.currentRoom);
    }

    GameObject roomInstance = GameObject.Instantiate(roomPrefab);
    roomInstance.transform.position = Vector2.zero;
    m_currentRoom = roomInstance.GetComponent<Room>();
    m_currentRoom.initialize();

    // Subscribers are notified only after the new room has been initialized.
    OnRoomCreated(gameState.currentRoom);
    return m_currentRoom;
  }

  /// <summary>
  /// Reuses the existing player between rooms by resetting its animation and position. A new player
  /// is instantiated only on the first call. Both paths read the current room's floor, so
  /// createRoom must have run first.
  /// </summary>
  public Player createPlayer()
  {
    if(m_player != null)
    {
      m_player.animator.Play("idle");
      // The player starts at x = -1 on floor row 0, the same spot where createEntranceDoor places
      // the entrance.
      m_player.position = new Vector2(-1.0f, m_currentRoom.getFloorYPos(0));
      m_player.setupForRoomEntrance();
    }else 
    {
      GameObject player = Resources.Load<GameObject>("Prefabs/Entities/Characters/Player");
      GameObject playerInstance = GameObject.Instantiate(player);
      playerInstance.transform.position = new Vector2(-1.0f, m_currentRoom.getFloorYPos(0));
      m_player = playerInstance.GetComponent<Player>();
      m_player.initialize();
    }

    return m_player;
  }
 
  /// <summary>
  /// Replaces any previous entrance object with the prefab named Entrance_ followed by the current
  /// room key.
  /// </summary>
  public Transform createEntranceDoor()
  {
    if(m_entranceDoor != null)
    {
      GameObject.Destroy(m_entranceDoor.gameObject);
    }

    string entrancePrefabPath = string.Format("Prefabs/Entrances/Entrance_{0}", gameState.currentRoom);  
    GameObject entrancePrefab = Resources.Load<GameObject>(entrancePrefabPath);
    GameObject entranceInstance = GameObject.Instantiate(entrancePrefab);
    entranceInstance.transform.position = new Vector2(-1.0f, m_currentRoom.getFloorYPos(0));
    m_entranceDoor = entranceInstance.transform;

    return m_entranceDoor;
  }


  /// <summary>
  /// Only rooms of the NormalRoom type have a door to enable. Any other room type is left
  /// unchanged.
  /// </summary>
  public void makeDoorAvailable()
  {
    if(m_currentRoom is NormalRoom)
    {
      NormalRoom room = m_currentRoom as NormalRoom;
      room.door.enable();
    }
  }

  public void setCurrentDoor(Door p_door)
  {
    m_currentDoor = p_door;
  }

  /// <summary>
  /// The HUD is updated with the pedestal, including null, before the state changes. A pedestal
  /// switches the game into the treasure-think state, and null returns it to normal updates.
  /// </summary>
  public void setCurrentPedastal(TreasurePedastal p_pedastal)
  {
    m_currentPedastal = p_pedastal;

    GameHud hud = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
    hud.setTreasurePedastal(m_currentPedastal);
    
    if(m_currentPedastal == null)
    {
      m_stateController.changeState(StateDefinition.GAME_UPDATE);
    }else
    {
      m_stateController.changeState(StateDefinition.GAME_TREASURE_THINK);
    }
  }

  public void spawnHeartFromHud()
  {
    // No hearts spawn from the HUD until the gameplay tutorial is finished.
    if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished) return;
    string prefabName = GDEItemKeys.Pickup_heart;
    // A player with no heart containers gets a soul heart instead, since a normal heart would have
    // no room to fill.
    if(m_player.health.maxHealth <= 0)
    {
      prefabName = GDEItemKeys.Pickup_soulHeart;
    }

    GDEPickupData pickupData = new GDEPickupData(prefabName);
    PickupEntity pickup = m_currentRoom.Spawn<PickupEntity>(EntityType.PICKUP, pickupData.prefab, true, true);
    if(pickup)
    {
      pickup.initialize();
      pickup.setPickupData(pickupData);
      pickup.position = new Vector2(0.0f, 3.0f);
      // The target is a random x between -1.5 and 1.5 on a random floor row from 0 to 3, because
      // the integer Random.Range excludes 4.
      Vector2 pos = new Vector2(UnityEngine.Random.Range(-1.5f, 1.5f), m_currentRoom.getFloorYPos(UnityEngine.Random.Range(0, 4)));
      // With a magnet and missing health the pickup jumps straight to the player. Otherwise it
      // tweens from (0, 3) to the target over 2 seconds and starts idling when the tween
      // completes.
      if (gameState.magnetAttractDistance > 0 && m_player.health.currentHealth < m_player.health.maxHealth) { pickup.instantToPlayer(); }
      else { pickup.transform.DOMove(pos, 2.0f).OnComplete(pickup.startIdle); }
      
    }
  }

  /// <summary>
  /// Souls are drawn from 100 to 149 and ectoplasm from 10 to 19, since the integer Random.Range
  /// excludes its upper bound. The boss flashlight is included only if the flashlight table reports
  /// it obtained at the current bonus. A charm is included when Random.value exceeds the value from
  /// GetRandomValueForGiftCharm, and otherwise the field is an empty string.
  /// </summary>
  public GiftContents GetGiftContents()
  {
    return new GiftContents
    {
      souls = UnityEngine.Random.Range(100, 150),
      ectoplasm = UnityEngine.Random.Range(10, 20),
      flashlight = m_dataController.playerData.bossFlashlightTable.ObtainedFlashlight(GetBossFlashlightName(),GetPercentageBonus()) ? GetBossFlashlightName() : string.Empty,
      charm = UnityEngine.Random.value > GetRandomValueForGiftCharm() ? GetBossGiftCharm() : string.Empty,
    };
  }

  /// <summary>
  /// Same as GetGiftContents, except that with Olly's flashlight the charm is always the photograph
  /// and no random draw is made for it.
  /// </summary>
  public GiftContents GetGiftContentsPKO()
  {
    return new GiftContents
    {
      souls = UnityEngine.Random.Range(100, 150),
      ectoplasm = UnityEngine.Random.Range(10, 20),
      flashlight = m_dataController.playerData.bossFlashlightTable.ObtainedFlashlight(GetBossFlashlightName(),GetPercentageBonus()) ? GetBossFlashlightName() : string.Empty,
      charm = gameState.currentFlashlight.Equals(GDEItemKeys.Flashlight_OllysFlashlight) ? GDEItemKeys.Charm_photograph : 
      UnityEngine.Random.value > GetRandomValueForGiftCharm() ? GetBossGiftCharm() : string.Empty,
    };
  }

  private float GetRandomValueForGiftCharm()
  {
    return 0.05f + GetPercentageBonus();
  }

  /// <summary>
  /// Returns 0 when there is no valid state or flashlight. With the discovery charm equipped it
  /// returns 0.1 above level 1 and 0.05 at level 1 or below. Without that charm it also returns 0.
  /// </summary>
  public float GetPercentageBonus()
  {
    if (gameState == null || !gameState.valid || String.IsNullOrEmpty(gameState.currentFlashlight))
      return 0;

    if (m_dataController.playerData.HasCharmEquipped(gameState.currentFlashlight, GDEItemKeys.Charm_discoveryCharm))
    {
      CharmState state = m_dataController.playerData.charmData.GetCharmState(GDEItemKeys.Charm_discoveryCharm);
      return (state.level > 1) ? 0.1f : 0.05f;
    }
    return 0.0f;
  }

  /// <summary>
  /// Maps the current boss room from gameState to the flashlight that boss can give. Any other room
  /// yields an empty string, which the gift code passes to the flashlight table as the name.
  /// </summary>
  public string GetBossFlashlightName()
  {
    if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_HallsOfSorrowCC))
    {
      return GDEItemKeys.Flashlight_KingsBeacon;
    }
    else if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_EmberCellarCC))
    {
       return GDEItemKeys.Flashlight_HotHeadsChamberstick;
    }
    else if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_UndeadLibraryCC))
    {
      return GDEItemKeys.Flashlight_NecroScythe;
    }
    else if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_DinetteOfDoomCC))
    {
      return GDEItemKeys.Flashlight_WormLight;
    }
    else if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_BotanicalBallroomCC))
    {
      return GDEItemKeys.Flashlight_JackOSlashBlade;
    }
    else if(gameState.GetCurrentBossRoom().Equals(GDEItemKeys.Room_ShudderShadeStudyCC))
    {
      return GDEItemKeys.Flashlight_PhantomsLantern;
    }
    return string.Empty;
  }

	/// <summary>
	/// Draws a rare gift from the player's drop tables at the current percentage bonus and returns
	/// its id.
	/// </summary>
	public string GetBossGiftCharm()
	{
		return m_dataController.playerData.dropTables.GetRareGiftDrop(GetPercentageBonus()).id;
	}

}
