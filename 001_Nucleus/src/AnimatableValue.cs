namespace Nucleus
{
    /// <summary>
    /// This class wraps all animatable values in a bon
    /// boxer to make them clone independently.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AnimatableValue<T>
    {
        private T _value;

        public AnimatableValue(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }

        public void SetValue(T value)
        {
            _value = value;
        }
    }
}
