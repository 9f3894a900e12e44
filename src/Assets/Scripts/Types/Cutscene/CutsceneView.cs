/*
 * Plays cutscenes by showing one display at a time on a fading canvas and typing
 * semicolon-separated dialogue into a text animation label. SetScene and FadeScene route through
 * ApplySceneTransition, which swaps the active display and tweens the canvas alpha with DOTween.
 * Each paragraph may span several TextMeshPro pages. After startTypingDialogue, either
 * updateDialogue advances the text automatically each frame or NextParagraph advances it on input.
 * Callers poll finishedDialogue or DialogueComplete to learn when the dialogue ends, and
 * Initialize must run first.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameDataEditor;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.TextAnim;

public class Cutscene : ViewComponent
{
    /// <summary>
    /// NONE matches no case in ApplySceneTransition, so it leaves the canvas and the loaded display
    /// untouched.
    /// </summary>
    public enum Transition
    {
        NONE,
        FADE_IN,
        FADE_OUT_IN,
        FADE_OUT,
    }

    /// <summary>
    /// Selects which edge of a display larger than the canvas lines up with it. MIDDLE_CENTER falls
    /// to the default case in getAnchor and yields a zero offset.
    /// </summary>
    public enum AnchorMode
    {
        MIDDLE_CENTER,
        LOWER_CENTER,
        UPPER_CENTER,
        LOWER_LEFT,
        LOWER_RIGHT,
    }

    /// <summary>
    /// Times in seconds. updateDialogue waits half of PAUSE_TIME between pages and all of it
    /// between paragraphs.
    /// </summary>
    public const float FADE_IN_TIME = 1f,
                       FADE_OUT_TIME = 2f,
                       PAUSE_TIME = 1f,
                       PAUSE_BEFORE_EXIT_TIME = 1f;

    public CanvasGroup          m_sceneCanvas;

    public TextAnimation        m_dialogueLabel;

    public List<CutsceneDisplay> m_displays;

    private AnchorMode      m_currentAnchor;
    /// <summary>
    /// The display index requested by SetScene. -1, or any value outside m_displays, means a
    /// fade-in shows nothing.
    /// </summary>
    private int             m_currentDisplayIndex;
    /// <summary>
    /// The display last activated by loadScene. It stays null until the first load, and anchoring
    /// and panning need it set.
    /// </summary>
    private CutsceneDisplay m_currentDisplay;

    private RectTransform   m_sceneCanvasRect;

    private GDEDialogueData m_currentDialogue;
    /// <summary>
    /// m_currentParagraph indexes the paragraph being typed, while TextMeshPro's pageToDisplay
    /// tracks the page within it.
    /// </summary>
    private string[]        m_currentParagraphs;
    private int             m_currentParagraph;
    private bool            m_finishedDialogue;
    private bool            m_pauseBetweenParagraphs;
    private bool            m_pauseBeforeExit;
    /// <summary>
    /// Seconds that updateDialogue has accumulated toward the next page, the next paragraph or the
    /// exit; reset to zero when a wait completes.
    /// </summary>
    private float           m_pauseTimer;
    private float           m_currentPrintDelay;

    public bool finishedDialogue { get { return m_finishedDialogue; } }
    public CutsceneDisplay currentDisplay { get { return m_currentDisplay; } }

    /// <summary>
    /// Valid only after Initialize has cached the canvas rect.
    /// </summary>
    public Vector2 displaySize { get { return m_sceneCanvasRect.sizeDelta; } }

    public override void Initialize()
    {
        m_currentDisplayIndex = -1;

        m_sceneCanvasRect   = m_sceneCanvas.getRect();

        m_sceneCanvas.alpha = 0f;

        for ( int i = 0; i < m_displays.Count; ++i )
        {
            // Each display builds its name-to-asset map here, so getAsset on a display works only
            // after this loop.
            m_displays[i].Initialize();
        }

        // All displays start inactive and m_currentDisplay stays null, so the first
        // unloadCurrentScene does nothing.
        unloadScenes();
    }

    /// <summary>
    /// With Transition.NONE the index and anchor are only stored and no display is loaded.
    /// </summary>
    public void SetScene( int m_cutsceneIndex, AnchorMode p_anchor, Transition p_transition )
    {
        m_currentDisplayIndex = m_cutsceneIndex;
        m_currentAnchor = p_anchor;
        ApplySceneTransition( m_currentAnchor, p_transition );
    }

    /// <summary>
    /// Clears the label, then fades the canvas out over FADE_OUT_TIME. The current display stays
    /// active under the transparent canvas.
    /// </summary>
    public void FadeScene()
    {
        ResetText();
        ApplySceneTransition( m_currentAnchor, Transition.FADE_OUT );
    }

    public void ResetText()
    {
        m_dialogueLabel.SetText( string.Empty );
    }

    /// <summary>
    /// Stores the pause options and print delay that updateDialogue and TypeText read, then
    /// startDialogue splits the text and starts typing the first paragraph.
    /// </summary>
    public void startTypingDialogue( GDEDialogueData p_dialogue,
                                     float           p_printDelay = -1f,
                                     bool            p_pauseBetweenParagraphs = true,
                                     bool            p_pauseBeforeExit = true)
    {
        m_finishedDialogue = false;
        m_currentDialogue = p_dialogue;
        m_pauseTimer = 0f;
        m_pauseBetweenParagraphs = p_pauseBetweenParagraphs;
        m_pauseBeforeExit = p_pauseBeforeExit;

        m_currentPrintDelay = p_printDelay;

        startDialogue();
    }

    /// <summary>
    /// Resets the finished flag and restarts typing with a new dialogue, keeping the pause options
    /// from the last startTypingDialogue call.
    /// </summary>
    public void TypeDialogue( GDEDialogueData dialogue,  float printDelay = -1f )
    {
        m_finishedDialogue = false;

        m_currentDialogue = dialogue;

        ConfigureDialogue();
    }

    public void ConfigureDialogue()
    {
        // Platform newlines are stripped and the text is split on ';'. For example, "Hi;;Bye;"
        // becomes ["Hi", "Bye"]. At least one non-empty paragraph is needed, because index 0 is
        // typed at once.
        string dialogue = m_currentDialogue.dialogue.Replace( System.Environment.NewLine, string.Empty );

        m_currentParagraph = 0;
        var paragraphList = dialogue.Split( ';' ).ToList();

        // Remove empty paragraphs, this allows testing text without editing the GDE
        paragraphList.RemoveAll( string.IsNullOrEmpty );
        m_currentParagraphs = paragraphList.ToArray();

        // Page 1 is reset before typing so that a long paragraph starts from its first page.
        m_dialogueLabel.m_textMeshPro.pageToDisplay = 1;
        m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
    }

    public bool IsWaitingForInput()
    {
        // True while characters are still appearing; NextParagraph treats a call in that state as
        // a request to skip.
        return m_dialogueLabel.IsTyping;
    }

    public bool DialogueComplete()
    {
        return m_finishedDialogue;
    }

    /// <summary>
    /// Takes exactly one step per call, in this order: finish the current typing, show the next
    /// page of the same paragraph, move to the next paragraph on page 1, or, after the last page of
    /// the last paragraph, set the finished flag.
    /// </summary>
    public void NextParagraph()
    {
        if ( IsWaitingForInput() )
        {
            m_dialogueLabel.Skip();
        }
        else if ( m_dialogueLabel.m_textMeshPro.pageToDisplay < m_dialogueLabel.m_textMeshPro.textInfo.pageCount )
        {
            ++m_dialogueLabel.m_textMeshPro.pageToDisplay;
            m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
        }
        else if ( m_currentParagraph < ( m_currentParagraphs.Length - 1 ) )
        {
            ++m_currentParagraph;
            m_dialogueLabel.m_textMeshPro.pageToDisplay = 1;
            m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
        }
        else
        {
            m_finishedDialogue = true;
        }
    }

    private void setAnchor( AnchorMode p_anchor )
    {
        // Snaps the display to its anchor offset; a display must already be loaded.
        m_currentDisplay.getRect().anchoredPosition = getAnchor( p_anchor );
    }

    private void ApplySceneTransition( AnchorMode p_anchor, Transition p_transition )
    {
        switch ( p_transition )
        {
            case Transition.FADE_IN:
            {
                // Swaps displays immediately and fades the canvas to opaque over FADE_IN_TIME. An
                // invalid index instead hides the canvas at once and leaves the current display
                // loaded.
                if ( m_currentDisplayIndex >= 0 && m_currentDisplayIndex < m_displays.Count )
                {
                    unloadCurrentScene();
                    loadScene( m_currentDisplayIndex );
                    m_sceneCanvas.DOFade( 1f, FADE_IN_TIME );
                    setAnchor( p_anchor );
                }
                else
                {
                    m_sceneCanvas.alpha = 0f;
                }
            }
            break;

            case Transition.FADE_OUT_IN:
            {
                // Fades out over FADE_OUT_TIME and swaps displays only when that fade completes,
                // so the old scene is not replaced while it is visible. The index is checked again
                // inside the callback because SetScene may have changed it in the meantime.
                m_sceneCanvas.DOFade( 0f, FADE_OUT_TIME ).OnComplete( () =>
                                                                      {
                                                                          if ( m_currentDisplayIndex >= 0 && m_currentDisplayIndex < m_displays.Count )
                                                                          {
                                                                              unloadCurrentScene();
                                                                              loadScene( m_currentDisplayIndex );
                                                                              setAnchor( p_anchor );
                                                                          }
                                                                      } );

                if ( m_currentDisplayIndex >= 0 && m_currentDisplayIndex < m_displays.Count )
                {
                    // Delayed by FADE_OUT_TIME so the fade-in starts as the fade-out ends: 2 s
                    // out, then 1 s in. With an invalid index the canvas stays transparent.
                    m_sceneCanvas.DOFade( 1f, FADE_IN_TIME ).SetDelay( FADE_OUT_TIME );
                }
            }
            break;

            case Transition.FADE_OUT:
            {
                // Fades only; the display stays loaded so that a later fade-in can unload it.
                m_sceneCanvas.DOFade( 0f, FADE_OUT_TIME );
            }
            break;
        }
    }

    public void panScene( AnchorMode p_anchor,
                          float p_duration,
                          Ease p_ease = Ease.Linear,
                          Vector2 p_offset = new Vector2(),
                          float delay = 0)
    {
        // Tweens the current display to the chosen anchor plus p_offset over p_duration seconds,
        // after the given delay.
        m_currentDisplay.getRect().DOAnchorPos( getAnchor( p_anchor ) + p_offset, p_duration ).SetEase( p_ease ).SetDelay(delay);
    }

    /// <summary>
    /// Runs each frame in the same order as NextParagraph but with timed waits. Once typing stops,
    /// the next page follows after 0.5 s. The next paragraph follows after 1 s when
    /// m_pauseBetweenParagraphs is set, or at once otherwise.
    /// </summary>
    public void updateDialogue()
    {
        if ( m_currentDialogue != null )
        {
            if ( !m_dialogueLabel.IsTyping )
            {
                if ( m_dialogueLabel.m_textMeshPro.pageToDisplay < m_dialogueLabel.m_textMeshPro.textInfo.pageCount )
                {
                    m_pauseTimer += Time.deltaTime;

                    if ( m_pauseTimer < ( PAUSE_TIME / 2f ) )
                    {
                        return;
                    }

                    m_pauseTimer = 0f;
                    ++m_dialogueLabel.m_textMeshPro.pageToDisplay;
                    m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
                }
                else if ( m_currentParagraph < ( m_currentParagraphs.Length - 1 ) )
                {
                    if ( m_pauseBetweenParagraphs )
                    {
                        m_pauseTimer += Time.deltaTime;

                        if ( m_pauseTimer < PAUSE_TIME )
                        {
                            return;
                        }
                        else
                        {
                            m_pauseTimer = 0f;
                        }
                    }

                    ++m_currentParagraph;
                    m_dialogueLabel.m_textMeshPro.pageToDisplay = 1;
                    m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
                }
                else
                {
                    if ( m_pauseBetweenParagraphs )
                    {
                        m_pauseTimer += Time.deltaTime;

                        if ( m_pauseTimer < PAUSE_TIME)
                        {
                            return;
                        }
                        else
                        {
                            m_pauseTimer = 0f;
                        }
                    }

                    m_currentDialogue = null; // clear dialogue after finish
                    // Without the exit pause the dialogue is finished immediately. Otherwise the
                    // branch below sets the flag after PAUSE_BEFORE_EXIT_TIME. With both pauses
                    // on, the flag turns true about 2 s after the last paragraph finishes typing.
                    if (!m_pauseBeforeExit)
                    {
                        m_finishedDialogue = true;
                    }
                }
            }
        }
        else
        {
            if (m_pauseBeforeExit)
            {
                m_pauseTimer += Time.deltaTime;

                // Give time before exiting:
                if (m_pauseTimer >= PAUSE_BEFORE_EXIT_TIME)
                {
                    m_pauseTimer = 0f;
                    m_finishedDialogue = true;
                }
            }
        }
    }

    public void startDialogue()
    {
        string dialogue = m_currentDialogue.dialogue.Replace( System.Environment.NewLine, string.Empty );

        m_currentParagraph = 0;
        var paragraphList = dialogue.Split( ';' ).ToList();

        // Remove empty paragraphs, this allows testing text without editing the GDE
        paragraphList.RemoveAll( string.IsNullOrEmpty );
        m_currentParagraphs = paragraphList.ToArray();

        m_dialogueLabel.m_textMeshPro.pageToDisplay = 1;
        m_dialogueLabel.TypeText( m_currentParagraphs[ m_currentParagraph ], m_currentPrintDelay );
    }

    private void unloadScenes()
    {
        for ( int i = 0; i < m_displays.Count; ++i )
        {
            m_displays[i].gameObject.SetActive( false );
        }
    }

    private void unloadCurrentScene()
    {
        if ( m_currentDisplay )
        {
            // The close hook runs before deactivation, so the display still sees itself as active
            // inside close.
            m_currentDisplay.close();
            m_currentDisplay.gameObject.SetActive( false );
        }
    }

    private void loadScene( int p_index )
    {
        m_currentDisplay = m_displays[p_index];
        // Activation comes before open, so open runs on an active object. Callers range-check
        // p_index before calling.
        m_currentDisplay.gameObject.SetActive( true );
        m_currentDisplay.open();
    }

    private Vector2 getAnchor( AnchorMode p_anchor )
    {
        Vector2 anchorPoint = Vector2.zero;

        switch ( p_anchor )
        {
            case AnchorMode.LOWER_LEFT:
            {
                anchorPoint = new Vector2( getLeftX(), getLowerY() );
            }
            break;

            case AnchorMode.LOWER_CENTER:
            {
                anchorPoint = new Vector2( 0, getLowerY() );
            }
            break;

            case AnchorMode.LOWER_RIGHT:
            {
                anchorPoint = new Vector2( getRightX(), getLowerY() );
            }
            break;

            case AnchorMode.UPPER_CENTER:
            {
                anchorPoint = new Vector2( 0, getUpperY() );
            }
            break;

            default:
            break;

        }

        return anchorPoint;
    }

    private float getLowerY()
    {
        float sceneY = m_currentDisplay.getRect().sizeDelta.y;
        float sceneCanvasY = m_sceneCanvasRect.sizeDelta.y;

        // Half the height difference between the display and the canvas, and never negative. For a
        // 1200-high display on an 800-high canvas it returns 200, and getUpperY returns -200.
        return Mathf.Abs( ( (sceneY - sceneCanvasY) * 0.5f ) );
    }

    private float getUpperY()
    {
        float sceneY = m_currentDisplay.getRect().sizeDelta.y;
        float sceneCanvasY = m_sceneCanvasRect.sizeDelta.y;

        return -Mathf.Abs( ( (sceneY - sceneCanvasY) * 0.5f ) );
    }

    private float getLeftX()
    {
        float sceneX = m_currentDisplay.getRect().sizeDelta.x * 0.5f;
        float sceneCanvasX = m_sceneCanvasRect.sizeDelta.x * 0.5f;

        // The horizontal counterpart: a 2000-wide display on a 1600-wide canvas gives |1000 - 800|
        // = 200. LOWER_LEFT therefore uses -200, and getRightX returns 200.
        return -Mathf.Abs( sceneX - sceneCanvasX );
    }

    private float getRightX()
    {
        float sceneX = m_currentDisplay.getRect().sizeDelta.x * 0.5f;
        float sceneCanvasX = m_sceneCanvasRect.sizeDelta.x * 0.5f;

        return Mathf.Abs( sceneX - sceneCanvasX );
    }

}
