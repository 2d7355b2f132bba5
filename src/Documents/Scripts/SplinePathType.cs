/// <summary>
/// Chooses Catmull-Rom or Bezier spline paths; CATMULL_ROM is zero, so it is the default.
/// </summary>
public enum SplinePathType
{
    CATMULL_ROM,
    BEZIER
}
