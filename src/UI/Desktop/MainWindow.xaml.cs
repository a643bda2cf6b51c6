/*
 * Builds a new web.config or edits an existing one from radio-button choices for site type, SSL,
 * SSO and HSTS, plus a version picked in a combo box. Browsing for an existing file loads it as
 * XML, sets the radio buttons from which nodes are present, and hands the path to the view model.
 * The create/update button reads the same radio buttons and passes the flags to WebConfigWriter,
 * which does the file work. In edit mode it can back the file up first and run iisreset
 * afterwards. Assemblies the runtime cannot find are loaded from resources embedded in the
 * executable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;
using WebConfigEditor.UI.Desktop;
using WebConfigEditor.UI.Desktop.ViewModels;

namespace UI.Desktop
{
	public partial class MainWindow
	{
		/// <summary>
		/// The view model is the window's DataContext; it gets the file path through SetReadResults
		/// after a file is read or edited.
		/// </summary>
		private readonly MainViewModel _main = new MainViewModel();

		public MainWindow()
		{
			// Registered before InitializeComponent so that assemblies needed while loading the
			// XAML can already be resolved from embedded resources.
			AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
			DataContext = _main;
			InitializeComponent();
			// Defaults are no SSL, SSO or HSTS, website type, create mode and the placeholder
			// version item, which create mode refuses until a real version is chosen.
			SSLNoRadioButton.IsChecked = true;
			SSONoRadioButton.IsChecked = true;
			websiteTypeButton.IsChecked = true;
			CreateNewRadioButton.IsChecked = true;
			HstsNoRadioButton.IsChecked = true;
			VersionComboBox.SelectedItem = SelectVersionValue;
		}

		private static Assembly OnResolveAssembly(object sender, ResolveEventArgs e)
		{
			var thisAssembly = Assembly.GetExecutingAssembly();
			var assemblyName = new AssemblyName(e.Name);
			var dllName = assemblyName.Name + ".dll";
			var resources = thisAssembly.GetManifestResourceNames().Where(s => s.EndsWith(dllName));
			if (!resources.Any()) return null;
			var resourceName = resources.First();
			using (var stream = thisAssembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null) return null;
				var block = new byte[stream.Length];
				try
				{
					stream.Read(block, 0, block.Length);
					return Assembly.Load(block);
				}
				catch (IOException)
				{
					return null;
				}
				catch (BadImageFormatException)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Only picks the save location; nothing is written until the create button is pressed.
		/// </summary>
		private void Elipse1_OnClick(object sender, RoutedEventArgs e)
		{
			using (var dialog = new SaveFileDialog())
			{
				dialog.Filter = "web.config (*.config)|*.config";
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					TextBox1.Text = dialog.FileName;
				}
			}
		}

		private void Elipse2_OnClick(object sender, RoutedEventArgs e)
		{
			try{
				var openFileDialog = new Microsoft.Win32.OpenFileDialog
				{
					DefaultExt = ".config",
					Filter = "web.config (*.config)|*.config|Text Files (*.txt)|*.txt|All Files (*.*)|*.*"
				};
				if (openFileDialog.ShowDialog() == true)
				{
					TextBox2.Text = openFileDialog.FileName;
				}
				// This also runs when the dialog is cancelled, using whatever path the box already
				// holds. A failure leaves the form unchanged, and is shown unless the box is empty.
				var webConfig = Path.GetFullPath(TextBox2.Text);
				var xDoc = new XmlDocument();
				xDoc.Load(webConfig);

				// Each probe only tests whether a node matches, and that alone decides the radio
				// button. The paths start at a root named configuration, so a file with another
				// root matches nothing and reads as a website with every option off.
				var apiCustomService = xDoc.SelectSingleNode("/configuration/system.serviceModel/services/service[@name='ArcherTech.Web.WCF.ArcherRESTService']");
				var sslFound = xDoc.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata [@httpsGetEnabled = \"false\"]");
				var ssoFound = xDoc.SelectSingleNode("//configuration/location/system.web/authorization");
				var hstsFound = xDoc.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"Strict-Transport-Security\"]");

				// Whichever type is detected, the other type button is disabled so the edit keeps
				// the file's own type; CreateNewRadioButton_Click enables both again.
				if (apiCustomService != null)
				{
					apiTypeButton.IsChecked = true;
					websiteTypeButton.IsEnabled = false;
				}
				else
				{
					websiteTypeButton.IsChecked = true;
					apiTypeButton.IsEnabled = false;
				}
				if (sslFound != null)
				{
					SSLYesRadioButton.IsChecked = true;
				}
				else
					SSLNoRadioButton.IsChecked = true;
				if (ssoFound != null)
				{
					SSOYesRadioButton.IsChecked = true;
				}
				else
					SSONoRadioButton.IsChecked = true;
				if (hstsFound != null)
				{
					HstsYesRadioButton.IsChecked = true;
				}
				else
					HstsNoRadioButton.IsChecked = true;

				// Reached only after the load and every probe succeed, so a failed read does not
				// update the view model or open the expander.
				_main.SetReadResults(webConfig);
				Expander.IsExpanded = true;
			}
			catch (Exception exception)
			{
				if (!string.IsNullOrWhiteSpace(TextBox2.Text))
				{
					MessageBox.Show("Unable to read web.config file. " + exception.Message);
				}
			}
		}

		private void CreateButton_OnClick(object sender, RoutedEventArgs e)
		{
			var ssoType = false;
			var httpsType = false;
			var hstsType = false;
			// The displayed item's text is what the writer receives as the version string.
			var version = VersionComboBox.SelectionBoxItem.ToString();
			
			if (SSLYesRadioButton.IsChecked == true)
			{
				httpsType = true;
			}
			if (SSOYesRadioButton.IsChecked == true)
			{
				ssoType = true;
			}
			if (HstsYesRadioButton.IsChecked == true)
			{
				hstsType = true;
			}
			
			if (CreateNewRadioButton.IsChecked == true)
			{
				if (string.IsNullOrEmpty(TextBox1.Text))
				{
					MessageBox.Show("Please specify path to save new web.config file");
					return;
				}
				// A reference comparison against the placeholder item that the constructor and the
				// type buttons select.
				if (VersionComboBox.SelectedItem == SelectVersionValue)
				{
					MessageBox.Show("Please choose version number");
					return;
				}
				var createResult = "Successfully created - ";
				
				var webConfig = Path.GetFullPath(TextBox1.Text);

				var writer = new WebConfigWriter();

				// Rebuilds the same full path from its directory, name and extension. Any existing
				// file there is deleted so that the writer starts without one.
				var fullPath = Path.Combine(Path.GetDirectoryName(webConfig), Path.GetFileNameWithoutExtension(webConfig) + Path.GetExtension(webConfig));
				if (File.Exists(fullPath))
				{
					File.Delete(fullPath);
				}

				try
				{
					// API configs take only the SSL flag and the version; SSO and HSTS apply only
					// to website configs.
					if (apiTypeButton.IsChecked == true)
					{
						writer.LoadAPIConfig(webConfig, httpsType, version);
					}
					else
					{
						writer.LoadConfig(webConfig, httpsType, ssoType, hstsType, version);
					}
				}
				catch (Exception exception)
				{
					// An API version with no API template leaves nothing to save, and Save throws.
					MessageBox.Show("Unable to create web.config file. " + exception.Message);
					return;
				}
				timeStamp.Text = createResult + DateTime.Now;
			}
			if (EditExistingRadioButton.IsChecked == true)
			{
				var xDoc = new XmlDocument();
				var writer = new WebConfigWriter();
				var editResult = "Successfully Modified - ";
				if (string.IsNullOrWhiteSpace(TextBox2.Text))
				{
					MessageBox.Show("Select existing web.config file to modify");
				}
				else
				{
					var webConfig = Path.GetFullPath(TextBox2.Text);
					var fileType = Path.GetExtension(webConfig);

					if (fileType != ".config")
					{
						MessageBox.Show("Please select a web.config file");
					}
					else
					{
						if (backupExising.IsChecked == true)
						{
							// The backup is taken before the file is loaded or edited, so it holds
							// the unmodified content. Without it, nothing is edited.
							try
							{
								writer.copyXmlDocument(webConfig);
							}
							catch (Exception exception)
							{
								MessageBox.Show("Unable to back up existing web.config file. " + exception.Message);
								return;
							}
						}
						try
						{
							xDoc.Load(webConfig);
						}
						catch
						{
							MessageBox.Show("Error loading exisitng web.config file.");
						}
						try
						{

							// Website edits take all three flags, while API edits take only SSL.
							// The writer works on the file by its path.
							if (websiteTypeButton.IsChecked == true)
							{
								writer.editExistingWebConfig(webConfig, httpsType, ssoType, hstsType);
							}

							if (apiTypeButton.IsChecked == true)
							{
								writer.editExistingAPIWebConfig(webConfig, httpsType);
							}
							timeStamp.Text = editResult + DateTime.Now;
							_main.SetReadResults(webConfig);
						}
						catch
						{
							MessageBox.Show("There was an issue loading your existing web.config file.");
						}
						
						// The reset is attempted whenever the box is checked, after the edit step
						// whatever its outcome. A failure to start the process is shown but stops
						// nothing else.
						if (iisReset.IsChecked == true)
						{
							try
							{
								System.Diagnostics.Process.Start("iisreset");
							}
							catch (Exception exception)
							{
								MessageBox.Show("Unable to perform automatic IIS reset. "+exception.Message);
							}
							
						}
					}
				}
			}

		}

		/// <summary>
		/// Create mode clears the edit path and enables both type buttons again, since reading a
		/// file may have disabled one.
		/// </summary>
		private void CreateNewRadioButton_Click(object sender, RoutedEventArgs e)
		{
			TextBox2.Text = null;
			Expander.IsExpanded = false;
			CreateButton.Content = "Create";
			apiTypeButton.IsEnabled = true;
			websiteTypeButton.IsEnabled = true;
		}

		/// <summary>
		/// Edit mode clears the save path and turns backup and IIS reset on by default.
		/// </summary>
		private void EditExistingRadioButton_Click(object sender, RoutedEventArgs e)
		{
			TextBox1.Text = null;
			Expander.IsExpanded = true;
			CreateButton.Content = "Update";
			iisReset.IsChecked = true;
			backupExising.IsChecked = true;
		}

		/// <summary>
		/// Changing the site type resets the version to the placeholder, so a version must be
		/// picked again before creating.
		/// </summary>
		private void websiteTypeButton_Click(object sender, RoutedEventArgs e)
		{
			VersionComboBox.SelectedItem = SelectVersionValue;
		}

		private void apiTypeButton_Click(object sender, RoutedEventArgs e)
		{
			VersionComboBox.SelectedItem = SelectVersionValue;
		}
	}
}
