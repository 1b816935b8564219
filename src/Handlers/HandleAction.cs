/*
 * Routes a chatbot action string to the code that carries it out. HandleAction lower-cases the
 * first word to pick a handler and passes it the remaining words with the slot values. "agileroom"
 * goes to AgileroomActionsHandler, "text" goes to HandleText, and other words are ignored.
 * AgileroomActionsHandler matches the rest by prefix and reads its arguments from the slots. It
 * then calls the BuildingManager found by tag, or the GuionLoader on the "PlayGuion" object, and
 * for most commands posts a confirmation to the talk panel.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Globalization;

namespace Handlers
{
    public class HandleAction : ResponseHandler
    {
        ActivateTalkPanel _talkPanel;
        public HandleAction(ActivateTalkPanel talkPanel){
            _talkPanel = talkPanel;
        }
        public void execute(string texto, RasaMessageSerializers.SlotsDictFromRasa slots){
            // Splitting on single spaces turns "agileroom crear_building x" into actionName
            // "agileroom" and action "crear_building x"; only the first word is lower-cased.
            string[] texts = texto.Split(' ');
            string actionName = texts[0].ToLower();
            string action  = string.Join(" ", texts.Skip(1));

            switch (actionName)
            {
                case "agileroom":
                    AgileroomActionsHandler agileHandler = new AgileroomActionsHandler(_talkPanel);
                    agileHandler.execute(action, slots);
                    break;
                case "text":
                    new HandleText(_talkPanel).execute(action, slots);
                    break;
                default:
                    //Just not handle
                    break; 
            }
        }
    }

    public class AgileroomActionsHandler : ResponseHandler 
    {
        ProcessTeam.DynamicRooms.BuildingManager.BuildingManager _buildingManager;
        protected ActivateTalkPanel _talkPanel;

        public AgileroomActionsHandler(ActivateTalkPanel _talkPanel)
        {
            this._talkPanel = _talkPanel;
            // The null-conditional leaves _buildingManager null when no object carries the
            // "BuildingManager" tag.
            _buildingManager = GameObject.FindGameObjectWithTag("BuildingManager")?.
                GetComponent<ProcessTeam.DynamicRooms.BuildingManager.BuildingManager>();
        }

        /// <summary>
        /// Returns the text between the first two "|" that follow ";" + entidad. For example,
        /// "a;id|42|b" with "id" has ";id" at 1, so begin is 5, end is 7, and the result is "42".
        /// When ";" + entidad is absent, it logs an error and returns null.
        /// </summary>
        public string extraerEntidad(string texto, string entidad)
        {
            int entityIndexPosition = texto.IndexOf(";" + entidad);
            if (entityIndexPosition == -1)
            {
                Debug.LogError("No se encontro la entidad " + entidad);
                return null;
            }
            int beginIndexAux = texto.IndexOf("|" , entityIndexPosition) + 1;
            int endIndex = texto.IndexOf("|", beginIndexAux);
            return texto.Substring(beginIndexAux, endIndex - beginIndexAux);
        }

        public void execute(string texto, RasaMessageSerializers.SlotsDictFromRasa slots){
            // Commands are told apart by prefix only and tested in this order; anything after the
            // prefix is ignored, and arguments come from the slots.
            if (texto.StartsWith("crear_building"))
            {
                string px = slots.getValue("posicionX");
                string py = slots.getValue("posicionY");
                string pz = slots.getValue("posicionZ");

                // A missing position makes the command return silently with no reply. The other
                // branches do not check their slots, and int.Parse or float.Parse throws on a null
                // or non-numeric value.
                if (px == null || py == null || pz == null)
                {
                    return;
                }

                
                // Invariant culture makes "." the decimal separator whatever the machine's locale.
                Vector3 pos = new Vector3(
                    float.Parse(px, CultureInfo.InvariantCulture),
                    float.Parse(py, CultureInfo.InvariantCulture),
                    float.Parse(pz, CultureInfo.InvariantCulture));
                string id = slots.getValue("id");
                string tipo_building = slots.getValue("tipo_building");
                string tamanio_building = slots.getValue("tamanio_building");
                // The size slot holds two numbers joined by an "x" and is split at the first "x".
                // For "10x20" the x is at 2, so the first number is Substring(0, 2) = "10" and the
                // second is Substring(3, 5 - 1 - 2) = "20".
                _buildingManager.createBuilding(pos, id, tipo_building, 
                    float.Parse(tamanio_building.Substring(0,tamanio_building.IndexOf("x")), CultureInfo.InvariantCulture), 
                    float.Parse(tamanio_building.Substring( tamanio_building.IndexOf("x") + 1,
                        tamanio_building.Length - 1 - tamanio_building.IndexOf("x")), CultureInfo.InvariantCulture));
                _talkPanel.UpdateDisplay("bot", "Ok, lo acabo de crear", "text");
            }
            else if (texto.StartsWith("cambiar_material"))
            {
                string id = slots.getValue("id");
                int cantidad = int.Parse(slots.getValue("cantidad"));
                string materialName = slots.getValue("material");
                string tipo_objeto = slots.getValue("tipo_objeto");
                _buildingManager.changeMaterialAt(id,cantidad,tipo_objeto,materialName);
                _talkPanel.UpdateDisplay("bot", "Consideralo listo", "text");
            }
            else if (texto.StartsWith("agregar_piso"))
            {
                string id = slots.getValue("id");
                // The "cantidad" slot carries the floor number here, as in the object, door and
                // window branches.
                int pisoNumero = int.Parse(slots.getValue("cantidad"));
                string tipo_piso = slots.getValue("tipo_room");
                _buildingManager.addFloorAt(id, pisoNumero, tipo_piso);
                _talkPanel.UpdateDisplay("bot", "Ahi deberias poder verlo", "text");
            }
            else if (texto.StartsWith("agregar_objeto"))
            {
                string buildingId = slots.getValue("id");
                int pisoNumero = int.Parse(slots.getValue("cantidad"));
                string chatObjName = slots.getValue("tipo_objeto");
                float xj = float.Parse(slots.getValue("posicionX"), CultureInfo.InvariantCulture);
                float zj = float.Parse(slots.getValue("posicionZ"), CultureInfo.InvariantCulture);
                float yj = float.Parse(slots.getValue("posicionY"), CultureInfo.InvariantCulture);
                string prefabName = slots.getValue("nombre_objeto");
                // Coordinates are passed in x, z, y order with a fixed scale of 1, 1, 1.
                _buildingManager.addObjectToBuilding(buildingId, chatObjName, xj, zj, yj, 
                    1, 1, 1, prefabName, pisoNumero);
                _talkPanel.UpdateDisplay("bot", "Genial, ya creia yo que necesitaba algo de relleno el piso ese", "text");
            }
            else if (texto.StartsWith("agregar_puerta"))
            {
                string id = slots.getValue("id");
                int pisoNumero = int.Parse(slots.getValue("cantidad"));
                float xj = float.Parse(slots.getValue("posicionX"), CultureInfo.InvariantCulture); 
                string prefabName = slots.getValue("nombre_objeto");
                // Only an X position is used, and the wall piece is always the fixed door-wall
                // prefab path.
                _buildingManager.addDoorAt(id, pisoNumero, prefabName,
                    "Prefabs/EstructurasRoom/ParedConPuertaQuad", xj);
                _talkPanel.UpdateDisplay("bot", $"Agregada la entrada al piso {pisoNumero}", "text");
            }
            else if (texto.StartsWith("agregar_ventana"))
            {
                string id = slots.getValue("id");
                int pisoNumero = int.Parse(slots.getValue("cantidad"));
                float xj = float.Parse(slots.getValue("posicionX"), CultureInfo.InvariantCulture);
                float yj = float.Parse(slots.getValue("posicionY"), CultureInfo.InvariantCulture);
                string prefabName = slots.getValue("nombre_objeto");
                // This branch logs an error on every call, uses a fixed 1 by 1 size, and posts no
                // chat confirmation.
                Debug.LogError("Falta corregir en el agileroom agilebot para poder usar el tamaño en x e y");
                float x_tam = 1;
                float y_tam = 1;
                _buildingManager.addWindowAt(id, pisoNumero, prefabName,
                    "Prefabs/EstructurasRoom/VentanaQuad", xj, yj, x_tam, y_tam);
            }
            else if (texto.StartsWith("comenzar_guion"))
            {
                Director.Manager.GuionLoader mydirector = GameObject.Find("PlayGuion").GetComponent<Director.Manager.GuionLoader>();
                string guionId = slots.getValue("id");
                Debug.Log("Cargando Guion con Id: " + guionId);
                mydirector.LoadGuion(guionId);
                // The script is loaded in every case but is only played when a matching JSON file
                // exists under Assets/Resources/CustomActions in the current working directory.
                if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets", "Resources", "CustomActions", guionId + ".json")))
                    mydirector.PlayScript();
            }
        }


    }
}
