/*
 * Builds a plain-text status report from a loaded web.config XmlDocument by checking fixed XPath
 * locations. ReadExistingAPIConfig reports the metadata behavior and the SSL state of the
 * webHttpBinding and two named custom bindings. ReadExistingWebsiteConfig also reports
 * authentication, authorization, Windows SSO, client credential type and three response headers.
 * Each method runs its XPath queries first, then walks a fixed series of if/else chains that each
 * append one labelled line, and returns the joined text. Neither method changes the document and
 * the class holds no state, so calls can come in any order; ReadResultsViewModel decides which one
 * to call.
 */
namespace WebConfigEditor.UI.Desktop.Resources
{
    using System;
    using System.Xml;

    /// <summary>
    /// Holds no fields, so ReadResultsViewModel can create a new instance for each report.
    /// </summary>
    internal class ExistingConfigReader
    {
        /// <summary>
        /// Returns exactly five lines, or six when a metadata note is added: the type line, one
        /// DefaultServiceBehavior line, one webHttpBinding line, one binaryHttpBinding line and one
        /// binaryHttpBindingStreaming line. For example, httpsGetEnabled="false", one security
        /// element with mode="Transport" and an httpsTransport in both binary bindings gives SSL on
        /// every line.
        /// </summary>
        public string ReadExistingAPIConfig(XmlDocument webConfig)
        {

            XmlNode apiNode = webConfig.SelectSingleNode("/configuration/system.serviceModel/services/service[@name='ArcherTech.Web.WCF.ArcherRESTService']");
            // These four probes only look inside the behavior named DefaultServiceBehavior, and
            // XPath compares attribute text exactly. A value such as "False" matches none of them
            // and ends in Not detected.
            XmlNode httpGetFalse = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name=\"DefaultServiceBehavior\"]/serviceMetadata[@httpGetEnabled=\"false\"]");
            XmlNode httpsGetFalse = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name=\"DefaultServiceBehavior\"]/serviceMetadata[@httpsGetEnabled=\"false\"]");
            XmlNode httpGetTrue = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name=\"DefaultServiceBehavior\"]/serviceMetadata[@httpGetEnabled=\"true\"]");
            XmlNode httpsGetTrue = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior[@name=\"DefaultServiceBehavior\"]/serviceMetadata[@httpsGetEnabled=\"true\"]");
            // SelectSingleNode returns only the first security element in document order, so the
            // node count is checked again further down before this node's mode is used.
            XmlNode webHttpSslOn = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            // The binding name must match exactly. A binding with both an httpsTransport and an
            // httpTransport child reports SSL, because the https probe is tested first.
            XmlNode binaryHttpSslOn = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode binaryHttpSslOff = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode binaryHttpStreamSslOn = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode binaryHttpStreamSslOff = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode apiErrorNode = webConfig.SelectSingleNode("//configuration/location[@path=\".\"]/system.web/customErrors");

            string stringValue = null;

            // The report has no trailing newline, because every later line is appended with a
            // leading Environment.NewLine.
            string apiType = "Type:                                                                     API";
            stringValue = apiType;

            // The order of checks decides the result. An element with httpsGetEnabled="false" and
            // httpGetEnabled="true" reports SSL with no note, because the https probes come before
            // the http ones.
            if (httpsGetFalse != null)
            {
                string sslOnMetadata = "DefaultServiceBehavior...................................................SSL";
                stringValue += Environment.NewLine + sslOnMetadata;
            } 
            else if (httpGetFalse != null)
            {
                string sslOffMetadata = "DefaultServiceBehavior...................................................No SSL";
                stringValue += Environment.NewLine + sslOffMetadata;
            }
            else if (httpsGetTrue != null) 
            {
                // A true value still reports the transport, and a second note line is added, so
                // the report grows by one line.
                string sslOnMetadataCorrected = "DefaultServiceBehavior...................................................SSL*";
                string notes = "*NOTE* the value should be 'false' per ARCHER-44015";
                stringValue += Environment.NewLine + sslOnMetadataCorrected + Environment.NewLine + notes;
            }
            else if (httpGetTrue != null)
            {
                string sslOffMetadataCorrected = "DefaultServiceBehavior...................................................No SSL*";
                string notes = "*NOTE* the value should be 'false' per ARCHER-44015";
                stringValue += Environment.NewLine + sslOffMetadataCorrected + Environment.NewLine + notes;
            }
            else
            {
                // Reached when the behavior or its serviceMetadata is missing, or when both
                // attributes hold text other than exactly true or false.
                string metadata = "DefaultServiceBehavior...................................................Not detected";
                stringValue += Environment.NewLine + metadata;
            }

            // A security element under any webHttpBinding binding counts as SSL unless its mode
            // is None, which is also the mode when the attribute is missing.
            if (webHttpSslOn != null)
            {

                // Counts security elements across every webHttpBinding binding. With two or more,
                // only the note line is written and no SSL line appears, even if every element has
                // the same mode.
                XmlNodeList securityNodeList = webConfig.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
                int securityNodeCount = securityNodeList.Count;

                if (securityNodeCount > 1)
                {
                    string notes = "webHttpBinding *** NOTE *** too many <security> nodes";
                    stringValue += Environment.NewLine + notes;
                }

                else
                {
                    // Any value other than None counts as SSL here. For example,
                    // mode="TransportCredentialOnly" gives SSL in this report, but
                    // ReadExistingWebsiteConfig reports the same setting as Windows No SSL.
                    string secMode = webHttpSslOn.Attributes["mode"]?.Value ?? "None";
                    string rest_ssl = "webHttpBinding.................................................................SSL";
                    if (secMode == "None")
                    {
                        rest_ssl = "webHttpBinding.................................................................No SSL";
                    }
                    stringValue += Environment.NewLine + rest_ssl;
                }
            }
            else
            {
                // A missing security element reads as No SSL, not Not detected, unlike the custom
                // binding lines below.
                string rest_sslOff = "webHttpBinding.................................................................No SSL";
                stringValue += Environment.NewLine + rest_sslOff;
            }

            // binaryHttpBinding gets exactly one line: SSL if an httpsTransport exists, otherwise
            // No SSL if an httpTransport exists, otherwise Not detected.
            if (binaryHttpSslOn != null)
            {
                string binary_ssl = "binaryHttpBinding.............................................................SSL";
                stringValue += Environment.NewLine + binary_ssl;
            }
            else if (binaryHttpSslOff != null)
            {
                string binary_sslOff = "binaryHttpBinding.............................................................No SSL";
                stringValue += Environment.NewLine + binary_sslOff;
            }
            else
            {
                string binary_notFound = "binaryHttpBinding.............................................................Not detected";
                stringValue += Environment.NewLine + binary_notFound;
            }
 
            // Same three-way choice for the streaming binding, with the same precedence of https
            // over http.
            if (binaryHttpStreamSslOn != null)
            {
                string binaryStream_ssl = "binaryHttpBindingStreaming........................................SSL";
                stringValue += Environment.NewLine + binaryStream_ssl;
            } 
            else if (binaryHttpStreamSslOff != null)
            {
                string binaryStream_sslOff = "binaryHttpBindingStreaming........................................No SSL";
                stringValue += Environment.NewLine + binaryStream_sslOff;
            }
            else
            {
                string binaryStream_notFound = "binaryHttpBindingStreaming........................................Not detected";
                stringValue += Environment.NewLine + binaryStream_notFound;
            }

            return stringValue;
        }

        /// <summary>
        /// Returns exactly eleven lines, or twelve when a metadata note is added: type,
        /// Authentication, Authorization, Windows SSO, DefaultServiceBehavior, webHttpBinding, the
        /// two binary bindings and three header lines. Unlike the API reader, the metadata probes
        /// here accept a behavior of any name.
        /// </summary>
        public string ReadExistingWebsiteConfig(XmlDocument webConfig)
        {
            string stringValue = null;

            XmlNode apiNode = webConfig.SelectSingleNode("/configuration/system.serviceModel/services/service[@name='ArcherTech.Web.WCF.ArcherRESTService']");

            // metadataFound and the four attribute probes each search every behavior on their own,
            // so the true/false results can come from different behaviors in the same file.
            XmlNode metadataFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode metadataSearch = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode httpsGetFalse = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpsGetEnabled=\"false\"]");
            XmlNode httpsGetTrue = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpsGetEnabled=\"true\"]");
            XmlNode httpGetFalse = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpGetEnabled=\"false\"]");
            XmlNode httpGetTrue = webConfig.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpGetEnabled=\"true\"]");

            XmlNode securityFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            // The list and the single node use the same path, so the node is the list's first item
            // and the count tells whether it is the only one.
            XmlNodeList securityNodeList = webConfig.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            // This is the first transport under any security element. When only one security
            // element exists, which the count check requires before this node is used, the
            // transport is that element's child.
            XmlNode transportFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security/transport");

            XmlNode httpsTransportFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode httpTransportFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            // Windows is reported only when authenticationScheme is exactly "Negotiate". A missing
            // attribute or any other scheme reports Anonymous.
            XmlNode http_negMatch = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport [@authenticationScheme = \"Negotiate\"]");
            XmlNode https_negMatch = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport [@authenticationScheme = \"Negotiate\"]");
            
            // These two probes match an https or http transport with
            // transferMode="StreamedRequest" anywhere in the document, but the Negotiate probes
            // below only look inside binaryHttpBindingStreaming. So a StreamedRequest transport in
            // another binding, while binaryHttpBindingStreaming has no Negotiate, reports
            // Anonymous.
            XmlNode httpsTransportStream = webConfig.SelectSingleNode("//httpsTransport[@transferMode=\"StreamedRequest\"]");
            XmlNode httpTransportStream = webConfig.SelectSingleNode("//httpTransport[@transferMode=\"StreamedRequest\"]");
            XmlNode httpTransportStreamingNeg = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport[@authenticationScheme=\"Negotiate\"]");
            XmlNode httpsTransportStreamingNeg = webConfig.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport[@authenticationScheme=\"Negotiate\"]");

            // Only the presence of an add element with this exact header name is checked. The
            // header values are never read.
            XmlNode httpsHstsFound = webConfig.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"Strict-Transport-Security\"]");
            XmlNode httpsXContentSecurityFound = webConfig.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-Content-Security-Policy\"]");
            XmlNode httpsXContentTypeFound = webConfig.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-XSS-Protection\"]");

            // The allow element may sit under any location. If it exists, Authorization reports
            // Windows, otherwise Anonymous, and its attributes are not read.
            XmlNode system_WebNode = webConfig.SelectSingleNode("//configuration/location/system.web/authorization/allow");
            // Windows is tested before None, so if different locations set both modes, the report
            // shows Windows. Any other mode, such as Forms, gives Not detected.
            XmlNode authWinFound = webConfig.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"Windows\"]");
            XmlNode authAnonFound = webConfig.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"None\"]");

            // Windows SSO reports Windows only when some location has a path of exactly
            // "default.aspx". That location's contents are not inspected.
            XmlNode webSsoFound = webConfig.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");
            XmlNode spnFound = webConfig.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@name=\"1-HTTP-ConfigurationService\"]/identity/certificateReference");
            XmlNode clientCredNode = webConfig.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@name=\"1-HTTP-ConfigurationService\"]");

            XmlNode testHttpErrors = webConfig.SelectSingleNode("//configuration/location/system.web/customErrors");

            string siteType = "Type:                                                         Website";
            stringValue = siteType;

            if (authWinFound != null)
            {
                string authType = authWinFound.Attributes["mode"].Value;
                string websiteAuthWin = "Authentication.....................................................Windows";
                stringValue += Environment.NewLine + websiteAuthWin;
            }
            else if (authAnonFound != null)
            {
                string websiteAuthAnon = "Authentication.....................................................Anonymous";
                stringValue += Environment.NewLine + websiteAuthAnon;
            }
            else
            {
                string authNotFound = "Authentication.....................................................Not detected";
                stringValue += Environment.NewLine + authNotFound;
            }

          if (system_WebNode != null)
            {
                string websiteAuthWin = "Authorization.......................................................Windows";
                stringValue += Environment.NewLine + websiteAuthWin;
            }
            else
            {
                string websiteAuthAnon = "Authorization.......................................................Anonymous";
                stringValue += Environment.NewLine + websiteAuthAnon;
            }

            if (webSsoFound != null)
            {
                string websiteSsoWin = "Windows SSO......................................................Windows";
                stringValue += Environment.NewLine + websiteSsoWin;
            }
            else
            {
                string websiteSsoAnon = "Windows SSO......................................................Anonymous";
                stringValue += Environment.NewLine + websiteSsoAnon;
            }

            // As in the API reader, the first match gives the one DefaultServiceBehavior line, so
            // httpsGetEnabled wins over httpGetEnabled.
            if (metadataFound != null)
            {
                if (httpsGetFalse != null)
                {
                   string httpsMetadataOn = "DefaultServiceBehavior....................................SSL";
                   stringValue += Environment.NewLine + httpsMetadataOn;
                }
                else if (httpsGetTrue != null)
                {
                   string httpsMetadataOn = "DefaultServiceBehavior....................................SSL*";
                   string notes = "*NOTE* the value should be 'false' per ARCHER-44015";
                   stringValue += Environment.NewLine + httpsMetadataOn + Environment.NewLine + notes;
                }
                else if (httpGetFalse != null)
                {
                    string httpMetadataOff = "DefaultServiceBehavior....................................No SSL";
                    stringValue += Environment.NewLine + httpMetadataOff;
                }
                else if (httpGetTrue != null)
                {
                    string httpMetadataOff = "DefaultServiceBehavior....................................No SSL*";
                    string notes = "*NOTE* the value should be 'false' per ARCHER-44015";
                    stringValue += Environment.NewLine + httpMetadataOff + Environment.NewLine + notes;
                }
                else
                {
                    // Reached when serviceMetadata exists but no behavior has either attribute set
                    // to exactly true or false.
                    string metadataNotFound = "DefaultServiceBehavior......................................Not detected";
                    stringValue += Environment.NewLine + metadataNotFound;
                }
            }
            else
            {
                string metadataNotFound = "DefaultServiceBehavior......................................Not detected";
                stringValue += Environment.NewLine + metadataNotFound;
            }

            if (securityFound != null)
            {
                // As in the API reader, two or more security elements give only the note line, and
                // mode and credential type are not read.
                int securityNodeCount = securityNodeList.Count;

                if (securityNodeCount > 1)
                {
                    string notes = "webHttpBinding *** NOTE *** too many <security> nodes";
                    stringValue += Environment.NewLine + notes;
                }

                else
                {
                    // A missing mode is None, the default.
                    string secMode = securityFound.Attributes["mode"]?.Value ?? "None";

                    // mode="Transport" with <transport clientCredentialType="Windows"/> gives
                    // Windows SSL. mode="Transport" with no transport child gives Anonymous SSL.
                    if (secMode == "Transport")
                    {
                        if (transportFound != null)
                        {
                            // Any value other than Windows, or none, is reported as Unknown.
                            string clientCredType = transportFound.Attributes["clientCredentialType"]?.Value;

                            if (clientCredType == "Windows")
                            {
                                string rest_sslWin = "webHttpBinding..................................................Windows SSL";
                                stringValue += Environment.NewLine + rest_sslWin;
                            }
                            else
                            {
                                string rest_sslUnknown = "webHttpBinding..................................................Unknown";
                                stringValue += Environment.NewLine + rest_sslUnknown;
                            }

                        }
                        else
                        {
                            string rest_sslAnon = "webHttpBinding..................................................Anonymous SSL";
                            stringValue += Environment.NewLine + rest_sslAnon;
                        }

                    }
                    else if (secMode == "TransportCredentialOnly")
                    {
                        // The credential type is not read in this branch; TransportCredentialOnly
                        // is always reported as Windows No SSL.
                        string rest_sslOffWin = "webHttpBinding..................................................Windows No SSL";
                        stringValue += Environment.NewLine + rest_sslOffWin;
                    }
                    else if (secMode == "None")
                    {
                        string rest_sslOffAnon = "webHttpBinding..................................................Anonymous No SSL";
                        stringValue += Environment.NewLine + rest_sslOffAnon;
                    }
                    else
                    {
                        // Any other text, such as a differently cased mode, is reported as Unknown
                        // rather than guessed.
                        string rest_sslUnknown = "webHttpBinding..................................................Unknown";
                        stringValue += Environment.NewLine + rest_sslUnknown;
                    }
                }

            }
            else
            {
                // No security element reports the same text as an explicit mode of None.
                string rest_sslNotFound = "webHttpBinding..................................................Anonymous No SSL";
                stringValue += Environment.NewLine + rest_sslNotFound;
            }

            // An httpsTransport takes precedence over an httpTransport, and in each case Negotiate
            // decides between Windows and Anonymous.
            if (httpsTransportFound != null)
            {
                if (https_negMatch != null)
                {
                    string binary_sslWIN = "binaryHttpBinding.............................................Windows SSL";
                    stringValue += Environment.NewLine + binary_sslWIN;
                }
                else
                {
                    string binary_sslANON = "binaryHttpBinding..............................................Anonymous SSL";
                    stringValue += Environment.NewLine + binary_sslANON;
                }

            }
            else if (httpTransportFound != null)
            {
                if (http_negMatch != null)
                {
                    string binary_sslWIN = "binaryHttpBinding.............................................Windows No SSL";
                    stringValue += Environment.NewLine + binary_sslWIN;
                }
                else
                {
                    string binary_sslANON = "binaryHttpBinding..............................................Anonymous No SSL";
                    stringValue += Environment.NewLine + binary_sslANON;
                }
            }
            else
            {
                string binary_sslNotFound = "binaryHttpBinding...............................................Not detected";
                stringValue += Environment.NewLine + binary_sslNotFound;
            }

            if (httpsTransportStream != null)
            {
                if (httpsTransportStreamingNeg != null)
                {
                    string binaryStream_sslWin = "binaryHttpBindingStreaming.........................Windows SSL";
                    stringValue += Environment.NewLine + binaryStream_sslWin;
                }
                else
                {
                    string binaryStream_sslAnon = "binaryHttpBindingStreaming.........................Anonymous SSL";
                    stringValue += Environment.NewLine + binaryStream_sslAnon;
                }

            }
            else if (httpTransportStream != null)
            {
                if (httpTransportStreamingNeg != null)
                {
                    string binaryStream_sslWin = "binaryHttpBindingStreaming.........................Windows No SSL";
                    stringValue += Environment.NewLine + binaryStream_sslWin;
                }
                else
                {
                    string binaryStream_sslAnon = "binaryHttpBindingStreaming.........................Anonymous No SSL";
                    stringValue += Environment.NewLine + binaryStream_sslAnon;
                }
            }
            else
            {
                string binaryStream_sslNotFound = "binaryHttpBindingStreaming...........................Not detected";
                stringValue += Environment.NewLine + binaryStream_sslNotFound;
            }

            // All three header lines use the same HSTS and No HSTS wording and reflect only
            // whether the header element exists.
            if (httpsHstsFound != null)
            {
                string hstsFound = "Strict-Transport-Security..................................HSTS";
                stringValue += Environment.NewLine + hstsFound;
            }
            else
            {
                string hstsNf = "Strict-Transport-Security..................................No HSTS";
                stringValue += Environment.NewLine + hstsNf;
            }

            if (httpsXContentSecurityFound != null)
            {
                string hstsXContSec = "X-Content-Security-Policy...............................HSTS";
                stringValue += Environment.NewLine + hstsXContSec;
            }
            else
            {
                string hstsXConNf = "X-Content-Security-Policy...............................No HSTS";
                stringValue += Environment.NewLine + hstsXConNf;
            }

            if (httpsXContentTypeFound != null)
            {
                string hstsXCont = "X-XSS-Protection................................................HSTS";
                stringValue += Environment.NewLine + hstsXCont;
            }
            else
            {
                string hstsXContNf = "X-XSS-Protection................................................No HSTS";
                stringValue += Environment.NewLine + hstsXContNf;
            }

            return stringValue;
        }
    }
}
