namespace WebConfigEditor.UI.Desktop.ViewModels
{
    using System.IO;
    using System.Xml;
    using WebConfigEditor.UI.Desktop.Resources;

    /// <summary>
    /// Read-report view model. Results first holds a file path, and reading it replaces that path
    /// with report text.
    /// </summary>
    public class ReadResultsViewModel : ObservableObject
    {
        private string _results;

        public string Results
        {
            // The getter overwrites _results with the report, so a second read tries to load the
            // report text as a path. That load fails and falls into the malformed-XML message.
            get
            {
                if (!string.IsNullOrEmpty(_results))
                {
                    // These two values are never used.
                    string fullPath = Path.GetFullPath(_results);
                    string fileExtension = Path.GetExtension(_results);
                    XmlDocument xmlDoc = new XmlDocument();
                    
                    try
                    {
                        xmlDoc.Load(_results);

                        // The presence of this REST service node is the only test for whether the
                        // file is an API config or a website config.
                        XmlNode apiNode = xmlDoc.SelectSingleNode("/configuration/system.serviceModel/services/service[@name='ArcherTech.Web.WCF.ArcherRESTService']");

                        ExistingConfigReader readExisting = new ExistingConfigReader();

                        if (apiNode != null)
                        {
                          _results = readExisting.ReadExistingAPIConfig(xmlDoc);
                        }
                        else
                        {
                          _results = readExisting.ReadExistingWebsiteConfig(xmlDoc);
                        }
                    }
                    catch
                    {
                        _results = "Web.config file is not well-formed XML.";
                    }

                    return _results;
                }
                else
                {
                    return "Select a Web.Config file to read.";
                }
            }
            // Assigning a new path raises change notification, so the bound view reads the getter
            // again and rebuilds the report.
            set
            {
                _results = value;
                OnPropertyChanged("Results");
            }
        }
    }
}
