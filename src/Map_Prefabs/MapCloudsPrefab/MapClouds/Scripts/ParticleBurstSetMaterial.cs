/*
 * Setup gives this object's particle renderer the outer cloud material from the
 * SetMaterialOfClouds singleton.
 */
using UnityEngine;

public class ParticleBurstSetMaterial : MonoBehaviour {

    public void Setup()
    {
        ParticleSystemRenderer thisRenderer = GetComponent<ParticleSystemRenderer>();
        thisRenderer.sharedMaterial = SetMaterialOfClouds.Instance.GetOuterCloudMaterial();
    }
}
