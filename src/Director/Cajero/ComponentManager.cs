/*
 * Maps each action's Type string to its class by scanning the assembly of IAccion once, when the
 * singleton is first used. It then creates a fresh, filled-in action for every InfoAccion a script
 * plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Director.Scripts;

namespace Director.Cajero
{
    public class ComponentManager
    {
        private static ComponentManager _instance;
        private readonly Dictionary<string, Type> _actionTypes;

        private ComponentManager()
        {
            _actionTypes = new Dictionary<string, Type>();

            var type = typeof(IAccion);
            // Each concrete class is instantiated once just to read its Type, so it needs a
            // parameterless constructor. When two classes share a Type, the later one in GetTypes
            // order wins.
            foreach (var actionType in type.Assembly.GetTypes().Where(p => type.IsAssignableFrom(p) && p.IsClass && !p.IsAbstract))
            {
                var action = Activator.CreateInstance(actionType) as IAccion;
                if (action != null)
                {
                    _actionTypes[action.Type] = actionType;
                }
            }
        }

        public static ComponentManager GetInstance()
        {
            return _instance ?? (_instance = new ComponentManager());
        }

        public IAccion GetComponent(InfoAccion actionInfo, IObserver observer)
        {
            // The lookup uses InfoAccion.Key, so a script's key must equal the action's Type
            // string; unknown keys give null.
            if(!_actionTypes.ContainsKey(actionInfo.Key)) return null;
            var action = Activator.CreateInstance(_actionTypes[actionInfo.Key]) as IAccion;
            if(action == null) return null;
            action.Key = actionInfo.Key;
            action.Data = actionInfo.Data;
            return action;
        }
    }
}
