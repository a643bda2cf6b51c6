/*
 * Writes web.config files from templates held in Properties.Resources and edits existing files in
 * place. LoadConfig and LoadAPIConfig pick a template by exact version string. They then pass the
 * document to SslSsoHandler for the chosen options, or, when no option is set, insert a creation
 * comment before the configuration element, and save to the target path. The two edit methods load
 * a file, call the SslSsoHandler method that matches the flags and save back over the same path.
 * copyXmlDocument writes a timestamped copy next to an existing file.
 */
namespace WebConfigEditor.UI.Desktop
{
    using System;
    using System.IO;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Xml;
    using WebConfigEditor.UI.Desktop.Properties;

    internal class WebConfigWriter
    {
        // Creates a new Web.Config file if one does not already exist. Will overwrite an existing file if one is present
        public void LoadConfig(string saveToPath, bool ssl, bool sso, bool hsts, string versionNumber)
        {
            // Versions are compared with ==, an exact ordinal match, so "6.1.0" matches none of
            // these. If nothing matches, no template is loaded and the document stays empty.
            string version61 = "6.1";
            string version610 = "6.1.0.1";
            string version62 = "6.2";
            string version6203 = "6.2.0.3";
            string version6205 = "6.2.0.5";
            string version63 = "6.3";
            string version64 = "6.4";
            SslSsoHandler handler = new SslSsoHandler();
            XmlDocument xmlDoc = new XmlDocument();
            if (versionNumber == version61) 
            {
               xmlDoc.LoadXml(Properties.Resources.v6_1_webconfig);
            }

            if (versionNumber == version610)
            {
               xmlDoc.LoadXml(Properties.Resources.v6_1_0_1webconfig);
            }

            if (versionNumber == version62)
            {
               xmlDoc.LoadXml(Properties.Resources.v6_2webconfig);
            }

            if (versionNumber == version6203)
            {
               xmlDoc.LoadXml(Properties.Resources.v6_2_0_3_webconfig);
            }

            if (versionNumber == version6205)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_2_0_5_webconfig);
            }

            if (versionNumber == version63)
            {
               xmlDoc.LoadXml(Properties.Resources.v6_3_webconfig);
            }

