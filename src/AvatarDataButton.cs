using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Botón de la lista del Avatar Composer que representa un avatar guardado. Va en el prefab btnAvatarDataPrefab,
/// junto a su Button, con un Text hijo para el nombre.
/// </summary>
public class AvatarDataButton : MonoBehaviour
{
    private AvatarCustom _avatar;

    /// <summary>
    /// Muestra el nombre del avatar y hace que pulsar el botón lo abra en el compositor.
    /// </summary>
    public void SetupBtn(AvatarCustom avatar)
    {
        _avatar = avatar;

        var texto = GetComponentInChildren<Text>();
        if (texto != null)
        {
            texto.text = avatar.name;
        }

        var boton = GetComponent<Button>();
        // Se limpia antes, así configurar el mismo botón dos veces no abre el avatar dos veces.
        boton.onClick.RemoveListener(Elegir);
        boton.onClick.AddListener(Elegir);
    }

    private void Elegir()
    {
        AvatarComposer.composer.SetupAvatar(_avatar);
    }
}
