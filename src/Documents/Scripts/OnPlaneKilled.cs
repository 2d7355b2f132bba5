/// <summary>
/// Callback type that receives the AIPlaneEntity passed as the killed plane.
/// </summary>
public delegate void OnPlaneKilled( AIPlaneEntity _plane );
