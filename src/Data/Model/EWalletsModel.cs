/*
 * E-wallet entry with a name, icon and detail text, plus three lists of the same type, so one
 * instance can serve as a bindable item or as a container of items.
 */
using System.ComponentModel;

namespace TORTADEX.Data.Model;

public class EWalletsModel : INotifyPropertyChanged
{
    public List<EWalletsModel> EWalletsList { get; set; } = [];
    public List<EWalletsModel> EWallets { get; set; } = [];
    public List<EWalletsModel> EWalletsSearchResult { get; set; } = [];
    public string? Name { get; set; }
    public string? Icon { get; set; }
    public string? Detail1 { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
        // The null-conditional call skips raising when no handler is subscribed.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
