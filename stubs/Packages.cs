// Stand-in for the packages the scripts import (UI, EventSystems, Input System, SceneManagement,
// TextMesh Pro, Cinemachine), written from what the scripts call. Not those packages.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (var l in listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private bool hovered;
        public virtual void OnPointerEnter(PointerEventData eventData) => hovered = true;
        public virtual void OnPointerExit(PointerEventData eventData) => hovered = false;
        /// <summary>
        /// Unity's Selectable also requires the control to be interactable and not pressed; this
        /// stub checks only hover and isActiveAndEnabled.
        /// </summary>
        protected bool IsHighlighted() => hovered && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here, even when not interactable; Unity's Button needs the
        /// left button and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, from the build's scene list.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputActionAsset
    {
        public bool enabled { get; private set; }
        /// <summary>
        /// Only sets the flag; unlike the Input System, actions here give input whether or not it
        /// was enabled.
        /// </summary>
        public void Enable() => enabled = true;
    }

    /// <summary>One action; the host sets its value or presses it, as a device would.</summary>
    public class InputAction
    {
        private object value;
        private int pressedFrame = -1;
        public string name { get; }
        public InputAction(string name) { this.name = name; }

        /// <summary>Holds a value (a stick, a key) until it is set again.</summary>
        public void Set(object value) => this.value = value;
        /// <summary>A press: triggered is true during the next frame.</summary>
        public void Press() => pressedFrame = Time.frameCount + 1;

        /// <summary>
        /// A value of another type gives default here, where the Input System throws.
        /// </summary>
        public T ReadValue<T>() where T : struct => value is T t ? t : default;
        public bool IsPressed() => value is bool b ? b : value is float f && f > 0.5f;
        public bool triggered => Time.frameCount == pressedFrame;
    }

    public class InputActionReference
    {
        public InputAction action { get; }
        public InputActionAsset asset { get; }
        public InputActionReference(InputActionAsset asset, InputAction action) { this.asset = asset; this.action = action; }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public float alpha { get => color.a; set => color.a = value; }
    }

    public class TextMeshPro : TMP_Text { }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>The last impulse any source sent, for the host to read.</summary>
        public static Vector3? LastImpulse { get; set; }
        public Vector3 defaultVelocity = Vector3.down;
        public void GenerateImpulse(float force) => GenerateImpulse(defaultVelocity * force);
        public void GenerateImpulse(Vector3 velocity) => LastImpulse = velocity;
    }

    public class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        [SerializeField] private CinemachineComponentBase body;

        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            body = gameObject.AddComponent<T>();
            return (T)body;
        }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => body as T;
    }
}
