/*
 * Reusable header view that only loads its XAML-defined layout.
 */
namespace TORTADEX;

public partial class Header : ContentView
{
	public Header()
	{
		InitializeComponent();
	}
}
