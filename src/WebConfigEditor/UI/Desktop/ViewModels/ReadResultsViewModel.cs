/*
 * Turns a stored web.config path into report text on demand. The setter stores the path and raises
 * PropertyChanged for Results. The getter loads the file, picks the API or website reader of
 * ExistingConfigReader by whether the service element named in the XPath exists, and returns that
 * text. Failures come back as the returned text, not as exceptions.
 */
namespace WebConfigEditor.UI.Desktop.ViewModels
{
    using System;
    using System.IO;
    using System.Xml;
    using WebConfigEditor.UI.Desktop.Resources;

    /// <summary>
    /// Read-report view model. Results holds a file path, and reading it builds the report text.
    /// </summary>
    public class ReadResultsViewModel : ObservableObject
    {
        private string _results;

        public string Results
        {
            // The getter keeps the path in _results, so every read builds the same report.
            get
            {
                // A null or empty path returns a prompt and does not touch the disk.
                if (!string.IsNullOrEmpty(_results))
                {
                    string report;
                    try
                    {
                        string fullPath = Path.GetFullPath(_results);
                        string fileExtension = Path.GetExtension(_results);
                        XmlDocument xmlDoc = new XmlDocument();

                        // Malformed XML is caught first and gets a fixed message. Any other
                        // failure, such as a missing file or denied access, returns the
                        // exception's own message.
                        xmlDoc.Load(_results);

                        XmlNode apiNode = xmlDoc.SelectSingleNode("/configuration/system.serviceModel/services/service[@name='ArcherTech.Web.WCF.ArcherRESTService']");

                        ExistingConfigReader readExisting = new ExistingConfigReader();

                        if (apiNode != null)
                        {
                          report = readExisting.ReadExistingAPIConfig(xmlDoc);
                        }
                        else
                        {
                          report = readExisting.ReadExistingWebsiteConfig(xmlDoc);
                        }
                    }
                    catch (XmlException)
                    {
                        report = "Web.config file is not well-formed XML.";
                    }
                    catch (Exception exception)
                    {
                        report = exception.Message;
                    }

                    return report;
                }
                else
                {
                    return "Select a Web.Config file to read.";
                }
            }
            set
            {
                _results = value;
                // The name must match the property so that bound views read the getter again,
                // which loads the file again.
                OnPropertyChanged("Results");
            }
        }
    }
}
