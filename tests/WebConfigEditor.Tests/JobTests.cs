/*
 * Runs the config writer and the report reader end to end against real files. Each test makes a
 * web.config, either with WebConfigWriter's create methods or by writing raw XML, and may edit it.
 * It then reads the file back through MainViewModel and compares the result with a one-line report
 * built by Website or Api. Summary turns the report into that same one-line form. xUnit makes a
 * new instance for each test, so the constructor and Dispose give every test its own empty folder.
 */
namespace WebConfigEditor.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml;
    using WebConfigEditor.UI.Desktop;
    using WebConfigEditor.UI.Desktop.ViewModels;
    using Xunit;

    public class JobTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets a folder
        /// name of its own and tests running in parallel don't share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _path;

        public JobTests()
        {
            // The folder must exist before any writer or Write saves into it.
            Directory.CreateDirectory(_dir);
            // Every helper writes to this one path, so the backup test can find the backup as the
            // only other file in the folder.
            _path = Path.Combine(_dir, "web.config");
        }

        public void Dispose()
        {
            // The recursive delete also removes any backup that copyXmlDocument left beside the
            // config.
            Directory.Delete(_dir, true);
        }

        // Job 3: the window hands the chosen path to SetReadResults and shows one read of Results.
        private string Read(string path)
        {
            // A new view model for each read means no report carries over from an earlier call.
            var main = new MainViewModel();
            main.SetReadResults(path);
            return main.ReadResults.Results;
        }

        private string Write(string content)
        {
            File.WriteAllText(_path, content);
            return _path;
        }

        // The report with its dot and space fillers folded to "=", its lines joined by "|".
        private string Summary(string path)
        {
            // The pattern matches either three or more dots or a colon followed by spaces. So
            // "Type: API" becomes "Type=API", and a line padded with dots folds the same way. A
            // line with neither filler is left as it is.
            return Regex.Replace(Read(path), @"\.{3,}|: +", "=").Replace(Environment.NewLine, "|");
        }

        private static string Website(string auth, string metadata, string bindings, string headers)
        {
            // The parameter order follows the report's line order, because the whole string is
            // compared at once. auth fills the three login lines, metadata the behavior line,
            // bindings the three binding lines and headers the three header lines.
            return "Type=Website|Authentication=" + auth + "|Authorization=" + auth + "|Windows SSO=" + auth +
                "|DefaultServiceBehavior=" + metadata + "|webHttpBinding=" + bindings + "|binaryHttpBinding=" + bindings +
                "|binaryHttpBindingStreaming=" + bindings + "|Strict-Transport-Security=" + headers +
                "|X-Content-Security-Policy=" + headers + "|X-XSS-Protection=" + headers;
        }

        private static string Api(string ssl)
        {
            // In the API report, one SSL value covers the behavior line and all three binding
            // lines.
            return "Type=API|DefaultServiceBehavior=" + ssl + "|webHttpBinding=" + ssl + "|binaryHttpBinding=" + ssl +
                "|binaryHttpBindingStreaming=" + ssl;
        }

        private string CreateWebsite(bool ssl, bool sso, bool hsts, string version)
        {
            // The arguments are passed in the order path, ssl, sso, hsts, version.
            new WebConfigWriter().LoadConfig(_path, ssl, sso, hsts, version);
            return _path;
        }

        private string CreateApi(bool ssl, string version)
        {
            new WebConfigWriter().LoadAPIConfig(_path, ssl, version);
            return _path;
        }

        // Job 1. The plain template gets no headers: LoadConfig stamps it "HSTS: False" whatever is chosen.
        [Theory]
        [InlineData(false, false, "6.1", "Anonymous", "No SSL", "Anonymous No SSL", "No HSTS")]
        [InlineData(true, false, "6.2.0.5", "Anonymous", "SSL", "Anonymous SSL", "HSTS")]
        [InlineData(false, true, "6.3", "Windows", "No SSL", "Windows No SSL", "HSTS")]
        [InlineData(true, true, "6.4", "Windows", "SSL", "Windows SSL", "HSTS")]
        public void CreateWebsiteGivesTheChosenSecurity(bool ssl, bool sso, string version, string auth, string metadata, string bindings, string headers)
        {
            // ssl decides the SSL lines, and sso decides between Windows and Anonymous.
            var path = CreateWebsite(ssl, sso, true, version);

            Assert.Equal(Website(auth, metadata, bindings, headers), Summary(path));
            // The report has no version line, so the version is checked in the raw file text.
            Assert.Contains("Version Number: " + version, File.ReadAllText(path));
        }

        // Job 2.
        [Theory]
        [InlineData(false, "6.2.0.3", "No SSL")]
        [InlineData(true, "6.3", "SSL")]
        public void CreateApiGivesTheChosenSsl(bool ssl, string version, string expected)
        {
            Assert.Equal(Api(expected), Summary(CreateApi(ssl, version)));
        }

        // Job 4: there and back again, the SSO location and the headers are removed on the way back.
        [Fact]
        public void UpdateWebsiteFollowsTheChosenSecurity()
        {
            // The test starts from a file with every option off, so the first edit has to switch
            // on every part.
            var path = CreateWebsite(false, false, false, "6.4");
            var writer = new WebConfigWriter();

            writer.editExistingWebConfig(path, true, true, true);
            Assert.Equal(Website("Windows", "SSL", "Windows SSL", "HSTS"), Summary(path));

            // Turning every option back off must bring back the exact report of a newly created
            // plain file.
            writer.editExistingWebConfig(path, false, false, false);
            Assert.Equal(Website("Anonymous", "No SSL", "Anonymous No SSL", "No HSTS"), Summary(path));
            // The report has no line for this, so the raw text is searched instead.
            Assert.DoesNotContain("default.aspx", File.ReadAllText(path));
        }

        // Job 4 on a file whose streaming binding comes first: each transport stays in its own binding.
        [Theory]
        [InlineData(true, false, "Anonymous", "SSL", "Anonymous SSL")]
        [InlineData(false, true, "Windows", "No SSL", "Windows No SSL")]
        [InlineData(true, true, "Windows", "SSL", "Windows SSL")]
        [InlineData(false, false, "Anonymous", "No SSL", "Anonymous No SSL")]
        public void UpdateWebsiteWithTheStreamingBindingFirst(bool ssl, bool sso, string auth, string metadata, string bindings)
        {
            var path = CreateWebsite(false, false, false, "6.4");
            var doc = new XmlDocument();
            doc.Load(path);
            var streaming = doc.SelectSingleNode("//binding[@name='binaryHttpBindingStreaming']");
            // Prepending a node that is already in the tree moves it out of its old place. This
            // makes the streaming binding come first among its siblings.
            streaming.ParentNode.PrependChild(streaming);
            doc.Save(path);

            // hsts stays false, so only the SSL and SSO lines depend on the inline data.
            new WebConfigWriter().editExistingWebConfig(path, ssl, sso, false);

            Assert.Equal(Website(auth, metadata, bindings, "No HSTS"), Summary(path));
        }

        // Job 5: the transports keep the sizes that the file had, whatever they are.
        [Fact]
        public void UpdateApiSwitchesSslAndKeepsTheTransportSizes()
        {
            var path = CreateApi(false, "6.4");
            // A plain text replace changes every occurrence of the size. That covers both size
            // attributes on both transports.
            File.WriteAllText(path, File.ReadAllText(path).Replace("1024000000", "2048"));
            var writer = new WebConfigWriter();

            writer.editExistingAPIWebConfig(path, true);
            Assert.Equal(Api("SSL"), Summary(path));

            writer.editExistingAPIWebConfig(path, false);
            Assert.Equal(Api("No SSL"), Summary(path));
            var doc = new XmlDocument();
            doc.Load(path);
            // A count of two means both transports still carry the edited sizes after two edits in
            // a row.
            Assert.Equal(2, doc.SelectNodes("//httpTransport[@maxReceivedMessageSize='2048'][@maxBufferSize='2048']").Count);
            // The streaming transport must also keep its transfer mode through both edits.
            Assert.NotNull(doc.SelectSingleNode("//binding[@name='binaryHttpBindingStreaming']/httpTransport[@transferMode='StreamedRequest']"));
        }

        // Job 6: the backup is taken before the update, as the window does.
        [Fact]
        public void BackupKeepsTheFileFromBeforeTheUpdate()
        {
            var path = CreateWebsite(false, false, false, "6.4");
            var before = File.ReadAllText(path);
            var writer = new WebConfigWriter();

            // The copy is taken before the edit, so it must hold the original text.
            writer.copyXmlDocument(path);
            writer.editExistingWebConfig(path, true, false, false);

            // Single throws unless there is exactly one file besides the config, so only one
            // backup may exist.
            var backup = Directory.GetFiles(_dir).Single(f => f != path);
            // The backup name puts fourteen digits between "web." and ".config".
            Assert.Matches(@"web\.\d{14}\.config$", backup);
            Assert.Equal(before, File.ReadAllText(backup));
            Assert.NotEqual(before, File.ReadAllText(path));
        }

        // Job 3, on the reader's fallbacks: no metadata, two security elements, no streaming binding.
        [Fact]
        public void ApiConfigGivesTheApiSummary()
        {
            // The service element makes the reader treat the file as an API config.
            var path = Write(
                "<configuration><system.serviceModel>" +
                "<services><service name=\"ArcherTech.Web.WCF.ArcherRESTService\"/></services>" +
                "<bindings><webHttpBinding><binding><security mode=\"Transport\"/></binding><binding><security mode=\"Transport\"/></binding></webHttpBinding>" +
                "<customBinding><binding name=\"binaryHttpBinding\"><httpTransport/></binding></customBinding></bindings>" +
                "</system.serviceModel></configuration>");

            // Two security elements turn the webHttpBinding line into a note with no "=" value. A
            // missing behavior or streaming binding reads "Not detected", and a bare httpTransport
            // reads "No SSL".
            Assert.Equal("Type=API|DefaultServiceBehavior=Not detected|webHttpBinding *** NOTE *** too many <security> nodes" +
                "|binaryHttpBinding=No SSL|binaryHttpBindingStreaming=Not detected", Summary(path));
        }

        // Job 3: the webHttpBinding line for each form of its security element.
        [Theory]
        [InlineData(false, "<security mode=\"Transport\"><transport/></security>", "Unknown")]
        [InlineData(false, "<security mode=\"None\"/>", "Anonymous No SSL")]
        [InlineData(false, "<security mode=\"Message\"/>", "Unknown")]
        [InlineData(false, "<security/>", "Anonymous No SSL")]
        [InlineData(true, "<security/>", "No SSL")]
        public void ReportGivesTheWebHttpBindingSecurity(bool api, string security, string expected)
        {
            // The api flag adds the service element, so the same security element can be reported
            // in its website form or its API form.
            var path = Write(
                "<configuration><system.serviceModel>" +
                (api ? "<services><service name=\"ArcherTech.Web.WCF.ArcherRESTService\"/></services>" : "") +
                "<bindings><webHttpBinding><binding>" + security + "</binding></webHttpBinding></bindings>" +
                "</system.serviceModel></configuration>");

            // The pipes on both sides match the whole value, so "No SSL" can't also match inside
            // "Anonymous No SSL".
            Assert.Contains("|webHttpBinding=" + expected + "|", Summary(path));
        }

        // Job 3: the bound view reads Results again when it is told of the change.
        [Fact]
        public void ReadingTheReportAgainGivesTheSameReport()
        {
            var main = new MainViewModel();
            main.SetReadResults(CreateApi(false, "6.4"));

            var first = main.ReadResults.Results;
            // Results is read directly here, not through Summary, so the raw "Type:" form with its
            // colon is what is tested.
            Assert.StartsWith("Type:", first);
            // A second read must give the same text, so reading Results can be repeated.
            Assert.Equal(first, main.ReadResults.Results);
        }

        [Fact]
        public void NoPathAsksForAFile()
        {
            // A null path gives a prompt in the report instead of throwing.
            Assert.Equal("Select a Web.Config file to read.", Read(null));
        }

        [Fact]
        public void FileThatIsNotXmlIsReported()
        {
            // Malformed XML is reported as text, so the read doesn't throw.
            Assert.Equal("Web.config file is not well-formed XML.", Read(Write("not <xml")));
        }
    }
}
