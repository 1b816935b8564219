/*
 * Describes editable parameters as serializable objects. Each one has a type tag, a name and an
 * info text, and each subclass stores a default of its own type. SetDefaultValue takes an object,
 * ignores null and casts it to that type. Because the cast unboxes, the boxed type must match
 * exactly: passing a boxed int to ParameterFloat throws InvalidCastException.
 */
using System;
using UnityEngine;

namespace DirectorInterfaz
{
    [Serializable]
    public abstract class ParameterBase
    {
        /// <summary>
        /// Set only by the subclass constructors, each of which passes its own tag, and hidden in
        /// the Inspector.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        public TYPE_PARAMETER paramType;
        [HideInInspector]
        [SerializeField]
        public string paramName = "Default";
        [SerializeField]
        public string paramInfo = "Default Info";
        
        protected ParameterBase(TYPE_PARAMETER type, string name)
        {
            paramType = type;
            paramName = name;
        }
        
        /// <summary>
        /// Each subclass unboxes the value to its own field type.
        /// </summary>
        public abstract void SetDefaultValue(object value);
    }

    [Serializable]
    public class ParameterCheck : ParameterBase
    {
        [SerializeField] public bool defaultValue;

        public ParameterCheck(string name) : base(TYPE_PARAMETER.Check, name)
        {
        }

        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (bool)value;
        }
    }

    [Serializable]
    public class ParameterFloat : ParameterBase
    {
        [SerializeField] public float defaultValue;

        public ParameterFloat(string name) : base(TYPE_PARAMETER.Float, name)
        {
        }

        public override void SetDefaultValue(object value) 
        {
            if (value != null)
                defaultValue = (float)value;
        }
    }

    [Serializable]
    public class ParameterInt : ParameterBase
    {
        [SerializeField] public int defaultValue;

        public ParameterInt(string name) : base(TYPE_PARAMETER.Int, name)
        {
        }

        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (int)value;
        }
    }

    [Serializable]
    public class ParameterPath : ParameterBase
    {
        /// <summary>
        /// Set neither by the constructor nor by SetDefaultValue, so it keeps whatever value was
        /// serialized.
        /// </summary>
        [SerializeField] public string paramPath;
        [SerializeField] public string defaultValue;
        
        /// <summary>
        /// Tagged TYPE_PARAMETER.Object, while its default is stored as a string.
        /// </summary>
        public ParameterPath(string name) : base(TYPE_PARAMETER.Object, name)
        {
        }

        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (string)value;
        }
    }

    [Serializable]
    public class ParameterText : ParameterBase
    {
        [SerializeField] public string defaultValue;
        
        public ParameterText(string name) : base(TYPE_PARAMETER.Text, name)
        {
        }
        
        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (string)value;
        }
    }

    [Serializable]
    public class ParameterTwoOption : ParameterBase
    {
        /// <summary>
        /// Option labels are left to serialization. Nothing here checks that defaultValue matches
        /// either one.
        /// </summary>
        public string firstOption;
        public string secondOption;
        [SerializeField] public string defaultValue;
        
        public ParameterTwoOption(string name) : base(TYPE_PARAMETER.TwoOption, name)
        {
        }
        
        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (string)value;
        }
    }

    [Serializable]
    public class ParameterVector : ParameterBase
    {
        /// <summary>
        /// Starts at Vector3.zero until a default is assigned.
        /// </summary>
        [SerializeField] public Vector3 defaultValue = Vector3.zero;

        public ParameterVector(string name) : base(TYPE_PARAMETER.Vector, name)
        {
        }

        public override void SetDefaultValue(object value)
        {
            if (value != null)
                defaultValue = (Vector3)value;
        }
    }
}
