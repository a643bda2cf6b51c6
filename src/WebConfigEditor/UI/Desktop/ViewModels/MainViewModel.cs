/*
 * Creates one ReadResultsViewModel in its constructor and keeps it; SetReadResults passes it a
 * file path, and reading Results builds the report.
 */
namespace WebConfigEditor.UI.Desktop.ViewModels
{
    public class MainViewModel
    {
        public ReadResultsViewModel ReadResults { get; private set; }

        public MainViewModel()
        {
            this.ReadResults = new ReadResultsViewModel();
        }

        public void SetReadResults(string filePath)
        {
            ReadResults.Results = filePath;
        }
    }
}
