using UnityEngine;

public delegate void CollisionEvent(GameObject _objective, float _distanceScaled);

public class PlaneCollisionController : MonoBehaviour {
	public GameObject basePlaneObject;							  // This is to try to detect when our own colliders are triggering the event, it really should be assigned per instance
	public GameObject planeObject;								  // This is to try to detect when our own colliders are triggering the event
	public AIPlaneType planeType;								  // This tells us what kind of plane this is
	public bool isPlayer;										  // This tells us this is an actual player's plane
	
	private CollisionEvent onCollisionOccuredAction;     // This is the action to call when a collision occurs
	private CollisionEvent onCollisionFinishedAction;    // This is the action to call when a collision ends
	private float maxDistance;
	
	// Use this for initialization
	void Start () {
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		if (boxCollider != null) {
			Vector3 scaledSize = Vector3.Scale(boxCollider.size, this.transform.localScale);
			this.maxDistance = Mathf.Max(new float[] { scaledSize.x, scaledSize.y, scaledSize.z } );
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddCollisionOccuredListener(CollisionEvent _listener) {
		if (this.onCollisionOccuredAction == null)
			this.onCollisionOccuredAction = _listener;
		else this.onCollisionOccuredAction += _listener;
	}
	
	public void RemoveCollisionOccuredListener(CollisionEvent _listener) {
		if (this.onCollisionOccuredAction != null)
			this.onCollisionOccuredAction -= _listener;
	}
	
	public void AddCollisionFinishedListener(CollisionEvent _listener) {
		if (this.onCollisionFinishedAction == null)
			this.onCollisionFinishedAction = _listener;
		else this.onCollisionFinishedAction += _listener;
	}
	
	public void RemoveCollisionFinishedListener(CollisionEvent _listener) {
		if (this.onCollisionFinishedAction != null)
			this.onCollisionFinishedAction -= _listener;
	}
	
	public void ClearActions() {
		this.onCollisionFinishedAction = null;
		this.onCollisionOccuredAction = null;
	}
	
	void OnTriggerEnter(Collider _collider) {
		if (_collider.gameObject.layer == 23 
			|| _collider.gameObject.layer == 0) { // Only listen for planes
			if (this.onCollisionOccuredAction != null) {
				PlaneCollisionController p = _collider.GetComponent<PlaneCollisionController>();
				if (p == null || p.planeType != this.planeType 
					|| (p.isPlayer && this.planeType == AIPlaneType.ENEMY) || (this.isPlayer && p.planeType == AIPlaneType.ENEMY)) { // Only respond to enemy colliders
					float d = 0.0f;
					if (p != null && this.maxDistance != 0) {
						d = 1.0f - ((_collider.transform.position - this.transform.position).magnitude / this.maxDistance);
					}
					this.onCollisionOccuredAction(_collider.gameObject, d);
				}
			}
		}
	}
	
	void OnTriggerExit(Collider _collider) {
		if (_collider.gameObject.layer == 23 
			|| _collider.gameObject.layer == 0) { // Only listen for planes
			PlaneCollisionController p = _collider.GetComponent<PlaneCollisionController>();
			if (p == null || p.planeObject != planeObject) { // Only respond to other colliders
				if (_collider.gameObject.layer != 28 
					&& _collider.gameObject.layer != 29
					&& _collider.gameObject.layer != 30
					&& _collider.gameObject.layer != 31
					&& this.onCollisionFinishedAction != null) // Do not trigger when triggered against a cloud wing when leaving a cloud or standing still on the ground
					this.onCollisionFinishedAction(_collider.gameObject, 0.0f);
			}
		}
	}
}
