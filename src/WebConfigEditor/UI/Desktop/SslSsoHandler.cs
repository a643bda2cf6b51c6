/*
 * Switches a web.config held in an XmlDocument between plain HTTP, SSL transport security, Windows
 * single sign-on and the two together, and adds or strips a set of security response headers. Each
 * public method looks up the nodes it needs by XPath and stamps a comment with the local time, the
 * Windows account and the chosen mode just above the root element. It then removes elements and
 * rebuilds them with new attributes. The four handlers that take a version string write fixed
 * transport sizes, while the six edit methods read the sizes already present and carry them over.
 * No state lives outside the document argument, and every change stays in memory on that document.
 */
using System;
using System.Xml;
using System.Security.Principal;

namespace WebConfigEditor.UI.Desktop {
    /// <summary>
    /// Holds no fields, so calls share nothing but the XmlDocument passed in, and one instance can
    /// be reused for any number of calls; the two header methods are public and are also called
    /// from the mode methods.
    /// </summary>
    class SslSsoHandler {
        /// <summary>
        /// Turns an API config into its HTTPS form. node3, node4, node10 and node11 are used
        /// without a null check, so the behavior element, the first webHttpBinding binding, the
        /// streaming custom binding and a StreamedRequest httpTransport must all be present, or the
        /// call throws after earlier edits have already been made.
        /// </summary>
        public void ssl_ApiHandler(XmlDocument configFile, string versionNumber) {
            XmlNode node1 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            // Used only as the insertion anchor for the new serviceMetadata; when no serviceDebug
            // has httpHelpPageEnabled="true" it is null, and InsertBefore then appends the element
            // as the last child instead.
            XmlNode node2 = configFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            // Matches only a transport whose size is exactly 1024000000 bytes (1024000000 /
            // 1048576 = about 976.6 MiB); any other size leaves node5 null, the node5 block is
            // skipped and that transport stays plain HTTP.
            XmlNode node5 = configFile.SelectSingleNode("//httpTransport[@maxReceivedMessageSize=\"1024000000\"]");
            XmlNode node6 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding");
            XmlNode node8 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            // The streaming custom binding, found by its name attribute; it is the parent that
            // node11 is removed from and that the replacement is appended to.
            XmlNode node10 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            // Searches the whole document for the first httpTransport with transferMode
            // StreamedRequest; the later RemoveChild call needs this node to be a direct child of
            // node10.
            XmlNode node11 = configFile.SelectSingleNode("//httpTransport[@transferMode=\"StreamedRequest\"]");
            XmlNode node12 = configFile.SelectSingleNode("//configuration/location/system.web/webServices");
            XmlNode node13 = configFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node14 = configFile.SelectSingleNode("//configuration");

            XmlComment comments;

            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            // The time is written as a culture-dependent string and parsed back with the same
            // culture, which drops fractional seconds; the fixed format then gives year-month-day
            // with a 24-hour clock, so 2:05:09 PM becomes 14:05:09.
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            // The comparisons are exact and case-sensitive, and at most one of the four can match;
            // any other string, null included, gets no header comment, but the rest of the method
            // still runs.
            if (versionNumber == "6.1") {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                "   User: " + windowsUserID + "   Archer Version: 6.1" +
                "   Type: API   SSL: True  ");

                // node14 is the root element, so the comment lands at document level directly
                // above the opening configuration tag; each call adds one more such comment, so
                // repeated runs stack them.
                configFile.InsertBefore(comments, node14);
            }

            if (versionNumber == "6.2") {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                "   User: " + windowsUserID + "   Archer Version: 6.2" +
                "   Type: API   SSL: True  ");

                configFile.InsertBefore(comments, node14);
            }

            if (versionNumber == "6.2.0.3") {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                "   User: " + windowsUserID + "   Archer Version: 6.2.0.3" +
                "   Type: API   SSL: True  ");

