/*
 * Holds no data; declares only the PropertyChanged event and an overridable helper that raises it.
 */
using System.ComponentModel;

namespace TORTADEX.Data.Model;

public class HyperPayModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
