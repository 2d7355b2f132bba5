using System.Collections.Generic;
using UnityEngine;

//
// Wakes every menu canvas when the scene starts, so that their Awake/Start run and they can find each other,
// then turns off the ones still listed in ObjectToTurnOffAfterInit once all Starts have run.
//
public class CanvasActivator : MonoBehaviour {

    //
    // Inspector Settings
    //
    public GameObject[] canvasesToActivate; //every menu canvas of the scene
    public List<GameObject> ObjectToTurnOffAfterInit; //turned off after init; others may take theirs out first (LevelManager.Start)

    // Internals
    private bool hasTurnedOff;

    void Awake()
    {
        for (int i = 0; i < canvasesToActivate.Length; i++)
        {
            if (canvasesToActivate[i] != null)
            {
                canvasesToActivate[i].SetActive(true);
            }
        }

        for (int i = 0; i < ObjectToTurnOffAfterInit.Count; i++)
        {
            if (ObjectToTurnOffAfterInit[i] != null)
            {
                ObjectToTurnOffAfterInit[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// The first Update comes after every Start of the scene's first frame.
    /// </summary>
    void Update()
    {
        if (!hasTurnedOff)
        {
            hasTurnedOff = true;
            for (int i = 0; i < ObjectToTurnOffAfterInit.Count; i++)
            {
                if (ObjectToTurnOffAfterInit[i] != null)
                {
                    ObjectToTurnOffAfterInit[i].SetActive(false);
                }
            }
            enabled = false;
        }
    }
}
