/*
 * Shows a charm in a small popup whose description label is split into pages. Update flips to the
 * next page every m_pageDelay seconds, and Initialize sets that delay to 2. setCharm restarts the
 * cycle at page 1, and setPointerPosition moves the arrow horizontally.
 */
using GameDataEditor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharmQuickViewPopup : ViewComponent
{
	public override void Initialize()
	{
		base.Initialize();
		this.m_charmView.Initialize();
		this.m_pageDelay = 2f;
	}

	public virtual void setCharm(GDECharmData p_charmData)
	{
		this.m_charmData = p_charmData;
		this.m_charmView.setCharm(this.m_charmData);
		this.m_currentPage = 1;
		this.m_pageTimer = 0f;
		this.m_charmView.m_descriptionLabel.pageToDisplay = this.m_currentPage;
	}

	private void Update()
	{
		this.m_pageTimer += Time.deltaTime;
		if (this.m_pageTimer >= this.m_pageDelay)
		{
			this.m_pageTimer = 0f;
			this.m_currentPage++;
			// Pages are 1-based, so the counter wraps after the last page. With 3 pages it goes 1,
			// 2, 3, then 4 reaches 3 + 1 and resets to 1.
			if (this.m_currentPage >= this.m_charmView.m_descriptionLabel.textInfo.pageCount + 1)
			{
				this.m_currentPage = 1;
			}
			this.m_charmView.m_descriptionLabel.pageToDisplay = this.m_currentPage;
			this.m_charmView.m_descriptionLabel.ForceMeshUpdate();
		}
	}

	public virtual void setPointerPosition(float p_x)
	{
		this.m_arrowPointer.position = new Vector3(p_x, this.m_arrowPointer.position.y, this.m_arrowPointer.position.z);
	}

	public CharmView m_charmView;

	public RectTransform m_arrowPointer;

	protected GDECharmData m_charmData;

	protected float m_pageDelay;

	protected float m_pageTimer;

	protected int m_currentPage;
}
