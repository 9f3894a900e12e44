/*
 * Tab strip that keeps PageTab instances and moves an animated highlight over the selected one.
 * Initialize must run before SetPageCount because it creates the tab list and hooks the arrow
 * buttons exactly once. SetPageActive clamps the page, moves and re-animates the highlight, raises
 * PageSelected synchronously and updates the arrows, so handlers should be subscribed before it is
 * called.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageTabNavigator : ViewComponent
{

	public RectTransform activeTab;
	public RectTransform tabLayout;
	public Button rightArrow, leftArrow;
	public PageTab tabPrefab;

	public event System.Action<int> PageSelected = delegate { };

	private int pageCount;
	private List<PageTab> tabs;
	private Tweener tweener;
	private Vector2 originalTabSize;

	private int currentPage;

	public override void Initialize()
	{
		base.Initialize();
		if (tabs == null)
		{
			tabs = new List<PageTab>();
			rightArrow.onClick.AddListener(OnNextArrow);
			leftArrow.onClick.AddListener(OnPreviousArrow);
			originalTabSize = activeTab.sizeDelta;
		}
	}

	public void SetPageCount(int count)
	{
		pageCount = count;
		// The tab list only grows; existing layout children are reused before the prefab is
		// instantiated. SetPageActive and RefreshArrows are bounded by tabs.Count, not by
		// pageCount.
		if (tabs.Count < pageCount)
		{
			//create additional pages!
			for (int i = tabs.Count; i < pageCount; i++)
			{
				PageTab theTab;
				if (i >= tabLayout.childCount)
				{
					theTab = Instantiate(tabPrefab, tabLayout, false);
				}
				else
				{
					theTab = tabLayout.GetChild(i).GetComponent<PageTab>();
				}
				tabs.Add(theTab);
			}
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(tabLayout);
	}

	public void WaitSetPageActive(int page)
	{
		StartCoroutine(WaitSetPage(page));
	}

	private IEnumerator WaitSetPage(int page)
	{
		// Waiting until the end of the frame lets the layout settle before the tab position is
		// read.
		yield return new WaitForEndOfFrame();
		SetPageActive(page);
	}

	public void SetNotification(int page, bool notify)
	{
		if(page < tabs.Count)
		{
			tabs[page].SetNotification(notify);
		}
		else
		{
			Debug.LogWarningFormat("No tab page = {0}", page);
		}
	}

	public void SetPageActive(int page)
	{
		// Out-of-range pages are clamped, so page 7 with 5 tabs selects page 4 and -1 selects page
		// 0.
		if (page >= tabs.Count)
		{
			page = tabs.Count - 1;
		}
		if (page < 0)
		{
			page = 0;
		}

		currentPage = page;

		// Completes any running tween first so its final size does not fight the new one.
		TweenUtility.Kill(tweener, true);
		activeTab.position = tabs[currentPage].position;
		// The highlight starts at half height, for example 40 to 20, then springs back to full
		// size over 0.5 s.
		activeTab.sizeDelta = originalTabSize - Vector2.up * (originalTabSize.y * 0.5f);
		//start!
		tweener = activeTab.DOSizeDelta(originalTabSize, 0.5f).SetEase(Ease.OutElastic);
		PageSelected(currentPage);
		RefreshArrows();
	}

	public void OnNextArrow()
	{
		AudioController.Play("UI ButtonPress");
		//scroll to next!
		SetPageActive(currentPage + 1);
	}

	public void OnPreviousArrow()
	{
		AudioController.Play("UI ButtonPress");
		SetPageActive(currentPage - 1);
	}

	public void RefreshArrows()
	{
		TomUtils.SetActive(rightArrow, currentPage < tabs.Count - 1);
		TomUtils.SetActive(leftArrow, currentPage > 0);
	}
	
}
