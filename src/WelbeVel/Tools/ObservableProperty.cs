using System;

namespace WelbeVel.Tools
{
    /// <summary>
    /// A value that raises OnChanged whenever Property is set, and also on every read when
    /// changedOnGet is true (for lists and other values changed through the getter).
    /// HardSetProperty sets the value silently.
    /// </summary>
    public class ObservableProperty<T>
    {
        public event Action OnChanged;

        protected T _property;
        private readonly bool _changedOnGet;

        public ObservableProperty(T initialValue, bool changedOnGet = false)
        {
            _property = initialValue;
            _changedOnGet = changedOnGet;
        }

        public T Property
        {
            get
            {
                if (_changedOnGet)
                {
                    Changed();
                }
                return _property;
            }
            set
            {
                _property = value;
                Changed();
            }
        }

        public T HardSetProperty
        {
            get { return _property; }
            set { _property = value; }
        }

        protected void Changed()
        {
            if (OnChanged != null)
            {
                OnChanged();
            }
        }
    }
}
