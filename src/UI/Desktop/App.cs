namespace UI.Desktop
{
    using System.Windows;

    public partial class App : Application
    {
    }
}
