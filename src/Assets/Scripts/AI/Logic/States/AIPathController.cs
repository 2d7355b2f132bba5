using UnityEngine;

/// <summary>
/// A waypoint path that a leading AI flies along. Lives on the path prefabs of PlaneManager.aiPathPool.
/// </summary>
public class AIPathController : MonoBehaviour
{
	/** The waypoints in flying order, children of this object */
	public Transform[] points;

	// ------------------------------------------------------------------------

	/// <summary>
	/// Scales the whole path uniformly by a random factor in [min, max].
	/// </summary>
	public void RandomizeSize (float _min, float _max)
	{
		this.transform.localScale = Vector3.one * Random.Range(_min, _max);
	}

	/// <summary>
	/// Moves and yaws the path so that its first point sits at the position and faces the yaw given.
	/// </summary>
	public void SetPositionOfFirstPoint (Vector3 _position, float _yaw)
	{
		// Yaw of the first point relative to the path itself
		float firstPointYaw = (Quaternion.Inverse(this.transform.rotation) * this.points[0].rotation).eulerAngles.y;
		this.transform.rotation = Quaternion.Euler(0f, _yaw - firstPointYaw, 0f);

		this.transform.position += _position - this.points[0].position;
	}

	/// <summary>
	/// Hands the path back to its pool.
	/// </summary>
	public void ReturnToPool ()
	{
		PooledObject pooledObject = GetComponent<PooledObject>();
		if (pooledObject != null)
		{
			pooledObject.ReturnToPool();
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
}
