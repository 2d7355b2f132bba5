using UnityEngine;

// Holds a reference to a child object of a pooled prefab (the XP popup's label object).
public class ComponentReferenceHolder : MonoBehaviour
{
	public GameObject childObject;
}
