using UnityEngine;

/// <summary>
/// The in-cloud fog particles in front of the camera, shown while the player flies through a cloud.
/// </summary>
public class CameraParticleEffects : MonoBehaviour
{

    public ParticleSystem[] cloudParticles;

    /// <summary>
    /// Starts the cloud particles when entering a cloud, stops them (they fade out) when leaving.
    /// </summary>
    public void ToggleCloud(bool _inCloud)
    {
        for (int i = 0; i < cloudParticles.Length; i++)
        {
            if (cloudParticles[i] == null)
            {
                continue;
            }

            if (_inCloud)
            {
                cloudParticles[i].Play();
            }
            else
            {
                cloudParticles[i].Stop();
            }
        }
    }
}
