/*
 * Holds no data; declares only the PropertyChanged event and an overridable helper that raises it
 * with a given property name.
 */
using System.ComponentModel;

namespace TORTADEX.Data.Model
{
    public class LeftArrowModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
