using UnityEngine;

public delegate void CollisionEvent( GameObject _collider, float _severity );
