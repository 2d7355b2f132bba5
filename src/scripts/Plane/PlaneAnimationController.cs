/*
 * Feeds the animator's HorizontalBlend and VerticalBlend parameters with the latest input plus
 * random noise. UpdateInputs changes the input part at once, while Update re-rolls the noise after
 * a random interval. With healthDeterminesNoise set, the noise grows as health falls.
 */
using UnityEngine;

public class PlaneAnimationController : MonoBehaviour {

    [HideInInspector]
    public Animator animator;

    public float maxNoise;
    public float minNoiseFrequency;
    public float maxNoiseFrequency;
    public bool healthDeterminesNoise = false;

    private float currentVerticalInput;
    private float currentHorizontalInput;

    private float currentVerticalNoise;
    private float currentHorizontalNoise;
    
    private float currentDuration = 0;
    private float elapsedTime = 0;

    private HealthController healthController;

	// Use this for initialization
	void Start () {
        // The inspector values are frequencies and are turned into periods here, so 2 becomes 0.5
        // seconds while 0 stays 0.
        minNoiseFrequency = minNoiseFrequency == 0 ? 0 : 1 / minNoiseFrequency;
        maxNoiseFrequency = maxNoiseFrequency == 0 ? 0 : 1 / maxNoiseFrequency;

        currentDuration = Random.Range(minNoiseFrequency, maxNoiseFrequency);

        if (healthDeterminesNoise)
        {
            healthController = GetComponent<HealthController>();
        }
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;

        // A duration of 0 skips re-rolling, and if both frequencies are 0 this holds for good.
        if (animator != null && currentDuration > 0 && elapsedTime >= currentDuration)
        {
            // For example, maxNoise 10 at 30% health gives noise 7, so offsets fall between -7 and
            // 7; this relies on the health controller fetched in Start.
            float noise = healthDeterminesNoise ? (1.0f - healthController.GetHealthAsPercent()) * maxNoise : maxNoise;
            
            currentVerticalNoise = Random.Range(-noise, noise);
            currentHorizontalNoise = Random.Range(-noise, noise);

            animator.SetFloat("HorizontalBlend", currentHorizontalInput + currentHorizontalNoise);
            animator.SetFloat("VerticalBlend", currentVerticalInput + currentVerticalNoise);
            elapsedTime = 0;
            currentDuration = Random.Range(minNoiseFrequency, maxNoiseFrequency);
        }
    }

    public void UpdateInputs(float _normalizedHorizontalInput, float _normalizedVerticalInput)
    {
        // Inputs are ignored unless the animator has a controller, is enabled and its object is
        // active, so the previous values stay in place.
        if (animator != null && animator.runtimeAnimatorController != null && animator.enabled && animator.gameObject.activeSelf)
        {
            currentHorizontalInput = _normalizedHorizontalInput;
            currentVerticalInput = _normalizedVerticalInput;
            //Update the blend tree to account for new inputs
            animator.SetFloat("HorizontalBlend", currentHorizontalInput + currentHorizontalNoise);
            animator.SetFloat("VerticalBlend", currentVerticalInput + currentVerticalNoise);
        }
    }
}
