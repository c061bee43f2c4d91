/*
 * Code-behind for a page whose constructor only loads its XAML layout.
 */
namespace TORTADEX;

public partial class Welcome : ContentPage
{

    public Welcome()
    {
        InitializeComponent();
    }


}
