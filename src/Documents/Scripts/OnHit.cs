/*
 * Callback type for a hit; it receives the GameObject passed as the shooter.
 */
using UnityEngine;

public delegate void OnHit( GameObject _shooter );
