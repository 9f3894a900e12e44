/*
 * Runs the game's state machine. changeState calls exit on the current state, records the previous
 * and new definitions, then fetches or creates the new state and calls enter. Each definition's
 * state is created once from the type table, initialized with the application controller if it is
 * a CnCState, and cached, so fields persist between visits. Every frame Update advances GameTime
 * and then the current state's update with Time.deltaTime.
 */
using System;
using System.Collections.Generic;
using Solvavan9.Scripting.States;
using UnityEngine;

public class StateController : Controller
{
    /// <summary>
    /// Several definitions share one type, for example GAME_CONTINUE and GAME_REVIVE, but the cache
    /// is keyed by definition, so each still gets its own instance.
    /// </summary>
    private static readonly Dictionary<StateDefinition, Type> s_stateTypes = new Dictionary<StateDefinition, Type>
    {
        { StateDefinition.LOADING, typeof(LoadingState) },
        { StateDefinition.LOAD_GAME_PROGRESS, typeof(LoadGameProgress) },
        { StateDefinition.INTRO_CUTSCENE, typeof(IntroCutsceneState) },
        { StateDefinition.INTRO_CC_CUTSCENE, typeof(IntroCCState) },
        { StateDefinition.FLASHLIGHT_SELECT, typeof(FlashlightSelectState) },
        { StateDefinition.LEVEL_SELECT, typeof(LevelSelectState) },
        { StateDefinition.STORE, typeof(StoreState) },
        { StateDefinition.TUTORIAL_GAMEPLAY, typeof(TutorialStateGameplay) },
        { StateDefinition.GAME_START, typeof(GameStartState) },
        { StateDefinition.GAME_COUNT_DOWN, typeof(GameCountdownState) },
        { StateDefinition.GAME_COUNT_DOWN_CC, typeof(GameCountdownState) },
        { StateDefinition.GAME_UPDATE, typeof(GameUpdateState) },
        { StateDefinition.GAME_PAUSE, typeof(GamePauseState) },
        { StateDefinition.GAME_OBTAIN_ITEM, typeof(GameObtainItemState) },
        { StateDefinition.GAME_TREASURE_THINK, typeof(GameTreasureThinkState) },
        { StateDefinition.GAME_EXIT_ROOM, typeof(GameExitRoomState) },
        { StateDefinition.TALK_TO_NPC, typeof(TalkToNPCState) },
        { StateDefinition.GAME_BOSS_INCOMING, typeof(GameBossIncoming) },
        { StateDefinition.GAME_BOSS_DEAD, typeof(GameBossDeathState) },
        { StateDefinition.GAME_BOSS_DEAD_CC, typeof(GameBossDeathCCState) },
        { StateDefinition.GAME_CONTINUE, typeof(GameContinueState) },
        { StateDefinition.GAME_REVIVE, typeof(GameContinueState) },
        { StateDefinition.GAME_COMPLETE, typeof(GameCompleteState) }
    };

    private Dictionary<StateDefinition, State> m_states = new Dictionary<StateDefinition, State>();
    private State m_current;

    public StateDefinition currentState { get; private set; }
    public StateDefinition lastState { get; private set; }

    public State getState()
    {
        return m_current;
    }

    public void changeState(StateDefinition p_state)
    {
        // Exit runs before the new state is chosen; on the first change there is no state to exit,
        // and lastState takes the enum's default value.
        if (m_current != null)
            m_current.exit();

        lastState = currentState;
        currentState = p_state;
        DebugConsole.Log("State: " + p_state);
        m_current = getOrCreateState(p_state);
        m_current.enter();
    }

    private State getOrCreateState(StateDefinition p_state)
    {
        State state;
        if (!m_states.TryGetValue(p_state, out state))
        {
            // A definition missing from the table throws KeyNotFoundException here, before the
            // cache or the current state changes.
            state = (State)Activator.CreateInstance(s_stateTypes[p_state]);
            CnCState cncState = state as CnCState;
            if (cncState != null)
                cncState.initialize(m_controller);
            m_states[p_state] = state;
        }
        return state;
    }

    void Update()
    {
        GameTime.update();

        if (m_current != null)
            m_current.update(Time.deltaTime);
    }
}
