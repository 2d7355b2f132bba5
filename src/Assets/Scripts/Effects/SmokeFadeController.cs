using UnityEngine;

/// <summary>
/// Tints looping smoke particles between a light and a dark colour (through their material's _TintColor)
/// and remembers the shade, so the dead-engine smoke can start at the shade the half-damage smoke had.
/// </summary>
public class SmokeFadeController : MonoBehaviour
{

    public Color lightColour = new Color(0.6f, 0.6f, 0.6f, 0.5f);
    public Color darkColour = new Color(0.1f, 0.1f, 0.1f, 0.5f);
    [Tooltip("Renderers of the smoke particles. Empty = all renderers below this object.")]
    public Renderer[] smokeRenderers;

    private float currentValue;

    void OnEnable()
    {
        //pooled smoke starts light again
        LerpColours(0.0f);
    }

    /// <summary>
    /// The last shade set, 0 (light) to 1 (dark).
    /// </summary>
    public float GetCurrentValue()
    {
        return currentValue;
    }

    /// <summary>
    /// Sets the shade (0 light to 1 dark) and the alpha of the tint.
    /// </summary>
    public void SetCurrentColour(float _value, float _alpha)
    {
        currentValue = Mathf.Clamp(_value, 0.0f, 1.0f);
        Color colour = Color.Lerp(lightColour, darkColour, currentValue);
        colour.a = _alpha;
        ApplyColour(colour);
    }

    /// <summary>
    /// Sets the shade between the light (0) and the dark (1) colour.
    /// </summary>
    public void LerpColours(float _lerp)
    {
        currentValue = Mathf.Clamp(_lerp, 0.0f, 1.0f);
        ApplyColour(Color.Lerp(lightColour, darkColour, currentValue));
    }

    void ApplyColour(Color _colour)
    {
        if (smokeRenderers == null || smokeRenderers.Length == 0)
        {
            smokeRenderers = GetComponentsInChildren<Renderer>();
        }

        for (int i = 0; i < smokeRenderers.Length; i++)
        {
            if (smokeRenderers[i] == null)
            {
                continue;
            }

            Material[] materials = smokeRenderers[i].materials;
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j].SetColor("_TintColor", _colour);
            }
        }
    }
}
