/*
 * Wraps a TextMeshPro input field together with an icon and labels so it can switch between a
 * normal color scheme and an error color scheme. setToNormal and showError each recolor the same
 * three graphics, and Initialize starts the field in the normal scheme. OnSelected passes a
 * selection on as the Selected event, which the account form uses to clear errors.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SolvavanInputField : ViewComponent 
{
	public TMP_InputField m_inputField;
	public Image m_icon;
	public TextMeshProUGUI m_inputLabel;
	public TextMeshProUGUI m_placeHolderLabel;

	/// <summary>
	/// These initializers set default colors. Values serialized in the Inspector replace them on
	/// loaded objects.
	/// </summary>
	public Color m_normalLabelColor = ColorUtils.ToColor("#FFFFFF");
	public Color m_placeHolderColor = ColorUtils.ToColor("#A52CE8");
	public Color m_errorLabelColor = ColorUtils.ToColor("#EB4747");

	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/

	public event Action Selected = delegate{};

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public override void Initialize()
	{
		// init
		base.Initialize();

		setToNormal();
	}

	public void setToNormal()
	{
		// In the normal scheme the icon shares the placeholder color, and only the typed text uses
		// the normal color.
		m_icon.color = m_placeHolderColor;
		m_inputLabel.color = m_normalLabelColor;
		m_placeHolderLabel.color = m_placeHolderColor;
	}

	public void showError()
	{
		// The error scheme paints all three graphics with the same color.
		m_icon.color = m_errorLabelColor;
		m_inputLabel.color = m_errorLabelColor;
		m_placeHolderLabel.color = m_errorLabelColor;
	}

	/*============================================================================*/
	/* EVENTS                                                                     */
	/*============================================================================*/

	public void OnSelected( String p_value ) 
    {
        Selected();
    }
}
