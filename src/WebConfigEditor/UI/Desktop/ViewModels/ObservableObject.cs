namespace WebConfigEditor.UI.Desktop.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// Base for view models that tell a bound view when a property changes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
