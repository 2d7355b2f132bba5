/*
 * Drives a pooled maneuver animation. Init caches the pooled-object component, the animator's
 * starting speed and the target's local rotation, and Play restarts the named state from its
 * beginning. ApplySpeedMod scales from the cached speed, and ReturnToPool restores speed and
 * rotations before handing the object back to the pool. A camera-return flag is only stored and
 * read here.
 */
using UnityEngine;

public class ManeuverController : MonoBehaviour {

    public Transform targetTransform;
    public Animator animator;

    public Vector3 cameraOffset;

    public string animStateName;
    public bool flipDirection;
    
    private PooledObject pooledObject;

    private float defaultSpeed;

    private bool isInitialized = false;

    private bool startCameraReturnFlag = false;

    private Quaternion startRotation;

	// Use this for initialization
	void Start ()
    {
        Init();
    }

    public void Init()
    {
        gameObject.SetActive(true);
        // The guard makes a reused pooled object keep its first cached speed and rotation instead
        // of capturing already modified values.
        if (!isInitialized)
        {
            pooledObject = GetComponent<PooledObject>();
            defaultSpeed = animator.speed;
            isInitialized = true;
            startRotation = targetTransform.localRotation;
        }
    }

    public void ApplySpeedMod(float _mod)
    {
        animator.speed = defaultSpeed * _mod;
    }

    public void Play()
    {
        //Code for playing the animation again.
        animator.Play(animStateName, -1, 0);
    }

    private void Update()
    {
    }

    public void ReturnToPool()
    {
        animator.Stop();
        animator.speed = defaultSpeed;
        
        transform.GetChild(0).localRotation = Quaternion.Euler(0, -90, 0);
        targetTransform.localRotation = startRotation;
        pooledObject.ReturnToPool();
    }

    public void SetCameraReturnFlag()
    {
        startCameraReturnFlag = true;
    }

    public void ClearCameraReturnFlag()
    {
        startCameraReturnFlag = false;
    }

    public bool CheckCameraReturnFlag()
    {
        return startCameraReturnFlag;
    }

}
