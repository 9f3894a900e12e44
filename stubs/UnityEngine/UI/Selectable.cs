// Stand-in for UnityEngine.UI's Selectable, Button, Toggle and ToggleGroup (Unity UI). A tap (OnPointerClick)
// on an active, interactable one under no CanvasGroup that turns off interactable or blocksRaycasts invokes
// Button.onClick or flips Toggle.isOn; a ToggleGroup keeps one of its active toggles on.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        public virtual bool IsInteractable() { return m_Interactable && GroupsAllow(false); }

        // Walks up the parents' CanvasGroups as Unity does (until one ignores its parents; here: none does).
        bool GroupsAllow(bool raycast)
        {
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !(raycast ? g.blocksRaycasts : g.interactable)) return false;
            return true;
        }

        // Whether a user's tap reaches and works on this one.
        protected bool Tappable() { return IsActive() && IsInteractable() && GroupsAllow(true); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (Tappable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this); }
        }

        void OnEnable() { if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this); }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Tappable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        // The group's members are its active toggles.
        Toggle[] Members() { return Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.IsActive()); }

        internal bool AnyTogglesOn() { return Array.Exists(Members(), t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Members()) if (t != toggle) t.isOn = false;
        }
    }
}
