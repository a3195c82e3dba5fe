/*
 * Exposes the transform's local position, scale and z rotation as single-axis properties. Each
 * setter reads the whole vector, changes one component and writes the vector back, since a
 * Transform hands out copies of its vectors. The graphics properties look up components on the
 * same object on every access instead of caching them. Each keeps a private backing value, so a
 * read still answers when no matching component exists. Getters report the first component found,
 * and setters write to each component present.
 */
using UnityEngine;
using UnityEngine.UI;

// Flash-style display properties over the transform and the object's own graphics
public class EasyMonoBehaviour : MonoBehaviour
{
	private float _alpha = 1f;
	private float _maskfill = 1f;
	private Sprite _sourceSprite;

	#region Position
	public virtual float x
	{
		get { return transform.localPosition.x; }
		set
		{
			Vector3 position = transform.localPosition;
			position.x = value;
			transform.localPosition = position;
		}
	}

	public virtual float y
	{
		get { return transform.localPosition.y; }
		set
		{
			Vector3 position = transform.localPosition;
			position.y = value;
			transform.localPosition = position;
		}
	}

	public float z
	{
		get { return transform.localPosition.z; }
		set
		{
			Vector3 position = transform.localPosition;
			position.z = value;
			transform.localPosition = position;
		}
	}

	/// <summary>
	/// Both axes go in one assignment to localPosition, and z keeps its value.
	/// </summary>
	public virtual void SetXY(float inX, float inY)
	{
		Vector3 position = transform.localPosition;
		position.x = inX;
		position.y = inY;
		transform.localPosition = position;
	}
	#endregion

	#region Scale and rotation
	public float scaleX
	{
		get { return transform.localScale.x; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.x = value;
			transform.localScale = scale;
		}
	}

	public float scaleY
	{
		get { return transform.localScale.y; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.y = value;
			transform.localScale = scale;
		}
	}

	/// <summary>
	/// Only the x scale is read back, so after scaleY is set on its own the getter doesn't reflect
	/// y.
	/// </summary>
	public float scaleXY
	{
		get { return transform.localScale.x; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.x = value;
			scale.y = value;
			transform.localScale = scale;
		}
	}

	public float rotationDegrees
	{
		// Unity reports Euler angles in [0, 360), so setting -90 reads back as 270.
		get { return transform.localEulerAngles.z; }
		set
		{
			Vector3 angles = transform.localEulerAngles;
			angles.z = value;
			transform.localEulerAngles = angles;
		}
	}

	public float rotationRadians
	{
		// Goes through degrees, so 180 degrees reads as PI, and readings fall in [0, 2PI).
		get { return rotationDegrees / Mathf.Rad2Deg; }
		set { rotationDegrees = value * Mathf.Rad2Deg; }
	}
	#endregion

	#region Graphics
	// a CanvasGroup fades the whole object; otherwise its Image/Text or SpriteRenderer
	public virtual float alpha
	{
		get
		{
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group != null)
			{
				return group.alpha;
			}
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null)
			{
				return graphic.color.a;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				return spriteRenderer.color.a;
			}
			// With no CanvasGroup, Graphic or SpriteRenderer, this is the last value set (1 at
			// first), unclamped.
			return _alpha;
		}
		set
		{
			// The unclamped value is kept for that fallback, so setting 1.5 reads back 1.5 while
			// components get 1.
			_alpha = value;
			float clamped = Mathf.Clamp01(value);
			CanvasGroup group = GetComponent<CanvasGroup>();
			if (group != null)
			{
				group.alpha = clamped;
				// A CanvasGroup takes the whole fade, and the object's own Graphic or
				// SpriteRenderer keeps its alpha.
				return;
			}
			Graphic graphic = GetComponent<Graphic>();
			if (graphic != null)
			{
				Color color = graphic.color;
				color.a = clamped;
				graphic.color = color;
			}
			// This is not an else: an object with both a Graphic and a SpriteRenderer has both
			// faded.
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				Color color = spriteRenderer.color;
				color.a = clamped;
				spriteRenderer.color = color;
			}
		}
	}

	// fill amount of the object's Image
	public float maskfill
	{
		get
		{
			Image image = GetComponent<Image>();
			return image != null ? image.fillAmount : _maskfill;
		}
		set
		{
			_maskfill = value;
			Image image = GetComponent<Image>();
			if (image != null)
			{
				image.fillAmount = value;
			}
		}
	}

	// sprite shown by the object's Image or SpriteRenderer
	public Sprite SourceSprite
	{
		get
		{
			Image image = GetComponent<Image>();
			if (image != null)
			{
				return image.sprite;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			// An Image wins over a SpriteRenderer; with neither, the last sprite set is returned.
			return spriteRenderer != null ? spriteRenderer.sprite : _sourceSprite;
		}
		set
		{
			_sourceSprite = value;
			Image image = GetComponent<Image>();
			if (image != null)
			{
				image.sprite = value;
			}
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				spriteRenderer.sprite = value;
			}
		}
	}
	#endregion
}
