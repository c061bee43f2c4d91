/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Newtonsoft.Json;

namespace TORTADEX;

public partial class SignedOutModal : ContentPage
{
    public SignedOutModal()
    {
        InitializeComponent();
    }
}
