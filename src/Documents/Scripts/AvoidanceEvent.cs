using UnityEngine;

public delegate void AvoidanceEvent( Transform _other );
