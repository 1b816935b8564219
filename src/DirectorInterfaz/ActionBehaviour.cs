/*
 * A ScriptableObject asset that describes one action type for the editor interface: its key,
 * display name, description and list of editable parameters. The key is looked up in a map from
 * each action's Type string to its class, built by reflection when the object is constructed.
 * ExtractParameters builds the parameter list from the fields of the action's nested data class.
 * LoadDefaultData fills those parameters from saved JSON in the same field order. Actions without
 * a data class keep their saved data as an array of sub-actions instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Director;
using Director.Scripts;
using Newtonsoft.Json;
using UnityEngine;
using WebSocketSharp;

namespace DirectorInterfaz
{
    
    [CreateAssetMenu(fileName = "ActionParameter", menuName = "Parametros Accion/Nuevos Parametros", order = 1)]
    public class ActionBehaviour : ScriptableObject
    {
        [SerializeField] private string _actionKey = "Action Class Name";
        [SerializeField] private string _actionName = "Action Name";
        [SerializeField] private string _actionDescription = "Action Description";
        /// <summary>
        /// SerializeReference lets Unity store each element as its concrete ParameterBase subclass.
        /// </summary>
        [SerializeReference,SerializeField] private List<ParameterBase> _parameters = new List<ParameterBase>();

        /// <summary>
        /// Maps a Type string such as "Accion_SpawnObjeto" to its class. Unity does not serialize
        /// dictionaries, so the constructor rebuilds it each time.
        /// </summary>
        private Dictionary<string,Type> _actionTypes= new Dictionary<string, Type>();
        private IAccion _action;
        /// <summary>
        /// Set only by LoadDefaultData, for actions that have no data class.
        /// </summary>
        private InfoAccion[] _subActions;
        public ActionBehaviour()
        {
            LoadTypes();
        }

        public List<ParameterBase> GetParameters()
        {
            return _parameters;
        }
        /// <summary>
        /// Creates a throwaway instance of the action named by _actionKey and keeps it in _action.
        /// It returns the first nested type as the data class, or null when there is none; for
        /// Accion_SpawnAvatar that is AccionSpawnAvatarData. The key must be in _actionTypes, or
        /// the dictionary indexer throws.
        /// </summary>
        public Type GetDataClass()
        {

            if (Activator.CreateInstance(_actionTypes[_actionKey]) is IAccion action)
            {
                _action = action;
                var nestedClass = action.GetType().GetNestedTypes();
                if (nestedClass.Length == 0)
                {
                    return null;
                }
                return nestedClass[0];
            }
            return null;
        }
        
        /// <summary>
        /// Run from the inspector's context menu. It refreshes the name and description from the
        /// action and, when a data class exists, replaces the parameter list with one parameter per
        /// supported field.
        /// </summary>
        [ContextMenu("Extract")]
        public void ExtractParameters()
        {
           
            Type type = GetDataClass();
            //Setup ActionName
            _actionName = _action.Name;
            _actionDescription = _action.Description;
            if (type == null)
            {
                return;
            }
            // Instanciamos la clase de datos
            object  result = Activator.CreateInstance(type);

            _parameters = new List<ParameterBase>();
            // Recorremos los campos de datos para generar el parametro relacionado
            foreach (FieldInfo field in result.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                string fieldName = field.Name;
                Type fieldType = field.FieldType;

                // Auto-properties appear here as backing fields named like
                // "<Nombre>k__BackingField". Stripping the markers yields "Nombre".
                if (fieldName.EndsWith(">k__BackingField"))
                {
                    fieldName = fieldName.Replace("<", "").Replace(">k__BackingField", "");
                }
                
                // Fields of any type other than Vector3, string, float, int and bool get no
                // parameter.
                if (fieldType == typeof(Vector3))
                {
                    _parameters.Add(new ParameterVector(fieldName));
                }
                else if (fieldType == typeof(string))
                {
                    // A string field named exactly Path gets a path parameter, and every other
                    // string gets a text field.
                    if (fieldName == "Path")
                    {
                        _parameters.Add(new ParameterPath(fieldName));
                    }
                    else
                    {
                        _parameters.Add(new ParameterText(fieldName));

                    }
                }
                else if (fieldType == typeof(float))
                {
                    _parameters.Add(new ParameterFloat(fieldName));

                }else if (fieldType == typeof(int))
                {
                    _parameters.Add(new ParameterInt(fieldName));
                }else if(fieldType == typeof(bool))
                {
                    _parameters.Add(new ParameterCheck(fieldName));
                }
            }
        }

        /// <summary>
        /// Parses saved data and gives each parameter its default by position. For
        /// Accion_SpawnObjeto, the five supported fields nombre, path, posicion, rotacion and padre
        /// go to parameters 0 to 4. This pairing holds only if _parameters was built by
        /// ExtractParameters from the same class.
        /// </summary>
        public void LoadDefaultData(object data)
        {
            if (data == null)
            {
                return;
            }
            
            Type dataClass = GetDataClass();

            if (dataClass == null)
            {
                // Actions without a data class store an array of InfoAccion as their data.
                _subActions = JsonConvert.DeserializeObject<InfoAccion[]>(data.ToString());
                return;
            }
            
            data = JsonConvert.DeserializeObject(data.ToString(),dataClass);
                
            List<object> defaultValues = new List<object>();
                    
            foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Only the field types that ExtractParameters turns into parameters take a place.
                if (field.FieldType != typeof(Vector3) && field.FieldType != typeof(string) && field.FieldType != typeof(float) && field.FieldType != typeof(int) && field.FieldType != typeof(bool))
                    continue;
                defaultValues.Add(field.GetValue(data));
            }

            for (int i = 0; i < _parameters.Count; i++)
            {
                _parameters[i].SetDefaultValue(defaultValues[i]);
            }

        }

        public void SaveParameters()
        {
            
        }
        /// <summary>
        /// Each concrete IAccion class in that assembly is created once with no arguments so its
        /// Type string can be read. A later class with the same Type string replaces the earlier
        /// entry.
        /// </summary>
        private void LoadTypes()
        {
            _actionTypes= new Dictionary<string, Type>();
            var types = typeof(IAccion).Assembly.GetTypes().Where(t => typeof(IAccion).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            
            foreach (Type t in types)
            {
                if (Activator.CreateInstance(t) is IAccion action)
                {
                    _actionTypes[action.Type] = t;
                }
            }
        }

        public string GetKey()
        {
            return _actionKey;
        }
        /// <summary>
        /// Keeps the current name when actionName is empty.
        /// </summary>
        public void SetName(string actionName)
        {
            if (actionName.IsNullOrEmpty() == false)
            {
                _actionName = actionName;
            }
        }
        public string GetName()
        {
            return _actionName;
        }

        public string GetDescription()
        {
            return _actionDescription;
        }

        public InfoAccion[] GetSubActions()
        {
            return _subActions;
        }

        
    }
}
