using UnityEngine;

public class PlaneCloudCollisionController : MonoBehaviour {
	public PlaneHiddenController planeHiddenController; // This allows us access to the graphics that need to be turned off and on
	public bool isWingCollider;							// This is to denote whether or not we are testing this on the wing collider as opposed to the tail collider
	private bool isHiddenInCloud;						// Whether or not we collided with a cloud last frame
	private bool isHiddenInCloudChanged;				// This is whether or not the plane should be showing the hidden surfaces or not
	private int cloudsInside;							// How many (overlapping) clouds we are in
	
	// Use this for initialization
	void Start () {
		if (transform.root.GetComponent<PlaneHiddenController>() != null) {
			this.planeHiddenController = transform.root.GetComponent<PlaneHiddenController>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Trigger events only set flags. The controller is called once per actual change, even if
		// several events arrive in one frame.
		if (this.planeHiddenController != null && this.isHiddenInCloudChanged != this.isHiddenInCloud) { // Only update what we need when we need to
			if (this.isWingCollider)
				this.planeHiddenController.SetIsWingsHidden(this.isHiddenInCloud);
			else this.planeHiddenController.SetIsTailHidden(this.isHiddenInCloud);
			
			this.isHiddenInCloudChanged = this.isHiddenInCloud; // Note that we changed the state of whether or not we are in a cloud
		}
	}
	
	void OnTriggerExit(Collider _collider) {
		if (_collider.gameObject.layer == 30) {
			// The counter keeps the plane hidden across overlapping clouds. Enter A, enter B, exit
			// A leaves 1, so it stays hidden.
			this.isHiddenInCloud = --this.cloudsInside > 0;
		}
	}
	
	void OnTriggerEnter(Collider _collider) {
		// Enter and exit must filter the same layer or the count drifts.
		if (_collider.gameObject.layer == 30) {
			this.cloudsInside++;
			this.isHiddenInCloud = true;
		}
	}
}
