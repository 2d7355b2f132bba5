/*
 * Moves a pooled tracer in a straight line and returns it to the pool after lifetime seconds.
 * SetUpTrail must run on each reuse before the updates, because it caches the pool handle and
 * resets the age.
 */
using UnityEngine;


public class BulletTrailController : MonoBehaviour
{
	public float lifetime;
	public float speed;

	// ------------------------------------------------------------

	private Vector3 direction;
	private PooledObject pooledObject;
	private float elapsedLife;

	// ------------------------------------------------------------

	private void Start ()
	{
	}


	private void Update ()
	{
		this.elapsedLife += Time.deltaTime;
		transform.position += this.direction * this.speed * Time.deltaTime;

		if (this.elapsedLife >= this.lifetime) {this.pooledObject.ReturnToPool();}
	}

	public void SetUpTrail (Vector3 _direction, Vector3 _position)
	{
		this.pooledObject = GetComponent<PooledObject>();

		this.elapsedLife = 0f;
		// Normalizing makes speed a rate in units per second: speed 300 with lifetime 0.5 covers
		// 150 units.
		_direction.Normalize();
		this.transform.forward = _direction;
		this.transform.position = _position;
		this.direction = _direction;
	}
}
