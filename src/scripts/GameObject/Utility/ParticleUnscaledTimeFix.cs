/*
 * Advances the attached particle system by unscaled time whenever timeScale drops below 0.01, so
 * effects keep moving while the game is paused.
 */
using UnityEngine;

public class ParticleUnscaledTimeFix : MonoBehaviour
{
    ParticleSystem _pSystem;

    void OnEnable()
    {
        _pSystem = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (Time.timeScale < 0.01f)
        {
            _pSystem.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
