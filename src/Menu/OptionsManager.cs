using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Photon.Pun;
namespace Menu
{
	/// <summary>
	/// Menu screen for connection and avatar settings. The values live in static fields so other
	/// code can read them without this component, and they are persisted through PlayerPrefs.
	/// </summary>
	public class OptionsManager : MonoBehaviour {
		[SerializeField] private Dropdown avatarList;
		[SerializeField] private GameObject avatarTemplateHombre;
		[SerializeField] private GameObject avatarTemplateMujer;
		[SerializeField] private InputField nickname_input;
		[SerializeField] private InputField nombreapellido_input;
		[SerializeField] private InputField photonRoom_input;
		[SerializeField] private InputField agoraChannel_input;
		[SerializeField] private InputField agoraAppId_input;
		[SerializeField] private InputField agoraToken_input;
		[SerializeField] private GameObject python_path;
		[SerializeField] private GameObject gTTS_path;
		[SerializeField] private GameObject Audio_path;
		private List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();

		// Variables configurables en el menu
		public static int avatarListValue;
		public static string avatarListName;
		public static string nickname;
		public static string nombreapellido;
		public static string photonRoom;
		public static string agoraChannelName;
		public static string agoraAppId;
		public static string agoraToken;
		private int cantHombres;
		private int cantMujeres;

		void Awake(){
		}

		// Si cambia el valor del dropdown actualiza el avatar
		void Start(){
			// Every change of the dropdown shows a preview of the selected avatar.
			avatarList.onValueChanged.AddListener(delegate{ UpdateSelection(avatarList);});
			LoadAvatarPreVisualization();
		}

		// Aplicar opciones y guardarlas en los playerPrefs
		public void Apply() {
			nickname = nickname_input.text;
			nombreapellido = nombreapellido_input.text;
			photonRoom = photonRoom_input.text;
			agoraChannelName = agoraChannel_input.text;
			agoraAppId = agoraAppId_input.text;
			agoraToken = agoraToken_input.text;
			avatarListValue = avatarList.value;
			avatarListName = avatarList.captionText.text;
			SaveSettings();
		}

		// Guarda las variables configurables en el playerPrefs
		public static void SaveSettings(){
			// Each string is written only when it is set, so a null field leaves its stored key as
			// it was.
			if (nickname != null) {
				PlayerPrefs.SetString("nickname", nickname);
				// The nickname also goes to PhotonNetwork so the network name matches the saved
				// one.
				PhotonNetwork.NickName = nickname;
			}
			if (nombreapellido != null){
				PlayerPrefs.SetString("nombreapellido", nombreapellido);
			}
			if (photonRoom != null){
				PlayerPrefs.SetString("photonRoom", photonRoom);
			}
			if (agoraChannelName != null){
				PlayerPrefs.SetString("channelName", agoraChannelName);
			}
			if (agoraAppId != null){
				PlayerPrefs.SetString("agoraAppId", agoraAppId);
			}
			if (agoraToken != null){
				PlayerPrefs.SetString("agoraToken", agoraToken);
			}
			PlayerPrefs.SetInt("avatar", avatarListValue);
			PlayerPrefs.SetString("avatarName", avatarListName);
		}

		//Carga las variables configurables de los playerPrefs, si no existen genera predeterminados
		public static void LoadSettings(){
			if (PlayerPrefs.HasKey("nickname"))
				nickname = PlayerPrefs.GetString("nickname");
			else nickname = "TeamMember" + UnityEngine.Random.Range(0, 1000).ToString("0000");
			if (PlayerPrefs.HasKey("photonRoom"))
				photonRoom = PlayerPrefs.GetString("photonRoom");
			else photonRoom = "ProyectoElnevio";
			if(PlayerPrefs.HasKey("channelName"))
				agoraChannelName = PlayerPrefs.GetString("channelName");
			else agoraChannelName = "DefaultChannel";
			if(PlayerPrefs.HasKey("agoraAppId"))
				agoraAppId = PlayerPrefs.GetString("agoraAppId");
			else agoraAppId = "";
			if(PlayerPrefs.HasKey("agoraToken"))
				agoraToken = PlayerPrefs.GetString("agoraToken");
			if(PlayerPrefs.HasKey("nombreapellido"))
				nombreapellido = PlayerPrefs.GetString("nombreapellido");
			if (PlayerPrefs.HasKey("avatar")){
				// The avatar name is read under the "avatar" check because SaveSettings always
				// writes both keys together.
				avatarListValue = PlayerPrefs.GetInt("avatar");
				avatarListName = PlayerPrefs.GetString("avatarName");
			}
		}
		// Carga vaors iniciales y actualiza el dropdown
		void OnEnable() {
			// OnEnable runs before Start on the first enable. Start then rebuilds the options and
			// sets the saved index again; each later enable rebuilds them here, so the custom
			// avatars made since are listed.
			nickname_input.text = nickname;
			nombreapellido_input.text = nombreapellido;
			photonRoom_input.text = photonRoom;
			agoraChannel_input.text = agoraChannelName;
			agoraAppId_input.text = agoraAppId;
			agoraToken_input.text = agoraToken;
			if (options.Count > 0) LoadAvatarPreVisualization();
			else avatarList.value = avatarListValue;
		}

