/*
 * Deactivates its own GameObject when SetObjectActive or EnemyReset is called.
 */
using UnityEngine;

public class DisableAfterAnimation : MonoBehaviour
{

    public void SetObjectActive()
    {

        this.gameObject.SetActive(false);
    }

    void EnemyReset()
    {
        SetObjectActive();
    }
}
