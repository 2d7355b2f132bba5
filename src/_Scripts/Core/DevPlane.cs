using UnityEngine;

/// <summary>
/// Placement marker of one plane in a mission scene: the player's start, or an AI with its side, difficulty,
/// model, wave and wingmen. MissionManager reads the markers, hides them and spawns the AI planes from them.
/// </summary>
public class DevPlane : MonoBehaviour
{
    // Player or AI
    public bool isPlayer;
    public bool escortPlane;

    // AI description
    public int waveNum;
    public AIPlaneType aiPlaneType;
    public AIDifficulty difficulty;
    public bool isAce;
    public bool isAceForHardMode;
    public PlaneModelType planeModelType;
    public AIPlaneState planeStartState = AIPlaneState.FOLLOWING;

    // Markers (each with a DevPlane) of the wingmen that fly with this plane
    public GameObject[] wingManPlanes;

    // Internal
    private GameObject planeItHasSpawned;

    /// <summary>
    /// Remembers the AI plane spawned from this marker.
    /// </summary>
    public void SetPlaneItHasSpawned(GameObject _plane)
    {
        planeItHasSpawned = _plane;
    }

    /// <summary>
    /// The AI plane last spawned from this marker.
    /// </summary>
    public GameObject GetPlaneItHasSpawned()
    {
        return planeItHasSpawned;
    }

    /// <summary>
    /// Editor helper (mission creation): refreshes the marker's preview. Nothing to do at run time.
    /// </summary>
    public void RefreshVisualsOfPlanes(int _index)
    {
    }

    /// <summary>
    /// Editor helper (mission creation): reconnects the marker to its prefab. Nothing to do at run time.
    /// </summary>
    public void ReconnectPrefab()
    {
    }

    /// <summary>
    /// Editor helper (mission creation): breaks the marker's prefab link. Nothing to do at run time.
    /// </summary>
    public void BreakPrefab()
    {
    }

    /// <summary>
    /// Editor helper (mission creation): shows the regular or the MoreAce ace icon. Nothing to do at run time.
    /// </summary>
    public void SetWhichAceIconToDisplay(bool _displayMoreAceIcons)
    {
    }
}
