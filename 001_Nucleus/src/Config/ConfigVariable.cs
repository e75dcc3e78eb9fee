/*
 * Named, typed setting values: an abstract generic holder keeps a fixed name and a changeable
 * value, and four subclasses fix the type to int, float, bool or an XNA Color, so the settings
 * loader can build one from each parsed line.
 */
using Microsoft.Xna.Framework;

namespace Nucleus.Config
{
    public abstract class ConfigVariable<T> : IConfigVariable
    {
        private readonly string _name;
        /// <summary>
        /// Protected so subclasses can read or write the value directly as well as through the
        /// Value property.
        /// </summary>
        protected T _value;
        public ConfigVariable(string name, T value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    public class IntConfigVar : ConfigVariable<int>
    {
        public IntConfigVar(string name, int value) : base(name, value){}
    }

    public class FloatConfigVar : ConfigVariable<float>
    {
        public FloatConfigVar(string name, float value) : base(name, value){}
    }

    public class BoolConfigVar : ConfigVariable<bool>
    {
        public BoolConfigVar(string name, bool value) : base(name, value){}
    }

    public class ColourConfigVar : ConfigVariable<Color>
    {
        public ColourConfigVar(string name, Color value): base(name, value){}
    }
}
