// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems)
// and its scene manager (UnityEngine.SceneManagement). Only the members that src/ and example/ call.
// Nothing is drawn: a Graphic is a rect that RaycastAll can hit.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) { listeners.Add(call); }
        public void Invoke(T arg) { foreach (UnityAction<T> l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        [SerializeField] bool on;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                // Only toggles that are children of the group's GameObject are turned off here;
                // Unity's ToggleGroup turns off every toggle registered with it, wherever that
                // toggle sits.
                if (value && group != null)
                    foreach (Transform sibling in group.transform)
                    {
                        Toggle other = sibling.GetComponent<Toggle>();
                        if (other != null && other != this && other.group == group) other.isOn = false;
                    }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour { }

    public class Slider : Selectable
    {
        [SerializeField] float min, max = 1, current;
        public float minValue { get { return min; } set { min = value; this.value = current; } }
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        /// <summary>
        /// Setting the value raises no event and does no whole-number rounding; Unity's Slider
        /// rounds when wholeNumbers is set and invokes onValueChanged on a change.
        /// </summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, min, max); } }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        /// <summary>
        /// One shared event system always exists here; Unity's EventSystem.current is null when no
        /// EventSystem is active in the scene.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>Every active Graphic whose rect holds the point, topmost (drawn last) first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            List<GameObject> objects = Engine.ActiveObjects();
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                UI.Graphic g = objects[i].GetComponent<UI.Graphic>();
                if (g != null && g.enabled && g.raycastTarget && objects[i].GetComponent<RectTransform>().Contains(eventData.position))
                    raycastResults.Add(new RaycastResult { gameObject = objects[i] });
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: destroys what DontDestroyOnLoad does not keep and builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
    }
}
