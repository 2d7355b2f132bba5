/*
 * Gives each of two TrailerEffectsController references, one per plane, start and stop calls that
 * take no arguments and only set that controller's shooting flag; Start and Update are empty.
 */
using UnityEngine;

public class TrailerEffectsTrigger : MonoBehaviour
{
    public TrailerEffectsController albatrosEffects;

    public TrailerEffectsController nieuportEffects;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void NieuportStartShooting()
    {
        nieuportEffects.SetIsShooting(true);
    }

    public void NieuportStopShooting()
    {
        nieuportEffects.SetIsShooting(false);
    }

    public void AlbatrosStartShooting()
    {
        albatrosEffects.SetIsShooting(true);
    }

    public void AlbatrosStopShooting()
    {
        albatrosEffects.SetIsShooting(false);
    }
}
