using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD marker of a plane or waypoint (pooled in the "TrackPlanePool"). Drawn over its target with the sprite of its
/// type, or as an arrow on the screen edge pointing at the target when that is off screen.
/// Active icons form a ring (firstIcon ... lastUsedIcon) that the player steps through to point the camera at a target.
/// </summary>
public class TrackPlaneOnScreenIcon : MonoBehaviour
{
	public enum SpriteType
	{
		ally,
		aceAlly,
		enemy,
		aceEnemy,
		planeEscort,
		planeEscortStandby,
		wayPoint
	}

	public Image iconImage;				// the marker (this object's Image if empty)
	public Sprite[] iconSprites;		// marker over the target, indexed by SpriteType
	public Sprite[] arrowSprites;		// edge arrow pointing up (turned toward the target), indexed by SpriteType
	public GameObject eyeIcon;			// shown while the camera tracks this icon's target
	public float screenEdgeMargin = 40.0f;	// pixels kept between an edge arrow and the screen edge

	public static TrackPlaneOnScreenIcon firstIcon;
	public static TrackPlaneOnScreenIcon lastUsedIcon;

	private TrackPlaneOnScreenIcon nextIcon;
	private TrackPlaneOnScreenIcon prevIcon;
	private bool isInRing;
	private bool isRegistered;

	private GameObject target;
	private SpriteType spriteType;

	/// <summary>
	/// The next active icon (wraps around). Never null.
	/// </summary>
	public TrackPlaneOnScreenIcon NextIcon
	{
		get
		{
			if (isInRing)
				return nextIcon;
			return firstIcon != null ? firstIcon : this;
		}
	}

	/// <summary>
	/// The previous active icon (wraps around). Never null.
	/// </summary>
	public TrackPlaneOnScreenIcon PrevIcon
	{
		get
		{
			if (isInRing)
				return prevIcon;
			return lastUsedIcon != null ? lastUsedIcon : this;
		}
	}

	void Awake ()
	{
		if (iconImage == null)
		{
			iconImage = GetComponent<Image>();
		}
	}

	void OnDisable ()
	{
		// Returned to the pool
		ForgetTarget();
	}

	void LateUpdate ()
	{
		if (target == null || iconImage == null)
			return;

		Camera mainCamera = Camera.main;
		if (mainCamera == null)
			return;

		Vector3 screenPoint = mainCamera.WorldToScreenPoint(target.transform.position);
		float width = Screen.width;
		float height = Screen.height;

		bool isOnScreen = screenPoint.z > 0.0f
			&& screenPoint.x >= 0.0f && screenPoint.x <= width
			&& screenPoint.y >= 0.0f && screenPoint.y <= height;

		if (isOnScreen)
		{
			iconImage.sprite = GetSprite(iconSprites);
			iconImage.rectTransform.rotation = Quaternion.identity;
			transform.position = new Vector3(screenPoint.x, screenPoint.y, 0.0f);
			return;
		}

		// Direction from the screen centre; behind the camera the projection is mirrored
		Vector2 centre = new Vector2(width * 0.5f, height * 0.5f);
		Vector2 direction = new Vector2(screenPoint.x - centre.x, screenPoint.y - centre.y);
		if (screenPoint.z < 0.0f)
		{
			direction = direction * -1.0f;
		}
		if (direction.magnitude < 0.001f)
		{
			direction = new Vector2(0.0f, -1.0f);
		}

		// Push the arrow out to the edge of the screen (minus the margin)
		float halfWidth = Mathf.Max(centre.x - screenEdgeMargin, 0.0f);
		float halfHeight = Mathf.Max(centre.y - screenEdgeMargin, 0.0f);
		float scaleX = Mathf.Abs(direction.x) > 0.001f ? halfWidth / Mathf.Abs(direction.x) : float.MaxValue;
		float scaleY = Mathf.Abs(direction.y) > 0.001f ? halfHeight / Mathf.Abs(direction.y) : float.MaxValue;
		Vector2 edgePoint = centre + direction * Mathf.Min(scaleX, scaleY);

		iconImage.sprite = GetSprite(arrowSprites);
		float angle = (float)System.Math.Atan2(direction.y, direction.x) * (180.0f / (float)System.Math.PI) - 90.0f;
		iconImage.rectTransform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
		transform.position = new Vector3(edgePoint.x, edgePoint.y, 0.0f);
	}

