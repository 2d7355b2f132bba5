/*
 * Serializable container holding an array of body text strings.
 */
using UnityEngine;

[System.Serializable]
public class FactsData
{
	public string[] body;
}
