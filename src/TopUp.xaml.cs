/*
 * Top-up page; tapping GCash shows a wait dialog for two seconds, closes it, then opens the GCash
 * page.
 */
using Microsoft.Maui.Storage;

namespace TORTADEX;

public partial class TopUp : ContentPage
{
	public TopUp()
	{
		InitializeComponent();
	}

	private async void GCash_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushModalAsync(new WaitDialog());
        await Task.Delay(2000);
        await Navigation.PopModalAsync();
		await Navigation.PushAsync(new GCash());
    }
}
