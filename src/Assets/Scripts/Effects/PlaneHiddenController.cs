using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controls the hidden aspect of the plane (i.e. clouds)
/// Enables/disables AISightController if the enemy plane.
/// Also starts the cloud game tutorial.
/// </summary>
public class PlaneHiddenController : MonoBehaviour
{

    #region PUBLIC VARIABLES 

    public PlaneEffectsController planeEffectsController;
    public bool isHiddenFromView;

    public PlaneAudioController planeAudioController;

    #endregion 

    #region PRIVATE VARIABLES

    private bool isWingHidden;
    private bool isTailHidden;
    private PlaneManager planeManager;
    private CameraParticleEffects cameraParticleEffects;
    private List<AIPlaneEntity> enemyPlanes;

    #endregion

    void Start()
    {
        planeManager = PlaneManager.Instance;
        cameraParticleEffects = FindObjectOfType<CameraParticleEffects>();

    }

    public void SetIsWingsHidden(bool _IsWingHidden)
    {
        isWingHidden = _IsWingHidden;
        SetEntirePlaneHidden();

    }
    public void SetIsTailHidden(bool _IsTailHidden)
    {
        isTailHidden = _IsTailHidden;
        SetEntirePlaneHidden();
    }

    /// <summary>
    /// Sets the entire plane hidden if either the wings or the tail are hidden
    /// </summary>
    void SetEntirePlaneHidden()
    {
        if (isWingHidden || isTailHidden)
        {
            SetHiddenFromView(true);
        } else
        {
            SetHiddenFromView(false);
        }
    }

    /// <summary>
    /// Sets if the player is hidden or not from view. 
    /// Enables/disables AISightController if the enemy plane.
    /// </summary>
    /// <param name="IsHiddenFromView">If set to <c>true</c> Is hidden from view.</param>
    public void SetHiddenFromView(bool IsHiddenFromView)
    {
        isHiddenFromView = IsHiddenFromView;

        TutorialManager.Instance.ShowTutorial(TutorialIdentifier.Clouds, null);

        //Disables the player being shot at if in a plane with cloud code
        enemyPlanes = planeManager.GetActivePlanesOfType(AIPlaneType.ENEMY);
        for (int i = 0; i < enemyPlanes.Count; i++)
        {
            enemyPlanes[i].GetComponent<AISightController>().SetIgnorePlayer(isHiddenFromView);
        }

        planeEffectsController.PlayCloudBurst();
        planeAudioController.PlayEnterExitCloudSound();

        if (isHiddenFromView)
        {
            cameraParticleEffects.ToggleCloud(true);
        } else
        {
            cameraParticleEffects.ToggleCloud(false);
        }
    }

}
