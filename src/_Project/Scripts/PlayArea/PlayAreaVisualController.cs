/*
 * Fades a spherical play-area boundary mesh in while the player is outside the sphere and out
 * while inside, by driving the shader properties "_TintColor" and "_distanceToWall". Start records
 * the sphere's squared radius and the material's initial tint and wall distance as the fade-in
 * values, then starts transparent. Update eases the current values toward their targets each
 * frame, and SetOutOfBounds sets the distance target from outside.
 */
using UnityEngine;

public class PlayAreaVisualController : MonoBehaviour 
{
    public MeshRenderer meshRenderer;
    public float fadeTime = 2.5f;
    public float outOfBoundsFadeAmount = 1.7f;
    public bool isOutOfBounds = false;

    private float minFadeAmount;
    private float targetFadeAmount;
    private Color currentColor;
    private float currentFadeAmount;
    private Color fadeInColor;
    private Color targetColor;    
    private PlayerOutOfBoundsController outOfBoundsController;
    private Transform playerTransform;
    private float radiusSqr;

	// Use this for initialization
	void Start () 
    {
        // Only the x scale is used. Squaring the radius lets Update compare against sqrMagnitude
        // without a square root; a radius of 0.5 at scale 1000 gives 250000.
        radiusSqr = GetComponent<SphereCollider>().radius;
        radiusSqr *= transform.lossyScale.x;
        radiusSqr *= radiusSqr;

        currentColor = fadeInColor = meshRenderer.material.GetColor("_TintColor");
        currentFadeAmount = minFadeAmount = meshRenderer.material.GetFloat("_distanceToWall");
        SnapToTransparent();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (playerTransform == null)
        {
            playerTransform = PlaneManager.Instance.GetPlayerPlane().transform;
        }

        if ((playerTransform.position - transform.position).sqrMagnitude >= radiusSqr)
        {
            targetColor = fadeInColor;
        }
        else
        {
            targetColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            // Inside the sphere the distance target is forced back to its minimum, overriding an
            // earlier SetOutOfBounds(true).
            targetFadeAmount = minFadeAmount;
        }
        
        if(currentColor != targetColor)
        {
            // Lerping by deltaTime * fadeTime eases toward the target: at 60 fps with fadeTime
            // 2.5, each frame covers about 4% of the remaining gap.
            currentColor = Color.Lerp(currentColor, targetColor, Time.deltaTime * fadeTime);
            meshRenderer.material.SetColor("_TintColor", currentColor);
        }

        if(currentFadeAmount != targetFadeAmount)
        {
            currentFadeAmount = Mathf.Lerp(currentFadeAmount, targetFadeAmount, Time.deltaTime * fadeTime);
            meshRenderer.material.SetFloat("_distanceToWall", currentFadeAmount);
        }

        // Below 5% alpha the renderer is turned off rather than drawn nearly invisible.
        if(currentColor.a < 0.05f)
        {
            meshRenderer.enabled = false;
        }
        else
        {
            meshRenderer.enabled = true;
        }
	}

    public void SetOutOfBounds(bool _isOutOfBounds)
    {
        if (_isOutOfBounds)
        {
            targetFadeAmount = outOfBoundsFadeAmount;
        }
        else
        {
            targetFadeAmount = minFadeAmount;
        }
    }

    private void SnapToTransparent()
    {
        // Starts transparent so the boundary fades in rather than popping in on the first frame.
        currentColor = targetColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        meshRenderer.material.SetColor("_TintColor", targetColor);
    }
}
