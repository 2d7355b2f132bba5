using UnityEngine;

/// <summary>
/// Plays and stops a group of particle systems together (muzzle flash, half-damage smoke).
/// </summary>
public class ManualParticleController : MonoBehaviour
{

    public ParticleSystem[] systems;

    /// <summary>
    /// True between PlaySystems and StopSystems, and false once the object is switched off.
    /// </summary>
    public bool isPlaying { get; private set; }

    void Awake()
    {
        FindSystems();
    }

    void OnDisable()
    {
        //switched off systems stop, so the next PlaySystems starts them again
        isPlaying = false;
    }

    /// <summary>
    /// Starts every system.
    /// </summary>
    public void PlaySystems()
    {
        FindSystems();
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i] != null)
            {
                systems[i].Play(false);
            }
        }
        isPlaying = true;
    }

    /// <summary>
    /// Stops every system emitting; live particles fade out on their own.
    /// </summary>
    public void StopSystems()
    {
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i] != null)
            {
                systems[i].Stop(false);
            }
        }
        isPlaying = false;
    }

    /// <summary>
    /// Uses the particle systems below this object when none were assigned.
    /// </summary>
    void FindSystems()
    {
        if (systems == null || systems.Length == 0)
        {
            systems = GetComponentsInChildren<ParticleSystem>();
        }
    }
}
