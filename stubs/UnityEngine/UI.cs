// Stand-in for Unity's UI, events, event system and TextMeshPro, not the real packages: only the members
// that the game's scripts, the host and the tests call. It draws nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors;
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// A left click becomes onClick while the button is interactable.
		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && interactable && isActiveAndEnabled)
				onClick.Invoke();
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float current;
		/// <summary>
		/// Every set fires onValueChanged, without clamping and even when the value is unchanged,
		/// unlike Unity's Slider, which clamps to its range and fires only on a change.
		/// </summary>
		public float value { get => current; set { current = value; onValueChanged.Invoke(value); } }
	}

	public class Image : Behaviour { }

	public class HorizontalLayoutGroup : Behaviour
	{
		public bool childForceExpandHeight = true;
	}

	public class ScrollRect : Behaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		float position = 1f;

		// onValueChanged fires when the position changes.
		public float verticalNormalizedPosition
		{
			get => position;
			set { if (position != value) { position = value; onValueChanged.Invoke(new Vector2(0f, value)); } }
		}
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.Behaviour
	{
		public string text;
	}
}