            if (versionNumber == version64)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_4_webconfig);
            }

            // Used only in the branch with neither SSL nor SSO, as the point to insert the comment
            // before the root element.
            XmlNode webConfigNode = xmlDoc.SelectSingleNode("//configuration");

            // The four tests cover each pair of flag values once, so exactly one branch runs for
            // any input.
            if (ssl == true & sso == false)
            {
                handler.ssl_OnlyHandler(xmlDoc, hsts, versionNumber);
            }

            if (ssl == false & sso == true)
            {
                handler.sso_OnlyHandler(xmlDoc, hsts, versionNumber);
            }

            if (ssl == true && sso == true)
            {
                handler.sslSso_Handler(xmlDoc, hsts, versionNumber);
            }

            if (ssl == false && sso == false)
            {
                XmlComment siteCreationComment;
                string userName = WindowsIdentity.GetCurrent().Name;
                DateTime currentTime = System.DateTime.Now;
                string now = currentTime.ToString();
                // The time is turned into a string and parsed back with the current culture before
                // formatting, which drops fractions of a second; a time of 2:05:09 PM comes out as
                // 14:05:09.
                string creationDate = Convert.ToDateTime(now).ToString("yyyy-MM-dd HH:mm:ss");

                siteCreationComment = xmlDoc.CreateComment("  Created by Web.Config Editor v3.0 - " + creationDate + "   User: " + userName + "   Version Number: " + versionNumber + "   Type: Website   SSO: False   SSL: False   HSTS: False  ");
                // InsertBefore adds the comment at document level, outside the configuration
                // element.
                xmlDoc.InsertBefore(siteCreationComment, webConfigNode);
            }

            if (File.Exists(saveToPath))
            {
                File.Delete(saveToPath);
            }

            xmlDoc.Save(saveToPath);
        }

        public void LoadAPIConfig(string saveToPath, bool ssl, string versionNumber)
        {
            string version61 = "6.1";
            string version62 = "6.2";
            string version6203 = "6.2.0.3";
            string version63 = "6.3";
            string version64 = "6.4";
            string userName = WindowsIdentity.GetCurrent().Name;
            DateTime currentTime = System.DateTime.Now;
            string now = currentTime.ToString();
            string creationDate = Convert.ToDateTime(now).ToString("yyyy-MM-dd HH:mm:ss");
            SslSsoHandler handler = new SslSsoHandler();
            XmlDocument xmlDoc = new XmlDocument();

            if (versionNumber == version61)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_1_api_webconfig);
            }

            if (versionNumber == version62)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_2_api_webconfig);
            }

            if (versionNumber == version6203)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_2_0_3_api_webconfig);
            }

            if (versionNumber == version63)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_3_api_webconfig);
            }

            if (versionNumber == version64)
            {
                xmlDoc.LoadXml(Properties.Resources.v6_4_api_webconfig);
            }

            XmlComment siteCreationComment;
            if (ssl == true)
            {
                handler.ssl_ApiHandler(xmlDoc, versionNumber);
            }
            else
            {
                XmlNode webConfigNode = xmlDoc.SelectSingleNode("//configuration");
                siteCreationComment = xmlDoc.CreateComment("  Created by Web.Config Editor v3.0 - " + creationDate + "   User: " + userName + "   Archer Version: " + versionNumber + "   Type: API   SSL: False  ");
                xmlDoc.InsertBefore(siteCreationComment, webConfigNode);
            }

            xmlDoc.Save(saveToPath);
        }

        /// <summary>
        /// Exactly one of the four edit branches runs, and the result is saved over the source
        /// file. The catch rethrows load errors unchanged, so a missing or malformed file reaches
        /// the caller and nothing is saved.
        /// </summary>
        public void editExistingWebConfig(string filePath, bool ssl, bool sso, bool hsts)
        {
            SslSsoHandler editor = new SslSsoHandler();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(filePath);
            }
            catch
            {
                throw;
            }

            if (ssl == true && sso == false)
            {
                editor.editExisting_toSslOnly(xmlDoc, hsts);
            }

            if (ssl == false && sso == true)
            {
                editor.editExisting_toSsoOnly(xmlDoc, hsts);
            }

            if (ssl == true && sso == true)
            {
                editor.editExisting_toSsoSsl(xmlDoc, hsts);
            }

            if (ssl == false && sso == false)
            {
                editor.editExisting_toClean(xmlDoc, hsts);
            }

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// API counterpart of editExistingWebConfig. It has no SSO or HSTS options, and load
        /// failures are passed on to the caller the same way.
        /// </summary>
        public void editExistingAPIWebConfig(string filePath, bool ssl)
        {
            SslSsoHandler editor = new SslSsoHandler();
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(filePath);
            }
            catch
            {
                throw;
            }

            if (ssl == true)
            {
                editor.editExistingApi_toSsl(xmlDoc);
            }
            else
            {
                editor.editExistingApi_toClean(xmlDoc);
            }

            xmlDoc.Save(filePath);
        }

        /// <summary>
        /// The copy sits in the same folder with the timestamp inserted before the extension, so
        /// Web.config becomes Web.&lt;yyyyMMddHHmmss&gt;.config.
        /// </summary>
        public void copyXmlDocument(string existingFile)
        {
            // This branch copies a missing file onto itself. Only the else branch produces a
            // backup.
            if (!File.Exists(existingFile))
                File.Copy(existingFile, existingFile);
            else
            {
                // The loop always breaks after one pass.
                while (true)
                {
                    var now = DateTime.Now.ToString("yyyyMMddHHmmss");
                    var backupFile = Path.Combine(Path.GetDirectoryName(existingFile), Path.GetFileNameWithoutExtension(existingFile) + "." + now + Path.GetExtension(existingFile));
                    // The stamp has one-second resolution, so two calls within the same second
                    // replace the earlier copy, and only the later one is kept.
                    if (!File.Exists(backupFile))
                    {
                        File.Copy(existingFile, backupFile);
                    }
                    else
                    {
                        File.Delete(backupFile);
                        File.Copy(existingFile, backupFile);
                    }
                    break;
                }
            }
        }
    }
}
