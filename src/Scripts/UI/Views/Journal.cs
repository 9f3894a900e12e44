/*
 * Shows a paged journal whose pages are the JournalPage children under this view, with one page
 * open at a time and its index kept in saved player data. On the first open it marks the journal
 * data initialized, re-evaluates achievements and saves. Each open builds a name-to-sprite lookup
 * from the icons list, then initializes and hides every page and reopens the stored page. A
 * full-screen canvas group blocks input while the current page reports loading, and Update lifts
 * that block once loading ends. Closing fades the main canvas out before the base close runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Journal : CnCView
{
    public event Action Closed = () => { };

    /// <summary>
    /// Assigned in open, so GetIcon needs an open view; until then this static field is null.
    /// </summary>
    public static Journal Instance;

    public CanvasGroup mainCanvas;
    public Button exitButton;

    public Button nextButton;
    public Button previousButton;

    /// <summary>
    /// Blocks clicks only through blocksRaycasts; EnableInput and DisableInput both keep its alpha
    /// at 0, so it is never seen.
    /// </summary>
    public CanvasGroup inputDisableForeground;

    public List<Sprite> icons;

    /// <summary>
    /// False for -1, the value open resets to, and for any index at or past the page count.
    /// </summary>
    public bool PageIsValid
    {
        get
        {
            return currentPage < pages.Count && currentPage > -1;
        }
    }

    public bool NextPageIsValid
    {
        get
        {
            return currentPage + 1 < pages.Count && currentPage + 1 > -1;
        }
    }

    public bool PreviousPageIsValid
    {
        get
        {
            // On the first page, 0 - 1 gives -1, so this is false and the previous arrow is
            // hidden.
            return currentPage - 1 < pages.Count && currentPage - 1 > -1;
        }
    }

    private List<JournalPage> pages;
    private int currentPage;

    private Dictionary<string, Sprite> iconMap;

    public override void open()
    {
        Instance = this;

        // The flag is set before EvaluateAchievements runs, so that evaluation already sees the
        // journal as initialized.
        if(!m_dataController.playerData.journalData.initialized)
        {
            m_dataController.playerData.journalData.initialized = true;
            m_achievementsController.EvaluateAchievements();
            m_dataController.Save();
        }

        // build icon map
        {
            iconMap = new Dictionary<string, Sprite>();

            // Keys are sprite names; Dictionary.Add throws if two sprites in the list share a
            // name.
            for (int i = 0; i < icons.Count; ++i)
                iconMap.Add(icons[i].name, icons[i]);
        }

        base.open();

        // Reset so that OpenPage's same-page early return cannot skip the stored page, and so no
        // page is closed before it opens.
        currentPage = -1;

        // Passing true also finds inactive children, which is needed because every page is
        // deactivated below.
        pages = GetComponentsInChildren<JournalPage>(true).ToList();

        exitButton.onClick.AddListener(OnExitButton);

        nextButton.onClick.AddListener(OnNextArrow);
        previousButton.onClick.AddListener(OnPreviousArrow);

        for (int i = 0; i < pages.Count; ++i)
        {
            pages[i].Initialize();
            pages[i].SetActive(false);
        }

        // A stored index outside the page range opens nothing; with 3 pages and a stored index of
        // 5, 6 and 4 are both out of range, so both arrows hide.
        OpenPage(m_dataController.playerData.journalData.currentPage);
    }

    public override void close()
    {
        // Clicks stay blocked during the 0.25 s fade, and base.close runs only when the tween
        // completes.
        inputDisableForeground.blocksRaycasts = true;
        mainCanvas.DOFade(0f, 0.25f).OnComplete(base.close);
    }

    /// <summary>
    /// Logs an error and returns null for an id with no sprite.
    /// </summary>
    public static Sprite GetIcon(string id)
    {
        if (!Instance.iconMap.ContainsKey(id))
        {
            Debug.LogErrorFormat("NO ICON FOUND: {0}", id);
            return null;
        }

        return Instance.iconMap[id];
    }

    private void Update()
    {
        // Only clears the block, once the current page stops loading; it never sets it.
        if (PageIsValid && inputDisableForeground.blocksRaycasts && !pages[currentPage].IsLoading)
            EnableInput();

        // Closes the journal through the view controller the same way the exit button does, but
        // without raising Closed.
        if (backButtonPressed)
        {
            m_viewController.close(ViewDefinition.JOURNAL);
        }
    }
    private void OpenPage(int page)
    {
        // Reopening the current page does nothing: no save and no arrow update.
        if (currentPage == page)
            return;

        if (PageIsValid)
            pages[currentPage].ClosePage();

        currentPage = page;

        if (PageIsValid)
            pages[currentPage].OpenPage();

        // Saved on every change, including an index with no page.
        m_dataController.playerData.journalData.currentPage = currentPage;
        m_dataController.Save();

        OnOpeningPage();
    }
    private void OnOpeningPage()
    {
        // A page that is still loading keeps input blocked until Update sees it finish.
        if (PageIsValid && pages[currentPage].IsLoading)
            DisableInput();
        else
            EnableInput();

        ConfigureArrowButtons();
    }

    private void EnableInput()
    {
        inputDisableForeground.alpha = 0;
        inputDisableForeground.blocksRaycasts = false;
    }

    private void DisableInput()
    {
        inputDisableForeground.alpha = 0;
        inputDisableForeground.blocksRaycasts = true;
    }

    private void ConfigureArrowButtons()
    {
        nextButton.SetActive(NextPageIsValid);
        previousButton.SetActive(PreviousPageIsValid);
    }

    private void OnNextArrow()
    {
        AudioController.Play("UI ButtonPress");
        OpenPage(currentPage + 1);
    }

    private void OnPreviousArrow()
    {
        AudioController.Play("UI ButtonPress");
        OpenPage(currentPage - 1);
    }

    private void OnExitButton()
    {
        // Closed fires first; then any DailyChallengeButton in the scene refreshes its
        // notification before the view closes.
        Closed();

        var challengeButton = FindObjectOfType<DailyChallengeButton>();
        if (challengeButton)
            challengeButton.CheckForNotification();

        DisableInput();
        m_viewController.close(ViewDefinition.JOURNAL);
    }
}
