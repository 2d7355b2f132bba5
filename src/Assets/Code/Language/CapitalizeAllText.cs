using UnityEngine;

// Marker: a LanguageTextController on the same object writes its translation in upper case.
public class CapitalizeAllText : MonoBehaviour
{
}
