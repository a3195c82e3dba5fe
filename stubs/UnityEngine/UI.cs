// Stands in for Unity's UnityEngine.UI (uGUI): graphics, selectables, layout and scrolling components keep their values and fire their events when set through code as Unity does; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		private int _vertexCount;

		public int currentVertCount { get { return _vertexCount; } }

		public void Clear()
		{
			_vertexCount = 0;
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			_vertexCount++;
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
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

		public virtual Texture mainTexture { get { return null; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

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
		public bool maskable { get; set; } = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public enum FillMethod
		{
			Horizontal,
			Vertical,
			Radial90,
			Radial180,
			Radial360
		}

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

		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public bool preserveAspect { get; set; }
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
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public virtual float preferredWidth { get { return m_Text.Length * fontSize * 0.5f; } }
		public virtual float preferredHeight { get { return (m_Text.Split('\n').Length) * fontSize * lineSpacing; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
	{
		private bool m_Interactable = true;
		private Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public Graphic targetGraphic
		{
			get
			{
				if (m_TargetGraphic == null)
				{
					m_TargetGraphic = GetComponent<Graphic>();
				}
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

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
		public virtual void Select() { }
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
			if (IsActive() && IsInteractable())
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		public bool allowSwitchOff { get; set; }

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

		public bool AnyTogglesOn()
		{
			return _toggles.Exists(t => t.isOn);
		}

		public void SetAllTogglesOff()
		{
			foreach (Toggle t in _toggles.ToArray())
			{
				t.isOn = false;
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

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null)
				{
					m_Group.Unregister(this);
				}
				m_Group = value;
				if (m_Group != null)
				{
					m_Group.Register(this);
					if (m_IsOn)
					{
						m_Group.NotifyToggleOn(this);
					}
				}
			}
		}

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
					graphic.gameObject.SetActive(value);
				}
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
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
		public bool isFocused { get; private set; }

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

		public void ActivateInputField()
		{
			isFocused = true;
		}

		public void DeactivateInputField()
		{
			if (isFocused)
			{
				isFocused = false;
				m_OnEndEdit.Invoke(m_Text);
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

		public float size { get; set; } = 0.2f;
		public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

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
		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public float normalizedValue { get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); } set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }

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
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;
		private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
		private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		public float scrollSensitivity { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public Scrollbar horizontalScrollbar { get; set; }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				if (m_NormalizedPosition == value)
				{
					return;
				}
				m_NormalizedPosition = value;
				m_OnValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}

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
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
		public float flexibleWidth { get; set; } = -1f;
		public float flexibleHeight { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		private RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
		public TextAnchor childAlignment { get; set; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public FitMode horizontalFit { get; set; }
		public FitMode verticalFit { get; set; }

		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}
}