		// Guarda settings al destruirse
		void OnDestroy() {
			// Saves the static values, not the input fields, so edits that were never applied are
			// not kept.
			SaveSettings();
		}
		//Carga los avatar en el dropdown de Options
		public void LoadAvatarPreVisualization(){
			// Preset options are listed men first, then women. UpdateSelection relies on this
			// order and on the two counts.
			options.Clear();
			List<Transform> listH = new List<Transform>(AvatarAvailableList.avatarAvailableList.GetAvatarListH());
			cantHombres = listH.Count;
			List<Transform> listM = AvatarAvailableList.avatarAvailableList.GetAvatarListM();
			cantMujeres = listM.Count;
			listH.AddRange(listM);

			for (int i = 0; i < listH.Count; i++)
			{
				//Para cada avatar creo una lista con su nombre y le asigno de imagen null
				Dropdown.OptionData option = new Dropdown.OptionData();
				option.text = listH[i].name;
				option.image = null;
				options.Add(option);

			}
			// Clears the dropdown and adds the presets first and the custom avatars after them, so
			// custom entries get indices at or past cantHombres + cantMujeres.
			LoadCustomAvatarPreVisualization();
			//Le asigno las opciones del dropdown de los avatar preestablecidos
			avatarList.value = avatarListValue;
			UpdateSelection(avatarList);
		}

		//Carga los avatar generados a traves de clothes configuration
		public void LoadCustomAvatarPreVisualization(){
			avatarList.ClearOptions();
			List<Dropdown.OptionData> dropDownList = new List<Dropdown.OptionData>();
			foreach(string key in JSONManager.GetDict().Keys)
			{
				//Para cada avatar creo una lista con su nombre y le asigno de imagen null
				Dropdown.OptionData option = new Dropdown.OptionData();
				option.text = key;
				option.image = null;
				dropDownList.Add(option);

			}
			avatarList.AddOptions(options);
			avatarList.AddOptions(dropDownList);
		}

		//Funcion utilizada por el dropdown, hace visible el personaje seleccionado y oculta al resto
		public void UpdateSelection(Dropdown dw){
			int value = dw.value;
			// With 3 men and 2 women, indices 0–2 use the male template, 3–4 the female one, and 5
			// and above are custom avatars.
			if (value >= 0 && value < cantHombres)
			{
				avatarTemplateMujer.SetActive(false);
				avatarTemplateHombre.SetActive(true);
				avatarTemplateHombre.GetComponent<AvatarTemplate>().LoadModel(avatarList.captionText.text);
			}
			else if (value >= cantHombres && value < cantMujeres + cantHombres)
			{
				avatarTemplateMujer.SetActive(true);
				avatarTemplateHombre.SetActive(false);
				avatarTemplateMujer.GetComponent<AvatarTemplate>().LoadModel(avatarList.captionText.text);
			}
			else //caso personalizado
			{
				//Verifico si el avatar personalizado es hombre o mujer (en el server nose guarda esto)(Guarddado al generar el avatar)
				if (JSONManager.GetDict()[avatarList.captionText.text].sexo == 0)
				{
					// For custom avatars, sexo 0 picks the male template and any other value the
					// female one. The caption text must be a key of JSONManager's dictionary.
					avatarTemplateMujer.SetActive(false);
					avatarTemplateHombre.SetActive(true);
					avatarTemplateHombre.GetComponent<AvatarTemplate>().LoadModel(avatarList.captionText.text);
				}
				else
				{
					avatarTemplateMujer.SetActive(true);
					avatarTemplateHombre.SetActive(false);
					avatarTemplateMujer.GetComponent<AvatarTemplate>().LoadModel(avatarList.captionText.text);
				}
			}
		}

		public void OnPointerClick_Guardar_Datos() {
		}

		public void OnPointerEnter_Volver_Atras() {
		}
	}
}
