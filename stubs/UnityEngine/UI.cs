// Stands in for Unity's UnityEngine.UI (uGUI): graphics, selectables, layout and scrolling components keep their values and fire their events when set through code as Unity does; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		public void Clear()
		{
		}

		public void Dispose()
		{
		}
	}

	public abstract class Graphic : UIBehaviour
	{
		private Color m_Color = Color.white;
		private Material m_Material;
		private bool m_RaycastTarget = true;
		private static Material _defaultMaterial;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (_defaultMaterial == null)
				{
					_defaultMaterial = new Material();
					_defaultMaterial.name = "Default UI Material";
				}
				return _defaultMaterial;
			}
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color != value)
				{
					m_Color = value;
					SetVerticesDirty();
				}
			}
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set
			{
				if (m_Material != value)
				{
					m_Material = value;
					SetMaterialDirty();
				}
			}
		}

		/// <summary>
		/// Gives null, where Unity's Graphic returns its built-in white texture.
		/// </summary>
		public virtual Texture mainTexture { get { return null; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		/// <summary>
		/// All three are empty, so nothing is rebuilt, unlike Unity, which queues the graphic for a
		/// canvas rebuild.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		private Sprite m_Sprite;
		private Sprite m_OverrideSprite;
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite != value)
				{
					m_Sprite = value;
					SetAllDirty();
				}
			}
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }

		public override void SetNativeSize()
		{
			if (overrideSprite != null)
			{
				rectTransform.sizeDelta = new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);
			}
		}
	}

	public class Text : MaskableGraphic
	{
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (m_Text != v)
				{
					m_Text = v;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public int fontSize { get; set; } = 14;
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
	{
		private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled)
				{
					if (!g.interactable)
					{
						return false;
					}
					if (g.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Ignores which button the event carries, where Unity's Button reacts only to the left
			// button.
			if (IsActive() && IsInteractable())
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		internal void Register(Toggle inToggle)
		{
			if (!_toggles.Contains(inToggle))
			{
				_toggles.Add(inToggle);
			}
		}

		internal void Unregister(Toggle inToggle)
		{
			_toggles.Remove(inToggle);
		}

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in _toggles.ToArray())
			{
				if (t != toggle)
				{
					t.isOn = false;
				}
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_IsOn;
		private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				if (m_Group != null && value)
				{
					m_Group.NotifyToggleOn(this);
				}
				if (graphic != null)
				{
					// Turns the whole checkmark object on or off, where Unity fades the graphic's
					// alpha and leaves its object active.
					graphic.gameObject.SetActive(value);
				}
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button flips the toggle here, where Unity's Toggle reacts only to the
			// left button.
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null)
			{
				m_Group.Register(this);
			}
		}

		protected override void OnDisable()
		{
			if (m_Group != null)
			{
				m_Group.Unregister(this);
			}
			base.OnDisable();
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string m_Text = "";
		[SerializeField] private Text m_TextComponent;
		[SerializeField] private Graphic m_Placeholder;
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		private SubmitEvent m_OnEndEdit = new SubmitEvent();

		public int characterLimit { get; set; }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit)
				{
					v = v.Substring(0, characterLimit);
				}
				if (m_Text == v)
				{
					return;
				}
				m_Text = v;
				if (m_TextComponent != null)
				{
					m_TextComponent.text = v;
				}
				if (m_Placeholder != null)
				{
					m_Placeholder.enabled = v.Length == 0;
				}
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		private float m_Value;
		private ScrollEvent m_OnValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v)
				{
					return;
				}
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float m_Value;
		private float m_MinValue;
		private float m_MaxValue = 1f;
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public bool wholeNumbers { get; set; }

		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (wholeNumbers)
				{
					v = Mathf.Round(v);
				}
				if (m_Value == v)
				{
					return;
				}
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private RectTransform m_Content;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
		public Scrollbar verticalScrollbar { get; set; }

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ContentSizeFitter : UIBehaviour
	{
		/// <summary>
		/// Does nothing, where Unity resizes the rect to its preferred height.
		/// </summary>
		public virtual void SetLayoutVertical() { }
	}
}
