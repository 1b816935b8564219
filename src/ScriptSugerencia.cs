using TMPro;
using UnityEngine;

public class ScriptSugerencia : MonoBehaviour
{
    private TextMeshProUGUI texto;

    // Start is called before the first frame update
    void Start()
    {
        texto = gameObject.transform.GetComponent<TextMeshProUGUI>();
    }

    public void Desactivar()
    {
        texto.text = "";
    }

    /// <summary>
    /// Appends without clearing. Desactivar empties the text.
    /// </summary>
    public void addPalabra(string palabra)
    {
        texto.text += palabra;
    }
}
