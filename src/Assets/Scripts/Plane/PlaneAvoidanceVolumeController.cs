using UnityEngine;

public delegate void AvoidanceEvent(Transform _objective);

public class PlaneAvoidanceVolumeController : MonoBehaviour {
	private AvoidanceEvent onAvoidVolumeOccurredAction;   // This is the action to call when we need to know we are in the middle of avoiding
	private AvoidanceEvent onAvoidVolumeFinishedAction;   // This is the action to call when we think we are done avoiding
	private float radius;
	
	public float Radius { get { return this.radius; } }
	
	// Use this for initialization
	void Start () {
		this.radius = this.GetComponent<SphereCollider>().radius * this.transform.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void AddAvoidVolumeOccurredAction(AvoidanceEvent _listener) {
		if (this.onAvoidVolumeOccurredAction == null)
			this.onAvoidVolumeOccurredAction = _listener;
		else this.onAvoidVolumeOccurredAction += _listener;
	}
	
	public void RemoveAvoidVolumeOccurredAction(AvoidanceEvent _listener) {
		if (this.onAvoidVolumeOccurredAction != null)
			this.onAvoidVolumeOccurredAction -= _listener;
	}
	
	public void AddAvoidVolumeFinishedAction(AvoidanceEvent _listener) {
		if (this.onAvoidVolumeFinishedAction == null)
			this.onAvoidVolumeFinishedAction = _listener;
		else this.onAvoidVolumeFinishedAction += _listener;
	}
	
	public void RemoveAvoidVolumeFinishedAction(AvoidanceEvent _listener) {
		if (this.onAvoidVolumeFinishedAction != null)
			this.onAvoidVolumeFinishedAction -= _listener;
	}
	
	public void ClearActions() {
		this.onAvoidVolumeFinishedAction = null;
		this.onAvoidVolumeOccurredAction = null;
	}
	
	void OnTriggerEnter(Collider _other) {
		if (_other.gameObject.layer != 25 // We can sometimes get out of range with the different avoidance spheres of different plane sizes so ignore this layer where this is concerned
			&& (_other.gameObject.layer < 28 
			|| _other.gameObject.layer > 31)) { // Ignore the colliders on the plane as we only care about everything else
			if (this.onAvoidVolumeOccurredAction != null)
				this.onAvoidVolumeOccurredAction(_other.transform);
		}
	}
	
	void OnTriggerExit(Collider _other) {
		if (_other.gameObject.layer != 25 // We can sometimes get out of range with the different avoidance spheres of different plane sizes so ignore this layer where this is concerned
			&& (_other.gameObject.layer < 28 
			|| _other.gameObject.layer > 31)) { // Ignore the colliders on the plane as we only care about everything else
			if (this.onAvoidVolumeFinishedAction != null)
				this.onAvoidVolumeFinishedAction(_other.transform);
		}
	}
}