	/// <summary>
	/// Marks the target with the sprite of the type; joins the ring of active icons.
	/// </summary>
	public void SetArrow (GameObject _target, SpriteType _type)
	{
		// A new target is not the one the camera tracks (a new type for the same target keeps the eye)
		if (_target != target)
		{
			target = _target;
			SetTrackingEyeIcon(null);
		}
		spriteType = _type;

		if (iconImage != null)
		{
			iconImage.sprite = GetSprite(iconSprites);
			iconImage.enabled = target != null;
		}

		if (target != null)
		{
			AddToRing();
		}
		else
		{
			RemoveFromRing();
		}
	}

	/// <summary>
	/// Stops marking the target and leaves the ring.
	/// </summary>
	public void ForgetTarget ()
	{
		target = null;

		if (iconImage != null)
		{
			iconImage.enabled = false;
		}
		if (eyeIcon != null)
		{
			eyeIcon.SetActive(false);
		}

		RemoveFromRing();
	}

	/// <summary>
	/// Points the camera at this icon's target and moves the eye to this icon.
	/// </summary>
	public void TellCameraToTrackObject ()
	{
		if (CameraFollowController.Instance != null)
		{
			CameraFollowController.Instance.SetTrackEnemeyFollowTarget(target);
		}
		if (PlaneTrackingManager.Instance != null)
		{
			PlaneTrackingManager.Instance.UpdateEyeIcon(target != null ? target.transform : null);
		}
	}

	/// <summary>
	/// Shows the eye only when the tracked target is this icon's target.
	/// </summary>
	public void SetTrackingEyeIcon (Transform _target)
	{
		if (eyeIcon != null)
		{
			eyeIcon.SetActive(_target != null && target != null && _target == target.transform);
		}
	}

	private Sprite GetSprite (Sprite[] _sprites)
	{
		int index = (int)spriteType;
		if (_sprites != null && index < _sprites.Length && _sprites[index] != null)
			return _sprites[index];

		// No arrow for this type: use its marker
		if (iconSprites != null && index < iconSprites.Length)
			return iconSprites[index];

		return iconImage != null ? iconImage.sprite : null;
	}

	private void AddToRing ()
	{
		if (!isInRing)
		{
			if (firstIcon == null)
			{
				firstIcon = this;
				lastUsedIcon = this;
				nextIcon = this;
				prevIcon = this;
			}
			else
			{
				// Append after the last icon
				prevIcon = lastUsedIcon;
				nextIcon = firstIcon;
				lastUsedIcon.nextIcon = this;
				firstIcon.prevIcon = this;
				lastUsedIcon = this;
			}
			isInRing = true;
		}

		if (!isRegistered && PlaneTrackingManager.Instance != null)
		{
			PlaneTrackingManager.Instance.RegisterIcon(this);
			isRegistered = true;
		}
	}

	private void RemoveFromRing ()
	{
		if (isInRing)
		{
			if (nextIcon == this)
			{
				firstIcon = null;
				lastUsedIcon = null;
			}
			else
			{
				prevIcon.nextIcon = nextIcon;
				nextIcon.prevIcon = prevIcon;
				if (firstIcon == this)
					firstIcon = nextIcon;
				if (lastUsedIcon == this)
					lastUsedIcon = prevIcon;
			}
			nextIcon = null;
			prevIcon = null;
			isInRing = false;
		}

		if (isRegistered)
		{
			if (PlaneTrackingManager.Instance != null)
			{
				PlaneTrackingManager.Instance.DeregisterIcon(this);
			}
			isRegistered = false;
		}
	}
}
