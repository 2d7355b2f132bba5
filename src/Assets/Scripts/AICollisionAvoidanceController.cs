using UnityEngine;
using System.Collections.Generic;

//steers an ai plane away from the obstacles that are inside its avoidance volume
public class AICollisionAvoidanceController : MonoBehaviour {

    //the avoidance volume of the loaded model that tells us what we are close to
    private PlaneAvoidanceVolumeController avoidanceController;
    //the obstacles currently inside the avoidance volume
    private List<Transform> obstacles = new List<Transform>();

    /******************
     * USER FUNCTIONS *
     ******************/

    //hook into the avoidance volume of a newly loaded model (the old model's volume had its listeners cleared on unload)
    public void SetAvoidanceController(PlaneAvoidanceVolumeController _avoidanceController) {
        avoidanceController = _avoidanceController;
        obstacles.Clear();

        if (avoidanceController != null) {
            avoidanceController.AddAvoidVolumeOccurredAction(OnAvoidVolumeOccurred);
            avoidanceController.AddAvoidVolumeFinishedAction(OnAvoidVolumeFinished);
        }
    }

    //turn the proposed rotation away from the nearest obstacle, harder the closer it is (faster than the state turned it toward its goal)
    public void AdjustForCollisions(ref Vector2 _input, PlaneParameters _planeParams, AIPlaneParameters _aiParams, float _deltaTime, ref Vector3 _position, ref Quaternion _rotation) {
        Transform nearest = null;
        float nearestDistanceSqr = float.MaxValue;

        for (int i = obstacles.Count - 1; i >= 0; i--) {
            //obstacles that were destroyed or switched off have left the volume too
            if (obstacles[i] == null || !obstacles[i].gameObject.activeInHierarchy) {
                obstacles.RemoveAt(i);
                continue;
            }

            float distanceSqr = (obstacles[i].position - _position).sqrMagnitude;
            if (distanceSqr < nearestDistanceSqr) {
                nearestDistanceSqr = distanceSqr;
                nearest = obstacles[i];
            }
        }

        if (nearest == null) {
            return;
        }

        Vector3 forward = _rotation * Vector3.forward;
        Vector3 up = _rotation * Vector3.up;
        Vector3 away = _position - nearest.position;
        float distance = away.magnitude;

        //right on top of the obstacle, climb away from it
        Vector3 awayDirection = distance > 0.001f ? away * (1.0f / distance) : up;

        //1 at the obstacle, 0 at the edge of the volume
        float urgency = 1.0f;
        if (avoidanceController != null && avoidanceController.Radius > 0.0f) {
            urgency = Mathf.Clamp(1.0f - distance / avoidanceController.Radius, 0.0f, 1.0f);
        }

        Vector3 desiredForward = forward + awayDirection * (1.0f + urgency);
        if (desiredForward.sqrMagnitude < 0.0001f) {
            desiredForward = up;
        }
        desiredForward = desiredForward.normalized;

        //keep the up vector usable when the new heading is straight up or down
        float upDot = Vector3.Dot(desiredForward, up);
        if (Mathf.Abs(upDot) > 0.999f) {
            up = forward * -Mathf.Sign(upDot);
        }

        _rotation = Quaternion.RotateTowards(_rotation, Quaternion.LookRotation(desiredForward, up), _planeParams.turnSpeed * (1.0f + urgency) * _deltaTime);
    }

    //forget every obstacle (the plane was unloaded)
    public void FlushTargets() {
        obstacles.Clear();
    }

    /********************
     * AVOIDANCE EVENTS *
     ********************/

    private void OnAvoidVolumeOccurred(Transform _obstacle) {
        if (_obstacle != null && !IsPartOfThisPlane(_obstacle) && !obstacles.Contains(_obstacle)) {
            obstacles.Add(_obstacle);
        }
    }

    //our own colliders move with us and are never something to avoid
    private bool IsPartOfThisPlane(Transform _other) {
        for (Transform t = _other; t != null; t = t.parent) {
            if (t == transform) {
                return true;
            }
        }
        return false;
    }

    private void OnAvoidVolumeFinished(Transform _obstacle) {
        obstacles.Remove(_obstacle);
    }
}
