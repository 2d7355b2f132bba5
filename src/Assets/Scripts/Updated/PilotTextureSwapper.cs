/*
 * Switches every renderer in targetRenderers to one of two assigned materials when ChangeToBritish
 * or ChangeToGerman is called; Start and Update do nothing.
 */
using UnityEngine;

public class PilotTextureSwapper : MonoBehaviour {

    public Renderer[] targetRenderers;
    public Material britishTexture;
    public Material germanTexture;
    public Animator animator;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void ChangeToBritish()
    {
        for (int i = 0; i < targetRenderers.Length; i++)
        {
            // Assigning sharedMaterial avoids creating a separate material instance for each
            // renderer.
            targetRenderers[i].sharedMaterial = britishTexture;
        }
    }

    public void ChangeToGerman()
    {
        for (int i = 0; i < targetRenderers.Length; i++)
        {
            targetRenderers[i].sharedMaterial = germanTexture;
        }
    }
}
