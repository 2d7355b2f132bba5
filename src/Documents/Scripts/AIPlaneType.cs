/// <summary>
/// Marks an AI plane as either an ally or an enemy.
/// </summary>
public enum AIPlaneType
{
	ALLY,
	ENEMY
}