                configFile.InsertBefore(comments, node14);
            }

            if (versionNumber == "6.3") {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                "   User: " + windowsUserID + "   Archer Version: 6.3" +
                "   Type: API   SSL: True  ");

                configFile.InsertBefore(comments, node14);
            }


            // The existing serviceMetadata is dropped as a whole, so any attribute it held other
            // than the one rebuilt here is not kept.
            if (node1 != null) { //get rid of the http section in service metadata and put in a https section
                node3.RemoveChild(node1);
                XmlElement serviceMetadata = configFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                // Inserting before the serviceDebug element keeps serviceMetadata ahead of it in
                // the behavior; this runs only when a serviceMetadata was found, so a behavior
                // that had none still has none afterwards.
                node3.InsertBefore(serviceMetadata, node2);
            };

            XmlElement security = configFile.CreateElement("security");
            // Transport mode makes the webHttpBinding require HTTPS; the element is appended as
            // the last child of the first webHttpBinding binding without looking for an existing
            // security child, whereas the edit methods clear every security element first.
            security.SetAttribute("mode", "Transport");
            node4.AppendChild(security);

            // The plain transport is replaced only when its size matched exactly; node6 is the
            // first customBinding binding, and the removal requires node5 to be its direct child.
            if (node5 != null) {
                node6.RemoveChild(node5);
                XmlElement transport = configFile.CreateElement("httpsTransport");
                // Both size limits are written as the fixed 1024000000 rather than read from the
                // removed element, and no other attribute of the old element carries over.
                transport.SetAttribute("maxReceivedMessageSize", "1024000000");
                transport.SetAttribute("maxBufferSize", "1024000000");

                node6.InsertBefore(transport, node8);
            }

            // Unconditional, unlike the replacement above: a config without a StreamedRequest
            // httpTransport inside the streaming binding makes the method throw here.
            node10.RemoveChild(node11);

            XmlElement transport2 = configFile.CreateElement("httpsTransport");
            // The streamed mode is restated because the element is built from scratch; without it
            // the replacement would fall back to WCF's default buffered transfer mode.
            transport2.SetAttribute("transferMode", "StreamedRequest");
            transport2.SetAttribute("maxReceivedMessageSize", "1024000000");
            transport2.SetAttribute("maxBufferSize", "1024000000");

            // Appended, so it becomes the last child of the streaming binding, after whatever
            // encoding element that binding holds.
            node10.AppendChild(transport2);
        }

        /// <summary>
        /// Converts a freshly generated website config to SSL without single sign-on. The
        /// serviceMetadata with httpGetEnabled="false", the behavior, the first webHttpBinding
        /// binding, the binaryHttpBinding httpTransport and the streaming binding with its
        /// httpTransport are all used without null checks, so each must be present.
        /// </summary>
        public void ssl_OnlyHandler(XmlDocument configFile, bool hsts, string versionNumber) {
            // The attribute test is exact: a serviceMetadata whose httpGetEnabled is "true" or
            // absent does not match, which leaves node1 null for the unconditional removal below.
            XmlNode node1 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpGetEnabled=\"false\"]");
            XmlNode node1ssl = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata[@httpsGetEnabled=\"false\"]");
            XmlNode node2 = configFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node9 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            // node5 is binaryHttpBinding's transport, while node6 is whichever customBinding
            // binding comes first; removing node5 from node6 works only when binaryHttpBinding is
            // listed first among the custom bindings.
            XmlNode node5 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node6 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding");
            XmlNode node7 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            XmlNode node9a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node10 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node12 = configFile.SelectSingleNode("//configuration/location/system.web/webServices");
            XmlNode node13 = configFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node14 = configFile.SelectSingleNode("//configuration");

            XmlComment comments;

            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            // With hsts set, the security headers are written before the stamp is inserted; the
            // order has no effect because hstsAdd_Handler only touches system.webServer. The
            // version string goes into the comment as given and is not checked against known
            // values.
            if (hsts) {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                 "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                "   Type: Website   SSO: False   SSL: True   HSTS: True  ");
                hstsAdd_Handler(configFile); //add in HSTS header nodes & values
            }

            else {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                 "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                "   Type: Website   SSO: False   SSL: True   HSTS: False  ");
            }
            // Places the stamp at document level above the root element, as the other methods in
            // this class do.
            configFile.InsertBefore(comments, node14);

            // Removes the metadata element found by the exact match above; a config already
            // switched to httpsGetEnabled has no such element, so a second run of this handler on
            // the same document throws here.
            node3.RemoveChild(node1);

            //get rid of the http section in service metadata and put in a https section
            XmlElement serviceMetadata2 = configFile.CreateElement("serviceMetadata");
            serviceMetadata2.SetAttribute("httpsGetEnabled", "false");
            // The serviceDebug element with the help page enabled is the anchor; without one, the
            // metadata element goes last in the behavior.
            node3.InsertBefore(serviceMetadata2, node2);

            XmlElement security = configFile.CreateElement("security");
            security.SetAttribute("mode", "Transport");
            // The same unconditional append as in the API handler: Transport mode on the first
            // webHttpBinding binding, placed after any security child it already has.
            node4.AppendChild(security);

            // Drops binaryHttpBinding's plain transport; the replacement below keeps the fixed
            // sizes but no other attribute the old element carried.
            node6.RemoveChild(node5);

            XmlElement transport2 = configFile.CreateElement("httpsTransport");
            transport2.SetAttribute("maxReceivedMessageSize", "1024000000");
            transport2.SetAttribute("maxBufferSize", "1024000000");
            // The new https transport has no transferMode, which marks it as the non-streaming
            // one; when node7 is null, InsertBefore appends it as the last child of node6.
            node6.InsertBefore(transport2, node7);

            // node10 and node9 select the same streaming transport and node9a is its parent
            // binding, so this removal succeeds whenever the streaming binding holds an
            // httpTransport and throws otherwise.
            node9a.RemoveChild(node10);

            XmlElement transport3 = configFile.CreateElement("httpsTransport");
            transport3.SetAttribute("transferMode", "StreamedRequest");
            transport3.SetAttribute("maxReceivedMessageSize", "1024000000");
            transport3.SetAttribute("maxBufferSize", "1024000000");
            // Appending puts the streamed https transport last in the streaming binding, with
            // StreamedRequest restated because the element is new.
            node9a.AppendChild(transport3);
        }

        /// <summary>
        /// Adds Windows single sign-on to a freshly generated website config without SSL. Unlike
        /// the SSL handlers, most steps first check whether the setting is already present and add
        /// only what is missing, so authentication, authorization, binding security and the
        /// protected location are each written at most once per call.
        /// </summary>
        public void sso_OnlyHandler(XmlDocument configFile, bool hsts, string versionNumber) {
            // The authentication element with mode None, which the Windows one replaces; it is
            // used only when no Windows authentication exists yet.
            XmlNode node1 = configFile.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"None\"]");
            XmlNode node2 = configFile.SelectSingleNode("//configuration/location/system.web/trace");
            XmlNode node7 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding/binaryMessageEncoding");
            XmlNode node7a = configFile.SelectSingleNode("//configuration/system.serviceModel");
            XmlNode node8 = configFile.SelectSingleNode("//configuration");
            XmlNode node13 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");

            XmlNode node3a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node6 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node6a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node12 = configFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node13ais = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            // When present, the config already uses Windows authentication and the swap below is
            // skipped, so running the handler again leaves authentication alone.
            XmlNode node13a = configFile.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"Windows\"]");
            XmlNode node16 = configFile.SelectSingleNode("//configuration/location/system.web/authorization");
            // The first StreamedRequest httpTransport anywhere in the document; when found, it
            // must be a child of node6a for the removal further down.
            XmlNode node4 = configFile.SelectSingleNode("//httpTransport[@transferMode=\"StreamedRequest\"]");
            XmlNode node17 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            // The location element guarding default.aspx; null means it has to be built at the
            // end.
            XmlNode node14 = configFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");

            XmlComment comments;

            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            // The stamp records SSO on and SSL off; when the flag is false this handler leaves any
            // existing headers in place, unlike the edit methods, which remove them.
            if (hsts) {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                               "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                                "   Type: Website   SSO: True   SSL: False   HSTS: True  ");
                hstsAdd_Handler(configFile); //add in HSTS header nodes & values
            }
            else {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                               "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                                "   Type: Website   SSO: True   SSL: False   HSTS: False  ");
            }

            // node8 is the root element, so the stamp goes directly above it.
            configFile.InsertBefore(comments, node8);

            // When Windows authentication is missing, the mode None element must exist because it
            // is removed without a check; a system.web holding neither element makes the call
            // throw.
            if (node13a == null) {
                node12.RemoveChild(node1);

                XmlElement authentication2 = configFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                // Anchoring on trace keeps authentication ahead of it, and with no trace the
                // element is appended. For example, a system.web holding [authentication None,
                // trace] ends as [authentication Windows, authorization, trace] once the next
                // block also runs.
                node12.InsertBefore(authentication2, node2);
            };

            // An existing authorization element is left alone whatever it allows or denies; one is
            // created only when none exists.
            if (node16 == null) {
                XmlElement authorization = configFile.CreateElement("authorization");
                XmlElement allow = configFile.CreateElement("allow");
                // users="*" admits every user at this level; anonymous users are turned away
                // separately by the deny rule built for the default.aspx location at the end.
                allow.SetAttribute("users", "*");
                authorization.AppendChild(allow);
                node12.InsertBefore(authorization, node2);
            }

            // Skipped when the binding already has a security element of any mode, so an existing
            // setting is kept as it is.
            if (node13ais == null) {
                XmlElement security = configFile.CreateElement("security");

                XmlElement transport34 = configFile.CreateElement("transport");
                // TransportCredentialOnly carries Windows credentials at the transport level over
                // plain HTTP without requiring HTTPS, which matches the SSL-off stamp.
                security.SetAttribute("mode", "TransportCredentialOnly");
                transport34.SetAttribute("clientCredentialType", "Windows");
                security.AppendChild(transport34);

                node13.AppendChild(security);
            }

            // node3a and node17 come from the same XPath, so the check and the removal always
            // refer to the same transport of binaryHttpBinding, node6.
            if (node3a != null) {
                node6.RemoveChild(node17);

                XmlElement transport3 = configFile.CreateElement("httpTransport");
                transport3.SetAttribute("maxReceivedMessageSize", "1024000000");
                transport3.SetAttribute("maxBufferSize", "1024000000");
                // Negotiate lets the transport use Kerberos or NTLM for Windows sign-on; the sizes
                // are fixed and are not copied from the removed element.
                transport3.SetAttribute("authenticationScheme", "Negotiate");

                // node7 is the first binaryMessageEncoding found under any custom binding; when it
                // is null, InsertAfter places the transport as the first child of node6.
                node6.InsertAfter(transport3, node7);
            }

            // node4 may sit in any binding, but it is removed from node6a, the streaming binding,
            // so the StreamedRequest transport has to belong to that binding.
            if (node4 != null) {
                node6a.RemoveChild(node4);

                XmlElement transport2 = configFile.CreateElement("httpTransport");
                transport2.SetAttribute("transferMode", "StreamedRequest");
                transport2.SetAttribute("maxReceivedMessageSize", "1024000000");
                transport2.SetAttribute("maxBufferSize", "1024000000");
                // The replacement keeps StreamedRequest and the fixed sizes, adds Negotiate, and
                // goes last in the streaming binding.
                transport2.SetAttribute("authenticationScheme", "Negotiate");

                node6a.AppendChild(transport2);
            }

            // The location is built only when none exists for default.aspx; an existing one is
            // kept with whatever rules it has.
            if (node14 == null) {
                XmlElement location = configFile.CreateElement("location");
                XmlElement systemWeb = configFile.CreateElement("system.web");
                XmlElement authorization = configFile.CreateElement("authorization");
                XmlElement deny = configFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                // users="?" stands for anonymous users, so this location denies them while the
                // site-wide rule allows everyone, which forces a Windows sign-in for default.aspx.
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                // The new location goes directly after system.serviceModel inside configuration;
                // if node7a were null, InsertAfter would put it first instead.
                node8.InsertAfter(location, node7a);
            }
        }

        /// <summary>
        /// Configures a freshly generated website config for both SSL and Windows single sign-on.
        /// Metadata, the binaryHttpBinding transport and the streaming transport are replaced
        /// unconditionally. Authentication, authorization, binding security and the default.aspx
        /// location are added only when absent.
        /// </summary>
        public void sslSso_Handler(XmlDocument configFile, bool hsts, string versionNumber) {
            // The spaces around the predicate and the equals sign are allowed by XPath and select
            // the same nodes as the compact form used elsewhere.
            XmlNode node1 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata [@httpGetEnabled = \"false\"]");
            XmlNode node2 = configFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = configFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node15 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node15a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node17 = configFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node18 = configFile.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"None\"]");
            XmlNode node18a = configFile.SelectSingleNode("//configuration/location/system.web/trace");
            XmlNode node21 = configFile.SelectSingleNode("//configuration/system.serviceModel");
            XmlNode node22a = configFile.SelectSingleNode("//configuration");
            XmlNode node6 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            XmlNode node12 = configFile.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"Windows\"]");
            XmlNode node13 = configFile.SelectSingleNode("//configuration/location/system.web/authorization");
            XmlNode node19 = configFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");
            XmlNode node3a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node17a = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node21b = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding");
            XmlNode node3b = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node7 = configFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");

            XmlComment comments;

            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            if (hsts) {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                               "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                                "   Type: Website   SSO: True   SSL: True   HSTS: True  ");
                hstsAdd_Handler(configFile); //add in HSTS header nodes & values
            }

            else {
                comments = configFile.CreateComment("  Created by Web.Config Editor v3.0 - " + localTime +
                               "   User: " + windowsUserID + "   Version Number: " + versionNumber +
                                "   Type: Website   SSO: True   SSL: True   HSTS: False  ");
            }

            // node22a is the root element, so the stamp sits above it at document level.
            configFile.InsertBefore(comments, node22a);

            // Requires a serviceMetadata with httpGetEnabled="false"; a behavior already holding
            // httpsGetEnabled leaves node1 null, and the call throws here.
            node3.RemoveChild(node1);

            XmlElement serviceMetadata = configFile.CreateElement("serviceMetadata");
            serviceMetadata.SetAttribute("httpsGetEnabled", "false");
            node3.InsertBefore(serviceMetadata, node2);

            // node21b is the first custom binding and node3b is binaryHttpBinding's transport, so
            // this removal needs binaryHttpBinding to be listed first among the custom bindings.
            node21b.RemoveChild(node3b);

            XmlElement transport2 = configFile.CreateElement("httpsTransport");
            transport2.SetAttribute("maxReceivedMessageSize", "1024000000");
            transport2.SetAttribute("maxBufferSize", "1024000000");
            // The https transport carries Negotiate, so Windows sign-on runs over HTTPS; the sizes
            // are the same fixed values that all four new-config handlers write.
            transport2.SetAttribute("authenticationScheme", "Negotiate");
            // When node7 is null, InsertBefore appends the transport at the end of node21b.
            node21b.InsertBefore(transport2, node7);

            //this section checks for the sso settings
            //if settings not found, put in
            if (node12 == null) {
                // Runs only when no Windows authentication exists, and the mode None element must
                // then be present or the removal throws; the new element is anchored on trace so
                // that it stays ahead of it.
                node17.RemoveChild(node18);
                XmlElement authentication2 = configFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                node17.InsertBefore(authentication2, node18a);
            };

            // Created only when system.web has no authorization element; it is placed before trace
            // and therefore after the authentication inserted just above.
            if (node13 == null) {
                XmlElement authorization2 = configFile.CreateElement("authorization");
                XmlElement allow2 = configFile.CreateElement("allow");
                allow2.SetAttribute("users", "*");
                authorization2.AppendChild(allow2);
                node17.InsertBefore(authorization2, node18a);
            }

            // Skipped when any security element already exists, so in that case its mode is not
            // forced to Transport.
            if (node6 == null) {
                XmlElement security = configFile.CreateElement("security");

                XmlElement transport34 = configFile.CreateElement("transport");
                // Transport mode with a Windows client credential means HTTPS plus Windows
                // authentication on the webHttpBinding, the pairing for SSL with SSO.
                security.SetAttribute("mode", "Transport");
                transport34.SetAttribute("clientCredentialType", "Windows");
                security.AppendChild(transport34);
                node4.AppendChild(security);
            }

            // Unconditional: the streaming binding must already hold an httpTransport child.
            node15.RemoveChild(node15a);
            XmlElement transport33 = configFile.CreateElement("httpsTransport");
            transport33.SetAttribute("transferMode", "StreamedRequest");
            transport33.SetAttribute("maxReceivedMessageSize", "1024000000");
            transport33.SetAttribute("maxBufferSize", "1024000000");
            // The streamed transport keeps StreamedRequest and the fixed sizes, gains Negotiate,
            // and is appended last in the streaming binding.
            transport33.SetAttribute("authenticationScheme", "Negotiate");
            node15.AppendChild(transport33);

            //if the section does not exist either way, create it
            if (node19 == null) {
                // Built only when no default.aspx location exists; the nested elements are
                // assembled from the inside out and inserted as one subtree after
                // system.serviceModel.
                XmlElement location = configFile.CreateElement("location");
                XmlElement systemWeb = configFile.CreateElement("system.web");
                XmlElement authorization = configFile.CreateElement("authorization");
                XmlElement deny = configFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                node22a.InsertAfter(location, node21);
            };
        }

        /// <summary>
        /// Adds three response headers under system.webServer/httpProtocol/customHeaders. Each
        /// header is checked on its own by its name attribute and added only when missing, so
        /// repeated calls create no duplicates and an existing entry keeps its current value. node1
        /// is used without a check, so customHeaders must exist whenever a header has to be added.
        /// </summary>
        public void hstsAdd_Handler(XmlDocument configFile) {
            // The first customHeaders element; every new add entry is appended to it.
            XmlNode node1 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders");
            XmlNode node2 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"Strict-Transport-Security\"]");
            XmlNode node3 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-Content-Security-Policy\"]");
            XmlNode node4 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-XSS-Protection\"]");

            if (node2 == null) {//if the setting are not found, create them

                XmlElement header = configFile.CreateElement("add");
                header.SetAttribute("name", "Strict-Transport-Security");
                // max-age is given in seconds: 31536000 / 86400 = 365 days. includeSubDomains
                // extends the rule to every subdomain of the host.
                header.SetAttribute("value", "max-age=31536000; includeSubDomains");

                node1.AppendChild(header);
            }

            if (node3 == null) {//if the setting are not found, create them

                XmlElement header = configFile.CreateElement("add");
                header.SetAttribute("name", "X-Content-Security-Policy");
                // default-src 'self' limits content sources to the page's own origin.
                header.SetAttribute("value", "default-src 'self';");

                node1.AppendChild(header);
            }

            if (node4 == null) {//if the setting are not found, create them

                XmlElement header = configFile.CreateElement("add");
                header.SetAttribute("name", "X-XSS-Protection");
                // The value turns the browser filter on in block mode, so a detected script
                // injection stops the page from rendering instead of being cleaned out.
                header.SetAttribute("value", "1; mode=block");

                node1.AppendChild(header);
            }
        }

        /// <summary>
        /// Reverses hstsAdd_Handler: it deletes each of the three named add entries that is present
        /// and leaves everything else in customHeaders, other headers included, as it was. An
        /// absent header is skipped, so calling this on a config that never had the headers changes
        /// nothing.
        /// </summary>
        public void hstsRemove_Handler(XmlDocument configFile) {
            XmlNode node1 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders");
            XmlNode node2 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"Strict-Transport-Security\"]");
            XmlNode node3 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-Content-Security-Policy\"]");
            XmlNode node4 = configFile.SelectSingleNode("//configuration/system.webServer/httpProtocol/customHeaders/add [@name = \"X-XSS-Protection\"]");

            // node1 is touched only when a header was found, and a found header implies a
            // customHeaders element exists, so a config without customHeaders passes through
            // without error.
            if (node2 != null) {
                node1.RemoveChild(node2);
            }
            if (node3 != null) {
                node1.RemoveChild(node3);
            }
            if (node4 != null) {
                node1.RemoveChild(node4);
            }
        }

        /// <summary>
        /// Edits an existing API config to SSL. Unlike ssl_ApiHandler, it tolerates a missing
        /// serviceMetadata and missing transports, and it clears every webHttpBinding security
        /// element before adding one. It also copies the size values from each replaced transport
        /// instead of writing fixed ones. The response headers are not touched.
        /// </summary>
        public void editExistingApi_toSsl(XmlDocument existingAPIConfigFile) {

            // The first serviceMetadata of any kind, so it is replaced whatever mode it was in.
            XmlNode node1 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node2 = existingAPIConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node10 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node10a = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node9a = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node11 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding");
            XmlNode node8 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            // node10b and node22 select the same streaming binding; node22 is the one used for the
            // removal and insertion below.
            XmlNode node10b = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node14 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node15 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node16 = existingAPIConfigFile.SelectSingleNode("//configuration/location/system.web/webServices");
            XmlNode node17 = existingAPIConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node18 = existingAPIConfigFile.SelectSingleNode("//configuration");
            XmlNode node20 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]");
            // Anchor for the new transport; when binaryHttpBinding has no encoding element,
            // InsertAfter with null puts the transport first.
            XmlNode node21 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]/binaryMessageEncoding");
            XmlNode node22 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node23 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]/binaryMessageEncoding");
            XmlNode node30 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            XmlNode node31 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node34 = existingAPIConfigFile.SelectSingleNode("//configuration/system.webServer/modules/remove [@name=\"WorkpointUrlRewrite\"]");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            // The Updated stamp has no version field because the edit methods take no version
            // string.
            XmlComment comments = existingAPIConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                            "   User: " + windowsUserID + "   Type: API   SSL: True  ");

            // node18 is the root element.
            existingAPIConfigFile.InsertBefore(comments, node18);


            if (node1 != null) { //get rid of the http section in service metadata and put in a https section
                node3.RemoveChild(node1);

                XmlElement serviceMetadata = existingAPIConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            }
            else { //if there is no section present create it
                // Builds the same element as the branch above, so either way the behavior ends
                // with a new serviceMetadata set to httpsGetEnabled="false" in front of
                // serviceDebug.
                XmlElement serviceMetadata = existingAPIConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            };

            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingAPIConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            // The count is read once and the loop indexes from the last match down to the first;
            // with no matches the count is 0 and the body never runs.
            int nodeCount = nodeListFull.Count; //establish a count value

            // Each security element is detached from its own parent, so matches in every
            // webHttpBinding binding are cleared, not only those in the first one.
            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            //continue adding in the ssl section into the webhttpbinding element
            XmlElement security = existingAPIConfigFile.CreateElement("security");
            security.SetAttribute("mode", "Transport");
            // Only the first webHttpBinding binding receives the new element, so after the
            // clearing above, any further bindings are left with no security element.
            node4.AppendChild(security);

            if (node10 != null) { //if http transport is present, take out
                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize1 = node10.Attributes["maxReceivedMessageSize"].Value;
                // Both attributes must be present on the old transport: a missing one makes the
                // indexer return null, and reading Value then throws before anything is removed.
                string maxBufferSize1 = node10.Attributes["maxBufferSize"].Value;

                // node10 was selected under binaryHttpBinding, so it is a direct child of node20.
                node20.RemoveChild(node10);

                //add in the https nodes with values
                XmlElement transport = existingAPIConfigFile.CreateElement("httpsTransport");
                transport.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize1);
                // Only these two values carry over, so maxReceivedMessageSize="65536" and
                // maxBufferSize="65536" reappear unchanged on the https element, while any other
                // attribute of the old transport, such as authenticationScheme, is dropped.
                transport.SetAttribute("maxBufferSize", maxBufferSize1);

                // A binaryHttpBinding that already has an httpsTransport and no httpTransport
                // skips this block and stays as it is.
                node20.InsertAfter(transport, node21);
            }

            if (node14 != null) {
                //first, track the values inside the transport element, then remove it
                string transferMode5 = node14.Attributes["transferMode"].Value;
                // transferMode is read as well, so a StreamedRequest binding stays streamed; all
                // three attributes must be present.
                string maxReceivedMessageSize5 = node14.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize5 = node14.Attributes["maxBufferSize"].Value;

                node22.RemoveChild(node14);

                //add in a https transport section with values
                XmlElement transport = existingAPIConfigFile.CreateElement("httpsTransport");
                transport.SetAttribute("transferMode", transferMode5);
                transport.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize5);
                transport.SetAttribute("maxBufferSize", maxBufferSize5);

                // node23 is the streaming binding's encoding; when there is none, InsertAfter puts
                // the transport first in the binding.
                node22.InsertAfter(transport, node23);
            }
        }

        /// <summary>
        /// Edits an existing API config back to plain HTTP. Metadata is switched to httpGetEnabled,
        /// every webHttpBinding security element is removed and none is added back, and each https
        /// transport is rebuilt as an httpTransport with its own size values.
        /// </summary>
        public void editExistingApi_toClean(XmlDocument existingAPIConfigFile) {

            XmlNode node1 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node2 = existingAPIConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node1a = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            XmlNode node14 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node16 = existingAPIConfigFile.SelectSingleNode("//configuration/location/system.web/webServices");
            XmlNode node17 = existingAPIConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node18 = existingAPIConfigFile.SelectSingleNode("//configuration");
            XmlNode node11a = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]/binaryMessageEncoding");
            XmlNode node11b = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]/binaryMessageEncoding");
            XmlNode node20 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]");
            XmlNode node22 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node12 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node10a = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node15 = existingAPIConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding [@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node34 = existingAPIConfigFile.SelectSingleNode("//configuration/system.webServer/modules/remove [@name=\"WorkpointUrlRewrite\"]");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            XmlComment comments = existingAPIConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                            "   User: " + windowsUserID + "   Type: API   SSL: False  ");

            existingAPIConfigFile.InsertBefore(comments, node18);


            if (node1 != null) { //get rid of the existing service metadata and put in a http section
                node3.RemoveChild(node1);

                XmlElement serviceMetadata = existingAPIConfigFile.CreateElement("serviceMetadata");
                // httpGetEnabled="false" replaces the https variant, so the behavior no longer
                // refers to HTTPS metadata.
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            }
            else { //if there is no section present create it
                XmlElement serviceMetadata = existingAPIConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            }; //if metadata exists

            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingAPIConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            int nodeCount = nodeListFull.Count; //establish a count value

            // Once this loop ends, no webHttpBinding binding has a security element, which leaves
            // the bindings at their default security mode of None.
            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            // Only an https transport is converted; a binaryHttpBinding that already holds an
            // httpTransport is left as it is.
            if (node12 != null) { //if https transport is present, take out

                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize2 = node12.Attributes["maxReceivedMessageSize"].Value;
                // Both size attributes must exist on the https element for these reads to succeed.
                string maxBufferSize2 = node12.Attributes["maxBufferSize"].Value;

                node20.RemoveChild(node12);

                XmlElement transport2 = existingAPIConfigFile.CreateElement("httpTransport");
                transport2.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize2);
                transport2.SetAttribute("maxBufferSize", maxBufferSize2);

                // node11a is the binding's encoding; without one, the rebuilt transport goes first
                // in binaryHttpBinding.
                node20.InsertAfter(transport2, node11a);
            }

            // The streaming counterpart: its transfer mode and sizes are copied, so the rebuilt
            // httpTransport keeps streaming with the same limits.
            if (node15 != null) {
                //first, record the values of values inside it, then delete
                string transferMode4 = node15.Attributes["transferMode"].Value;
                string maxReceivedMessageSize3 = node15.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize3 = node15.Attributes["maxBufferSize"].Value;

                node22.RemoveChild(node15);

                XmlElement transport3 = existingAPIConfigFile.CreateElement("httpTransport");
                transport3.SetAttribute("transferMode", transferMode4);
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize3);
                transport3.SetAttribute("maxBufferSize", maxBufferSize3);

                // With no encoding in the streaming binding, InsertAfter places the transport
                // first.
                node22.InsertAfter(transport3, node11b);
            }
        }

        /// <summary>
        /// Edits an existing website config to SSL without single sign-on. It removes the SSO
        /// pieces (the default.aspx location and the authorization element) and sets authentication
        /// to None. Every webHttpBinding security element gives way to a single Transport one,
        /// metadata switches to https, and each custom transport is rebuilt as an httpsTransport
        /// with its old sizes. The hsts flag decides whether the headers are added or removed.
        /// </summary>
        public void editExisting_toSslOnly(XmlDocument existingConfigFile, bool hsts) {

            XmlNode node2 = existingConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node6 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding/httpsTransport");
            XmlNode node5 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding/httpTransport");
            XmlNode node7 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node8 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            XmlNode node5a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node9 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/webServices");
            XmlNode node10 = existingConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node1 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node4a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding[@name=\"webHttpBinding\"]/security");
            XmlNode node11 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authorization");
            XmlNode node12 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication");
            // Only a trace element with enabled="false" serves as anchor; with enabled="true" or
            // no trace at all, node13 is null and the new authentication element is appended.
            XmlNode node13 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/trace[@enabled=\"false\"]");
            XmlNode node4_3 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding[@name=\"webHttpBinding\"]/security");
            XmlNode node4_2 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node15 = existingConfigFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");
            XmlNode node14 = existingConfigFile.SelectSingleNode("//configuration");
            XmlNode node5b = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node16 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node17 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node18 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node19 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node20 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            XmlComment comments;

            //add the date, Windows usename and configuration type
            if (hsts) {
                // true adds the three headers and false strips them, so after the call the headers
                // match the flag.
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: False   SSL: True   HSTS: True  ");

                hstsAdd_Handler(existingConfigFile); //add in HSTS header nodes & values
            }
            else {
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: False   SSL: True   HSTS: False  ");

                hstsRemove_Handler(existingConfigFile); //remove HSTS header nodes & values
            }

            // node14 is the root element and is also the parent from which the default.aspx
            // location is removed next.
            existingConfigFile.InsertBefore(comments, node14);

            if (node15 != null) {
                //remove the default.aspx location node if its there
                node14.RemoveChild(node15);
            };

            if (node11 != null) {
                // The authorization element is dropped along with whatever rules it held, and no
                // replacement is added, unlike in the SSO methods.
                node10.RemoveChild(node11);
            }

            //this section checks for the sso setting (if present, then change them to work with just ssl
            if (node12 != null) {
                // node12 is any authentication element, Windows or otherwise, and it is replaced
                // by one with mode None.
                node10.RemoveChild(node12);

                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "None");
                node10.InsertBefore(authentication2, node13);
            }
            else { //if settings not present with SSO, create the nodes and add them
                // With no authentication element present, the same None element is created, so the
                // result is the same either way.
                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "None");
                node10.InsertBefore(authentication2, node13);
            };

            //checking for the clientCredentialType Windows setting
            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            // The clearing uses a fresh SelectNodes query, which also finds security elements in
            // bindings other than node4.
            int nodeCount = nodeListFull.Count; //establish a count value

            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            //continue adding in the ssl section into the webhttpbinding element
            XmlElement security = existingConfigFile.CreateElement("security");
            security.SetAttribute("mode", "Transport");
            // Transport mode goes onto the first webHttpBinding binding only.
            node4.AppendChild(security);

            //turn off HTP compliance
            if (node1 != null) {
                node3.RemoveChild(node1); //remove metadata section
                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false"); //add in new meta data
                // node2 is the serviceDebug with the help page enabled; when it is absent, the
                // metadata element is appended last.
                node3.InsertBefore(serviceMetadata, node2);
            }
            else { //if there is no section present create it
                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            };

            //Check for the presence of https/http bindings
            if (node18 != null) {
                // An httpsTransport wins when both kinds exist: it is read and rebuilt, and any
                // httpTransport in the same binding is left untouched.
                string maxReceivedMessageSize6 = node18.Attributes["maxReceivedMessageSize"].Value; //track the values inside
                string maxBufferSize6 = node18.Attributes["maxBufferSize"].Value;

                // node16 and node7 both select binaryHttpBinding, so the removal and the insertion
                // act on the same binding.
                node16.RemoveChild(node18); //remove the bindings

                XmlElement transport6 = existingConfigFile.CreateElement("httpsTransport"); //add the binding with the values
                transport6.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize6);
                // The rebuilt element keeps only the two sizes, so an
                // authenticationScheme="Negotiate" left by an SSO mode is dropped here, which
                // takes Windows sign-on off the binding.
                transport6.SetAttribute("maxBufferSize", maxBufferSize6);

                // node7 is binaryHttpBinding, the binding that the old transport was removed
                // from.
                node7.InsertBefore(transport6, node8);
            }
            else if (node17 != null) { //if the https binding is not present, remove the httpbinding (if present)
                // Reached only when no httpsTransport exists; the plain transport's sizes move
                // into a new https one.
                string maxReceivedMessageSize7 = node17.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize7 = node17.Attributes["maxBufferSize"].Value;

                node16.RemoveChild(node17); //remove the bindings

                XmlElement transport6 = existingConfigFile.CreateElement("httpsTransport"); //add the binding with the values
                transport6.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize7);
                transport6.SetAttribute("maxBufferSize", maxBufferSize7);

                // When node8 is null, InsertBefore appends the transport as the last child of
                // node7.
                node7.InsertBefore(transport6, node8);
            }

            // The streaming side checks httpTransport first and httpsTransport second, the reverse
            // of the order used for binaryHttpBinding above; if both exist, only the plain one is
            // converted.
            if (node19 != null) {
                string transferMode5 = node19.Attributes["transferMode"].Value; //track the values inside
                string maxReceivedMessageSize8 = node19.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize8 = node19.Attributes["maxBufferSize"].Value;

                // node5a and node5b select the same streaming binding, so the removal and the
                // append act on one element.
                node5b.RemoveChild(node19); //remove the bindings

                XmlElement transport7 = existingConfigFile.CreateElement("httpsTransport"); //add the binding with the values
                transport7.SetAttribute("transferMode", transferMode5);
                transport7.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize8);
                // For example, transferMode="StreamedRequest" with both sizes at 1024000000 comes
                // back as an httpsTransport with those three values and no authenticationScheme.
                transport7.SetAttribute("maxBufferSize", maxBufferSize8);

                node5a.AppendChild(transport7);
            }
            else if (node20 != null) {
                string transferMode6 = node20.Attributes["transferMode"].Value;
                string maxReceivedMessageSize9 = node20.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize9 = node20.Attributes["maxBufferSize"].Value;

                // An existing https streaming transport is rebuilt too, which strips any Negotiate
                // scheme from it while keeping the other three values.
                node5b.RemoveChild(node20); //remove the bindings

                XmlElement transport7 = existingConfigFile.CreateElement("httpsTransport"); //add the binding with the values
                transport7.SetAttribute("transferMode", transferMode6);
                transport7.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize9);
                transport7.SetAttribute("maxBufferSize", maxBufferSize9);

                node5a.AppendChild(transport7);
            }
        }

        public void editExisting_toSsoOnly(XmlDocument existingConfigFile, bool hsts) {

            XmlNode node1 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication[@mode=\"None\"]");
            XmlNode node2 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/trace");
            XmlNode node3 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/binaryMessageEncoding");
            XmlNode node4 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel");
            XmlNode node5 = existingConfigFile.SelectSingleNode("//configuration");
            XmlNode node6 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node7 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node8 = existingConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node15 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            // Matches any authentication element whatever its mode, so even an existing Windows
            // one is rebuilt.
            XmlNode node9 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication");
            XmlNode node10 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authorization");

            XmlNode node12 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node16 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node17 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node18 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node19 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node20 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node24 = existingConfigFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");
            XmlNode node12a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");

            XmlNode node13 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node14 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node11 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata [@httpsGetEnabled = \"false\"]");
            XmlNode node13a = existingConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");

            XmlNode node6a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security/transport");
            XmlNode node6b = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            XmlComment comments;

            //add the date, Windows usename and configuration type
            if (hsts) {
                // Headers are added or removed by the flag even though this mode has SSL off.
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: True   SSL: False   HSTS: True  ");
                hstsAdd_Handler(existingConfigFile); //add in HSTS header nodes & values

            }
            else {
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: True   SSL: False   HSTS: False  ");
                hstsRemove_Handler(existingConfigFile); //remove HSTS header nodes & values
            }

            // node5 is the root element.
            existingConfigFile.InsertBefore(comments, node5);

            if (node9 != null) {
                //this section acutally changes the elements to allow sso
                node8.RemoveChild(node9);

                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                // node2 is the first trace under location/system.web; with none, the element goes
                // last.
                node8.InsertBefore(authentication2, node2);
            }
            else {
                // The same element is built when none existed, so authentication ends as mode
                // Windows either way.
                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                node8.InsertBefore(authentication2, node2);
            }

            if (node10 != null) {
                node8.RemoveChild(node10); //this actually removes the sso element

                // The old authorization is discarded with all its rules and replaced by a single
                // allow users="*".
                XmlElement authorization2 = existingConfigFile.CreateElement("authorization");
                XmlElement allow2 = existingConfigFile.CreateElement("allow");
                allow2.SetAttribute("users", "*");
                authorization2.AppendChild(allow2);
                // Inserted before trace and after the authentication created above, which keeps
                // the order authentication, authorization, trace.
                node8.InsertBefore(authorization2, node2);

            }
            else {
                XmlElement authorization = existingConfigFile.CreateElement("authorization");
                XmlElement allow = existingConfigFile.CreateElement("allow");
                allow.SetAttribute("users", "*");
                authorization.AppendChild(allow);
                node8.InsertBefore(authorization, node2);
            }

            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            int nodeCount = nodeListFull.Count; //establish a count value

            // Security elements are cleared across all bindings; the new one then goes only on
            // node6, the first webHttpBinding binding.
            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            //continue adding in the sso security section into the webhttpbinding element
            XmlElement security = existingConfigFile.CreateElement("security");
            XmlElement transport = existingConfigFile.CreateElement("transport");

            // TransportCredentialOnly carries Windows credentials without HTTPS, which matches
            // this mode's SSL-off stamp.
            security.SetAttribute("mode", "TransportCredentialOnly");
            transport.SetAttribute("clientCredentialType", "Windows");
            security.AppendChild(transport);
            node6.AppendChild(security);

            //Check for the presence of https/http bindings
            if (node18 != null) {
                // An httpsTransport takes priority over an httpTransport; whichever is found is
                // rebuilt as a plain httpTransport with Negotiate, and its two sizes must both be
                // present.
                string maxReceivedMessageSize10 = node18.Attributes["maxReceivedMessageSize"].Value; //track the values inside
                string maxBufferSize10 = node18.Attributes["maxBufferSize"].Value;

                // node16 and node7 select the same binaryHttpBinding element.
                node16.RemoveChild(node18); //remove the bindings

                XmlElement transport10 = existingConfigFile.CreateElement("httpTransport");
                transport10.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize10);
                transport10.SetAttribute("maxBufferSize", maxBufferSize10);
                transport10.SetAttribute("authenticationScheme", "Negotiate");

                // node3 is the binaryMessageEncoding of binaryHttpBinding, and node7 is
                // that same binding. If the encoding is missing, the transport becomes the first
                // child.
                node7.InsertAfter(transport10, node3);
            }
            else if (node17 != null) { //if the https binding is not present, remove the httpbinding (if present)
                // Reached only without an httpsTransport; an existing httpTransport is rebuilt
                // anyway, so a missing Negotiate scheme gets added.
                string maxReceivedMessageSize13 = node17.Attributes["maxReceivedMessageSize"].Value; //track the values inside
                string maxBufferSize13 = node17.Attributes["maxBufferSize"].Value;

                node16.RemoveChild(node17); //remove the bindings

                XmlElement transport10 = existingConfigFile.CreateElement("httpTransport");
                transport10.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize13);
                transport10.SetAttribute("maxBufferSize", maxBufferSize13);
                transport10.SetAttribute("authenticationScheme", "Negotiate");

                node7.InsertAfter(transport10, node3);
            }

            // The streaming side checks httpTransport first, the reverse order from
            // binaryHttpBinding; all three attributes must exist on the element read.
            if (node19 != null) {
                string transferMode8 = node19.Attributes["transferMode"].Value; //track the values inside
                string maxReceivedMessageSize11 = node19.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize11 = node19.Attributes["maxBufferSize"].Value;

                // node12 and node12a both select the streaming binding.
                node12.RemoveChild(node19); //remove the bindings

                XmlElement transport11 = existingConfigFile.CreateElement("httpTransport");
                transport11.SetAttribute("transferMode", transferMode8);
                transport11.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize11);
                transport11.SetAttribute("maxBufferSize", maxBufferSize11);
                // The streaming transport keeps its transfer mode and sizes and gains Negotiate.
                transport11.SetAttribute("authenticationScheme", "Negotiate");

                node12a.AppendChild(transport11);
            }
            else if (node20 != null) {
                string transferMode9 = node20.Attributes["transferMode"].Value;
                string maxReceivedMessageSize12 = node20.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize12 = node20.Attributes["maxBufferSize"].Value;

                node12.RemoveChild(node20); //remove the bindings

                XmlElement transport11 = existingConfigFile.CreateElement("httpTransport");
                transport11.SetAttribute("transferMode", transferMode9);
                transport11.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize12);
                transport11.SetAttribute("maxBufferSize", maxBufferSize12);
                // For example, a streamed httpsTransport with sizes of 1024000000 becomes an
                // httpTransport with the same mode and sizes plus
                // authenticationScheme="Negotiate".
                transport11.SetAttribute("authenticationScheme", "Negotiate");

                node12a.AppendChild(transport11);
            }

            //disable the HTTP get function
            if (node13 != null) { //remove that element if present
                // node13 is any serviceMetadata, https or http, and it is replaced by
                // httpGetEnabled="false".
                node14.RemoveChild(node13);

                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                // node13a is the serviceDebug with the help page enabled; without it, the metadata
                // goes last.
                node14.InsertBefore(serviceMetadata, node13a);
            }
            else {
                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                node14.InsertBefore(serviceMetadata, node13a);
            };

            //add the default.aspx location, replacing it if present
            if (node24 == null) {
                // The else branch builds an identical subtree after removing the old one, so
                // either way a single fresh location denying anonymous users ends up after
                // system.serviceModel.
                XmlElement location = existingConfigFile.CreateElement("location");
                XmlElement systemWeb = existingConfigFile.CreateElement("system.web");
                XmlElement authorization = existingConfigFile.CreateElement("authorization");
                XmlElement deny = existingConfigFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                node5.InsertAfter(location, node4);
            }
            else {
                // Removing first discards any rules the old location held beyond the deny rule and
                // keeps a second location with the same path from being created.
                node5.RemoveChild(node24);
                XmlElement location = existingConfigFile.CreateElement("location");
                XmlElement systemWeb = existingConfigFile.CreateElement("system.web");
                XmlElement authorization = existingConfigFile.CreateElement("authorization");
                XmlElement deny = existingConfigFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                node5.InsertAfter(location, node4);
            }
        }

        /// <summary>
        /// Edits an existing website config to SSL with Windows single sign-on. Both custom
        /// transports become httpsTransport with Negotiate and their old sizes, and authentication
        /// and authorization are rebuilt for Windows. Every webHttpBinding security element gives
        /// way to a single Transport one with Windows credentials. Metadata switches to https and
        /// the default.aspx location is rebuilt.
        /// </summary>
        public void editExisting_toSsoSsl(XmlDocument existingConfigFile, bool hsts) {
            XmlNode node1 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node2 = existingConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node3 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node4 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node6 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node7 = existingConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node9 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication");
            XmlNode node11 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/trace");
            XmlNode node13 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel");
            XmlNode node14a = existingConfigFile.SelectSingleNode("//configuration");
            XmlNode node15 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            XmlNode node12 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication");
            XmlNode node17 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authorization");
            XmlNode node20 = existingConfigFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");

            XmlNode node6a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node6b = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node16 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node17a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node17b = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node18 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node19 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node13a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            XmlNode node14 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            XmlComment comments;

            //add the date, Windows usename and configuration type
            if (hsts) {
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: True   SSL: True   HSTS: True  ");
                hstsAdd_Handler(existingConfigFile); //add in HSTS header nodes & values
            }
            else {
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: True   SSL: True   HSTS: False  ");
                hstsRemove_Handler(existingConfigFile); //remove HSTS header nodes & values
            }

            // node14a is the root element.
            existingConfigFile.InsertBefore(comments, node14a);

            if (node1 != null) { //get rid of the http section in service metadata and put in a https section
                node3.RemoveChild(node1);

                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                // node2 is the help-page serviceDebug anchor; when it is absent, the metadata
                // element is appended.
                node3.InsertBefore(serviceMetadata, node2);
            }
            else { //if there is no section present create it
                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpsGetEnabled", "false");
                node3.InsertBefore(serviceMetadata, node2);
            }; //if metadata remove exists

            //extract values from ssl transport nodes that are present to later re-add (see first if bool section)
            if (node17a != null) { //turn a Windows method into SSL
                // httpTransport wins over httpsTransport here; either one is rebuilt with the same
                // two sizes plus Negotiate, and both size attributes must exist.
                string maxReceivedMessageSize13 = node17a.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize13 = node17a.Attributes["maxBufferSize"].Value;

                // node16 and node6a select the same binaryHttpBinding element.
                node16.RemoveChild(node17a);

                XmlElement transport2 = existingConfigFile.CreateElement("httpsTransport");
                transport2.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize13);
                transport2.SetAttribute("maxBufferSize", maxBufferSize13);
                transport2.SetAttribute("authenticationScheme", "Negotiate");

                // node6a is binaryHttpBinding, and node13a is the webHttpBinding's
                // encoding. If node13a is null, the transport is appended at the end.
                node6a.InsertBefore(transport2, node13a);
            }
            else if (node17b != null) { //turn an existing SSL mode into SSO
                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize14 = node17b.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize14 = node17b.Attributes["maxBufferSize"].Value;

                // An existing https transport is rebuilt rather than kept, so it gains Negotiate
                // if it lacked it.
                node16.RemoveChild(node17b);

                //add in the https nodes with values
                XmlElement transport2 = existingConfigFile.CreateElement("httpsTransport");
                transport2.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize14);
                transport2.SetAttribute("maxBufferSize", maxBufferSize14);
                transport2.SetAttribute("authenticationScheme", "Negotiate");

                node6a.InsertBefore(transport2, node13a);
            }

            // The streaming side also prefers httpTransport; transferMode, both sizes and
            // Negotiate go onto the rebuilt element.
            if (node18 != null) { //turn a Windows method into SSL
                string maxReceivedMessageSize11 = node18.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize11 = node18.Attributes["maxBufferSize"].Value;
                string transferMode8 = node18.Attributes["transferMode"].Value;

                // node6 and node6b select the same streaming binding.
                node6.RemoveChild(node18);

                XmlElement transport3 = existingConfigFile.CreateElement("httpsTransport");
                transport3.SetAttribute("transferMode", transferMode8);
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize11);
                transport3.SetAttribute("maxBufferSize", maxBufferSize11);
                transport3.SetAttribute("authenticationScheme", "Negotiate");

                // Appended, so the rebuilt transport ends as the last child of the streaming
                // binding.
                node6.AppendChild(transport3);
            }
            else if (node19 != null) { //turn an existing SSL mode into SSO
                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize12 = node19.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize12 = node19.Attributes["maxBufferSize"].Value;
                string transferMode9 = node19.Attributes["transferMode"].Value;

                node6.RemoveChild(node19);

                //add in the https nodes with values
                XmlElement transport3 = existingConfigFile.CreateElement("httpsTransport");
                transport3.SetAttribute("transferMode", transferMode9);
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize12);
                transport3.SetAttribute("maxBufferSize", maxBufferSize12);
                transport3.SetAttribute("authenticationScheme", "Negotiate");

                node6.AppendChild(transport3);
            }

            //this section checks for the sso settings
            //if settings not found, put in
            if (node9 != null) {
                // node9 is any authentication element and is rebuilt as mode Windows; node11, the
                // first trace, is the anchor, and when it is null the element is appended.
                node7.RemoveChild(node9);

                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                node7.InsertBefore(authentication2, node11);
            }

            else {
                // Built when no authentication existed, giving the same Windows element either
                // way.
                XmlElement authentication2 = existingConfigFile.CreateElement("authentication");
                authentication2.SetAttribute("mode", "Windows");
                node7.InsertBefore(authentication2, node11);
            };

            if (node17 != null) {
                // The old authorization is discarded with its rules before the single allow rule
                // is added.
                node7.RemoveChild(node17);

                XmlElement authorization2 = existingConfigFile.CreateElement("authorization");
                XmlElement allow2 = existingConfigFile.CreateElement("allow");
                allow2.SetAttribute("users", "*");
                authorization2.AppendChild(allow2);
                node7.InsertBefore(authorization2, node11);
            }
            else {
                XmlElement authorization2 = existingConfigFile.CreateElement("authorization");
                XmlElement allow2 = existingConfigFile.CreateElement("allow");
                allow2.SetAttribute("users", "*");
                authorization2.AppendChild(allow2);
                // The same single allow users="*" rule is placed before trace when none existed.
                node7.InsertBefore(authorization2, node11);
            }

            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            // The count is fixed before the backward loop; zero matches means nothing is removed.
            int nodeCount = nodeListFull.Count; //establish a count value

            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            //add in the https security settings
            XmlElement security = existingConfigFile.CreateElement("security");
            XmlElement transport = existingConfigFile.CreateElement("transport");
            // Transport mode with a Windows client credential means HTTPS plus Windows
            // authentication.
            security.SetAttribute("mode", "Transport");
            transport.SetAttribute("clientCredentialType", "Windows");
            security.AppendChild(transport);
            // node14 and node4 both select the first webHttpBinding binding, and only that binding
            // gets the new element.
            node14.AppendChild(security);

            if (node20 == null) {
                // Built only when missing; the nested elements form one subtree inserted after
                // system.serviceModel.
                XmlElement location = existingConfigFile.CreateElement("location");
                XmlElement systemWeb = existingConfigFile.CreateElement("system.web");
                XmlElement authorization = existingConfigFile.CreateElement("authorization");
                XmlElement deny = existingConfigFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                node14a.InsertAfter(location, node13);
            }
            else {
                // The old location is removed before the identical rebuild, so exactly one
                // default.aspx location remains with only the deny rule.
                node14a.RemoveChild(node20);
                XmlElement location = existingConfigFile.CreateElement("location");
                XmlElement systemWeb = existingConfigFile.CreateElement("system.web");
                XmlElement authorization = existingConfigFile.CreateElement("authorization");
                XmlElement deny = existingConfigFile.CreateElement("deny");
                location.SetAttribute("path", "default.aspx");
                deny.SetAttribute("users", "?");
                authorization.AppendChild(deny);
                systemWeb.AppendChild(authorization);
                location.AppendChild(systemWeb);
                // node13 is system.serviceModel; if it were null, InsertAfter would put the
                // location first inside configuration.
                node14a.InsertAfter(location, node13);
            }
        }

        /// <summary>
        /// Edits an existing website config back to plain HTTP with no single sign-on. The
        /// authorization element and the default.aspx location are removed, and an existing
        /// authentication element is set to None. Metadata switches to httpGetEnabled and all
        /// webHttpBinding security is removed with nothing added back. Both custom transports
        /// become httpTransport with their old sizes and no Negotiate scheme.
        /// </summary>
        public void editExisting_toClean(XmlDocument existingConfigFile, bool hsts) {

            XmlNode node1 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/httpCookies");
            XmlNode node2 = existingConfigFile.SelectSingleNode("//configuration/location/system.web");
            XmlNode node3 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata");
            XmlNode node4 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior");
            XmlNode node5 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/behaviors/serviceBehaviors/behavior/serviceMetadata [@httpsGetEnabled = \"false\"]");
            XmlNode node6 = existingConfigFile.SelectSingleNode("//serviceDebug[@httpHelpPageEnabled=\"true\"]");
            XmlNode node1a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");
            XmlNode node7 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding");
            XmlNode node8 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node10 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]");
            XmlNode node12 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]");
            XmlNode node13 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpsTransport");
            XmlNode node10a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBinding\"]/httpTransport");
            XmlNode node14 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpTransport");
            XmlNode node18 = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/customBinding/binding[@name=\"binaryHttpBindingStreaming\"]/httpsTransport");
            XmlNode node8a = existingConfigFile.SelectSingleNode("//configuration/system.serviceModel/bindings/webHttpBinding/binding/binaryMessageEncoding");
            XmlNode node15 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authentication");
            XmlNode node16 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/authorization");
            XmlNode node17 = existingConfigFile.SelectSingleNode("//configuration/location/system.web/trace");
            // The default.aspx location that the SSO methods create; it is removed below when
            // present.
            XmlNode node19 = existingConfigFile.SelectSingleNode("//configuration/location[@path=\"default.aspx\"]");
            XmlNode node20 = existingConfigFile.SelectSingleNode("//configuration");

            //add the date, Windows usename and configuration type
            String windowsUserID = (WindowsIdentity.GetCurrent().Name);
            String currentTime = (DateTime.Now.ToString());
            string localTime;
            DateTime convertedTime = Convert.ToDateTime(currentTime);
            localTime = convertedTime.ToString("yyyy-MM-dd HH:mm:ss");

            XmlComment comments;

            //add the date, Windows usename and configuration type
            if (hsts) {
                // Headers follow the flag here too: true adds them and false strips them.
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: False   SSL: False   HSTS: True  ");
                hstsAdd_Handler(existingConfigFile); //add in HSTS header nodes & values

            }
            else {
                comments = existingConfigFile.CreateComment("  Updated by Web.Config Editor v3.0 - " + localTime +
                                "   User: " + windowsUserID + "   Type: Website   SSO: False   SSL: False   HSTS: False  ");
                hstsRemove_Handler(existingConfigFile); //remove HSTS header nodes & values
            }

            // node20 is the root element.
            existingConfigFile.InsertBefore(comments, node20);

            //this is the section that removes SSO settings from the webconfig, if present
            if (node16 != null) { //if sso settings are there remove teh authorization node, if present
                // node2 is location/system.web; the whole authorization element goes, with no
                // replacement.
                node2.RemoveChild(node16);
            }
            // node20, the root, is the parent of the location element.
            if (node19 != null) { //if sso settings are there remove the default.aspx location node, if present
                node20.RemoveChild(node19);
            }

            // Only an existing authentication element is rewritten; unlike editExisting_toSslOnly,
            // none is created when it is missing.
            if (node15 != null) { //if sso setting are there, remove them and put in the non-sso value
                node2.RemoveChild(node15);

                XmlElement authentication = existingConfigFile.CreateElement("authentication");
                authentication.SetAttribute("mode", "None");
                // node17 is the first trace; when it is null, the element is appended.
                node2.InsertBefore(authentication, node17);
            }


            if (node3 != null) { //get rid of the existing service metadata and put in a http section
                node4.RemoveChild(node3);

                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                // node6, the help-page serviceDebug, anchors the metadata; without it, the element
                // goes last.
                node4.InsertBefore(serviceMetadata, node6);
            }
            else { //if there is no section present create it
                XmlElement serviceMetadata = existingConfigFile.CreateElement("serviceMetadata");
                serviceMetadata.SetAttribute("httpGetEnabled", "false");
                node4.InsertBefore(serviceMetadata, node6);
            };

            //this is checking for all existing security tags within the webhttpbinding section
            XmlNodeList nodeListFull = existingConfigFile.SelectNodes("//configuration/system.serviceModel/bindings/webHttpBinding/binding/security");

            // The count is read once and the backward loop removes every match; with no security
            // elements it does nothing, and none is added afterwards.
            int nodeCount = nodeListFull.Count; //establish a count value

            for (int i = nodeCount - 1; i >= 0; i--) { //loop through and delete all the security tags
                var parent = nodeListFull[i].ParentNode;
                parent.RemoveChild(nodeListFull[i]);
            }

            //remove any SSL bindings and replace with non-SSL ones
            if (node10a != null) {
                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize15 = node10a.Attributes["maxReceivedMessageSize"].Value;
                // httpTransport wins over httpsTransport; it is rebuilt even when already plain,
                // which strips a Negotiate scheme. Both size attributes must exist.
                string maxBufferSize15 = node10a.Attributes["maxBufferSize"].Value;

                // node12 and node8 both select binaryHttpBinding, so the removal and the insertion
                // act on the same binding.
                node12.RemoveChild(node10a);

                //add in the http nodes with values
                XmlElement transport3 = existingConfigFile.CreateElement("httpTransport");
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize15);
                transport3.SetAttribute("maxBufferSize", maxBufferSize15);

                // The rebuilt transport goes back into node8, binaryHttpBinding, where the old one
                // was removed from.
                node8.InsertBefore(transport3, node8a);
            }
            else if (node13 != null) {
                //first, record the values of values inside it, then delete
                string maxReceivedMessageSize16 = node13.Attributes["maxReceivedMessageSize"].Value;
                // The https transport is used only when no plain one exists, and its two sizes
                // move to the new http element.
                string maxBufferSize16 = node13.Attributes["maxBufferSize"].Value;

                node12.RemoveChild(node13);

                //add in the http nodes with values
                XmlElement transport3 = existingConfigFile.CreateElement("httpTransport");
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize16);
                transport3.SetAttribute("maxBufferSize", maxBufferSize16);

                // When node8a is null, InsertBefore appends the transport as the last child of
                // node8.
                node8.InsertBefore(transport3, node8a);
            }

            // The streaming transport is handled the same way: httpTransport first, then
            // httpsTransport.
            if (node14 != null) {
                //first, record the values of values inside it, then delete
                string transferMode17 = node14.Attributes["transferMode"].Value;
                // All three attributes must be present on the element read, or the Value access
                // throws before the removal.
                string maxReceivedMessageSize18 = node14.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize18 = node14.Attributes["maxBufferSize"].Value;

                node10.RemoveChild(node14);

                //add in a http transport section with values
                XmlElement transport3 = existingConfigFile.CreateElement("httpTransport");
                transport3.SetAttribute("transferMode", transferMode17);
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize18);
                transport3.SetAttribute("maxBufferSize", maxBufferSize18);

                node10.AppendChild(transport3);
            }
            else if (node18 != null) {
                //first, record the values of values inside it, then delete
                string transferMode18 = node18.Attributes["transferMode"].Value;
                string maxReceivedMessageSize19 = node18.Attributes["maxReceivedMessageSize"].Value;
                string maxBufferSize19 = node18.Attributes["maxBufferSize"].Value;

                node10.RemoveChild(node18);

                //add in a http transport section with values
                XmlElement transport3 = existingConfigFile.CreateElement("httpTransport");
                transport3.SetAttribute("transferMode", transferMode18);
                transport3.SetAttribute("maxReceivedMessageSize", maxReceivedMessageSize19);
                transport3.SetAttribute("maxBufferSize", maxBufferSize19);

                // Either branch appends a rebuilt httpTransport with no authenticationScheme as
                // the last child of the streaming binding.
                node10.AppendChild(transport3);
            }
        }
    }
}
