/*
 * Drives a single on-canvas dialogue box and a timed info bubble. Text is split into paragraphs
 * that the next button steps through; moving currentParagraph past the last one closes the box and
 * sets finished. The instance is created on first access from the Resources prefab under the
 * ViewController canvas. Initialize must run before use, since it wires the button and hides the
 * box, button and bubble.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueMenu : ViewComponent
{
    public const string PREFAB_PATH = "Views/DialogueMenu";
    public const float INFO_BUBBLE_TIME = 2.0f;

    private static DialogueMenu s_instance;

    public RectTransform m_dialogueBox;
    public TextMeshProUGUI m_dialogueLabel;
    public Button m_nextButton;
    public RectTransform m_infoBubble;
    public TextMeshProUGUI m_infoLabel;
    public TutorialHandGesture m_tutorialHandGesture;

    [HideInInspector] public string[] dialogueParagraphs = new string[0];
    [HideInInspector] public int currentParagraph;
    [HideInInspector] public bool finished = true;

    private Coroutine m_infoBubbleRoutine;

    public static DialogueMenu instance
    {
        get
        {
            if (s_instance == null)
            {
                ViewController viewController = Singleton<ApplicationController>.Instance.GetController<ViewController>();
                // worldPositionStays is false, so the menu keeps its prefab layout relative to the
                // canvas.
                s_instance = Instantiate(Resources.Load<DialogueMenu>(PREFAB_PATH), viewController.canvas.transform, false);
                s_instance.name = "DialogueMenu";
            }
            return s_instance;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        m_tutorialHandGesture.Initialize();
        m_tutorialHandGesture.killGesture();

        // Removing the listener before adding it keeps only one listener if Initialize runs again;
        // two listeners would skip two paragraphs per click.
        m_nextButton.onClick.RemoveListener(nextParagraph);
        m_nextButton.onClick.AddListener(nextParagraph);

        finished = true;
        TomUtils.SetActive(m_dialogueBox, false);
        TomUtils.SetActive(m_nextButton, false);
        TomUtils.SetActive(m_infoBubble, false);
    }

    public void openDialogue(GDEDialogueData p_dialogue, Component p_speaker = null)
    {
        // Newlines are dropped and ';' separates paragraphs: "Hi;There;" gives "Hi", "There" and
        // an empty entry, which the next line removes.
        List<string> paragraphs = new List<string>(p_dialogue.dialogue.Replace(System.Environment.NewLine, string.Empty).Split(';'));
        paragraphs.RemoveAll(string.IsNullOrEmpty);
        showParagraphs(paragraphs.ToArray());

        if (p_speaker != null)
        {
            // Moves the box over the speaker by converting the speaker's world position into
            // canvas space; without a speaker the box keeps its last position.
            m_dialogueBox.position = TomUtils.WorldToUISpace(m_viewController.canvas, p_speaker.transform.position);
        }
    }

    public void OpenCharmGetDialogue(string p_charmKey)
    {
        GDECharmData charm = new GDECharmData(p_charmKey);
        CharmState state = m_dataController.playerData.charmData.GetCharmState(p_charmKey);
        showParagraphs(new string[]
        {
            string.Format("You got the {0}!", charm.name),
            state.getFormattedDescription()
        });
    }

    public void OpenInfoBubble(string p_text)
    {
        if (m_infoBubbleRoutine != null)
        {
            // Stopping the earlier timer keeps it from hiding this new text early; each call
            // restarts the full two seconds of INFO_BUBBLE_TIME.
            StopCoroutine(m_infoBubbleRoutine);
        }

        m_infoLabel.text = p_text;
        // Moving the menu to the last sibling draws it over the canvas's other children.
        transform.SetSiblingIndex(transform.parent.childCount - 1);
        TomUtils.SetActive(m_infoBubble, true);
        m_infoBubbleRoutine = StartCoroutine(hideInfoBubble());
    }

    private IEnumerator hideInfoBubble()
    {
        yield return new WaitForSeconds(INFO_BUBBLE_TIME);
        TomUtils.SetActive(m_infoBubble, false);
        m_infoBubbleRoutine = null;
    }

    private void showParagraphs(string[] p_paragraphs)
    {
        dialogueParagraphs = p_paragraphs;
        currentParagraph = 0;
        finished = false;

        transform.SetSiblingIndex(transform.parent.childCount - 1);
        TomUtils.SetActive(m_dialogueBox, true);
        TomUtils.SetActive(m_nextButton, true);
        showCurrentParagraph();
    }

    private void showCurrentParagraph()
    {
        // An empty paragraph array closes the box straight away and leaves finished true.
        if (currentParagraph >= dialogueParagraphs.Length)
        {
            closeDialogue();
            return;
        }

        m_dialogueLabel.text = dialogueParagraphs[currentParagraph];
    }

    public void nextParagraph()
    {
        // Clicks after closing are ignored, so currentParagraph never goes past Length.
        if (finished)
        {
            return;
        }

        currentParagraph++;
        showCurrentParagraph();
    }

    private void closeDialogue()
    {
        finished = true;
        TomUtils.SetActive(m_dialogueBox, false);
        TomUtils.SetActive(m_nextButton, false);
    }
}
