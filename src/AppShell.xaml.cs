/*
 * Shell subclass whose constructor only loads its XAML-defined layout.
 */
namespace TORTADEX
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
