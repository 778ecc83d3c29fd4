using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValneNex
{
    /// <summary>
    /// Data that the windows bind: a change of a property is notified.
    /// </summary>
    public abstract class BindableData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Notifies a change of one property, or of all of them with null.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A copy of the data, which notifies nobody yet.
        /// </summary>
        protected T CopyData<T>() where T : BindableData
        {
            T copy = (T)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
    }
}
