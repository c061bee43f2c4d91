/*
 * Code-behind for a page that only loads its XAML layout.
 */
namespace TORTADEX;

public partial class WaitDialog : ContentPage
{
	public WaitDialog()
	{
		InitializeComponent();
	}
}
