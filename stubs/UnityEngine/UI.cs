// Stand-in for the Unity engine's UI (UnityEngine.UI, UI Extensions) and UnityEngine.Events: components that hold values and fire listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_listeners = new List<UnityAction>();
		public void AddListener(UnityAction listener) { m_listeners.Add(listener); }
		public void RemoveListener(UnityAction listener) { m_listeners.Remove(listener); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke() { foreach (UnityAction listener in m_listeners.ToArray()) listener(); }
		public int ListenerCount { get { return m_listeners.Count; } }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> listener) { m_listeners.Add(listener); }
		public void RemoveListener(UnityAction<T0> listener) { m_listeners.Remove(listener); }
		public void RemoveAllListeners() { m_listeners.Clear(); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> listener in m_listeners.ToArray()) listener(arg); }
		public int ListenerCount { get { return m_listeners.Count; } }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public Color color = new Color(1, 1, 1);
		public Material material;
		public bool raycastTarget = true;
	}

	public class MaskableGraphic : Graphic { }

	public class TextGenerator
	{
		internal Text m_text;
		/// <summary>
		/// This stub counts newline-separated pieces of the text, unlike Unity, where lineCount is
		/// the number of lines the generator laid out, wrapped lines included.
		/// </summary>
		public int lineCount { get { return string.IsNullOrEmpty(m_text.text) ? 0 : m_text.text.Split('\n').Length; } }
	}

	public class Text : MaskableGraphic
	{
		[EngineState] TextGenerator m_generator;
		public string text = "";
		public TextGenerator cachedTextGenerator { get { return m_generator ?? (m_generator = new TextGenerator { m_text = this }); } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
	}

	public class Selectable : UIBehaviour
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
		bool m_isOn;
		ToggleGroup m_group;

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value) return;
				m_isOn = value;
				if (value && m_group != null) m_group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				if (m_group != null) m_group.m_toggles.Remove(this);
				m_group = value;
				if (value != null)
				{
					value.m_toggles.Add(this);
					if (m_isOn) value.NotifyToggleOn(this);
				}
			}
		}

		internal override void OnCloned() { if (m_group != null) m_group.m_toggles.Add(this); }
	}

	public class ToggleGroup : UIBehaviour
	{
		[EngineState] internal List<Toggle> m_toggles = new List<Toggle>();

		internal void NotifyToggleOn(Toggle on)
		{
			foreach (Toggle t in m_toggles.ToArray())
				if (t != on && !t.m_destroyed) t.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public RectTransform fillRect;
		float m_minValue, m_maxValue = 1, m_value;

		public float maxValue { get { return m_maxValue; } set { m_maxValue = value; this.value = m_value; } }
		public float value
		{
			get { return m_value; }
			set
			{
				float v = Mathf.Clamp(value, m_minValue, m_maxValue);
				if (v == m_value) return;
				m_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		/// <summary>
		/// In this stub this is a plain field, and setting it moves no content, unlike Unity, where
		/// it scrolls the content.
		/// </summary>
		public float verticalNormalizedPosition = 1;
	}
}

namespace UnityEngine.UI.Extensions
{
	public class AccordionElement : Toggle { }
}
