/*
 * Holds inspector-edited credits entries plus prefab references for name, text-block and space
 * rows; the code here only stores this data and instantiates nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CreditsElement
{
    public CreditsElementType elementType;
    public string creditName;
    public string creditJob;
    public string textBlockString;
    public bool isSpace;
	public string translationKey = string.Empty;
}

public class UICreditsController : MonoBehaviour
{
    public List<CreditsElement> credits = new List<CreditsElement>();
    [HideInInspector]
    public List<GameObject> ElementContainer = new List<GameObject>();

    public RectTransform ElementParent;

    public GameObject CreditElementRefrence;
    public GameObject TextBlockElementRefrence;
    public GameObject SpaceElementRefrence;
}
