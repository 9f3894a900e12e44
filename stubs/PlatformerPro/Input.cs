// Stand-in for PlatformerPro's input (Platformer PRO, a 2D character controller for Unity): the abstract Input
// component that the project's TalvanixInput (src/Scripts/Controllers/Input.cs) derives from, with the members
// it overrides, and the types of their signatures: ButtonState, KeyType, StandardInputData. These three belong
// to PlatformerPro, not to the project: src overrides PlatformerPro.Input's abstract members that take or return
// them. The Character reads HorizontalAxisDigital, VerticalAxisDigital and JumpButton.
using UnityEngine;

namespace PlatformerPro
{
    public enum ButtonState { NONE, DOWN, HELD, UP }

    // The kinds of control a key or an axis can be bound to; src passes them through without naming any.
    public enum KeyType { }

    // Saved key bindings; src only passes it through.
    public class StandardInputData { }

    public abstract class Input : MonoBehaviour
    {
        public abstract float HorizontalAxis { get; }
        public abstract int HorizontalAxisDigital { get; }
        public abstract ButtonState HorizontalAxisState { get; }
        public abstract float VerticalAxis { get; }
        public abstract int VerticalAxisDigital { get; }
        public abstract ButtonState VerticalAxisState { get; }
        public abstract float AltHorizontalAxis { get; }
        public abstract int AltHorizontalAxisDigital { get; }
        public abstract ButtonState AltHorizontalAxisState { get; }
        public abstract float AltVerticalAxis { get; }
        public abstract int AltVerticalAxisDigital { get; }
        public abstract ButtonState AltVerticalAxisState { get; }
        public abstract ButtonState JumpButton { get; }
        public abstract ButtonState RunButton { get; }
        public abstract ButtonState PauseButton { get; }
        public abstract ButtonState ActionButton { get; }
        public abstract bool AnyKey { get; }

        public abstract ButtonState GetActionButtonState(int buttonIndex);
        public abstract void ForceButtonState(int index, ButtonState state);
        public abstract bool SetAxis(KeyType type, string axis, bool reverseAxis);
        public abstract bool SetKey(KeyType type, KeyCode keyCode);
        public abstract bool SetKey(KeyType type, KeyCode keyCode, int keyNumber);
        public abstract KeyCode GetKeyForType(KeyType type, int keyNumber);
        public abstract string GetAxisForType(KeyType type);
        public abstract bool SaveInputData();
        public abstract bool LoadInputData(string dataName);
        public abstract void LoadInputData(StandardInputData data);
    }
}
