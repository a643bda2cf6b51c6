namespace WebConfigEditor.Tests
{
    using System;
    using System.IO;
    using WebConfigEditor.UI.Desktop.ViewModels;
    using Xunit;

    public class ReadReportTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ReadReportTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        // Job 3: the window hands the chosen path to SetReadResults and shows one read of Results.
        private string Read(string path)
        {
            var main = new MainViewModel();
            main.SetReadResults(path);
            return main.ReadResults.Results;
        }

        private string Write(string content)
        {
            var path = Path.Combine(_dir, "web.config");
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void ApiConfigGivesTheApiSummary()
        {
            var path = Write(
                "<configuration><system.serviceModel>" +
                "<services><service name=\"ArcherTech.Web.WCF.ArcherRESTService\"/></services>" +
                "<behaviors><serviceBehaviors><behavior name=\"DefaultServiceBehavior\"><serviceMetadata httpsGetEnabled=\"false\"/></behavior></serviceBehaviors></behaviors>" +
                "<bindings><webHttpBinding><binding><security mode=\"Transport\"/></binding></webHttpBinding>" +
                "<customBinding><binding name=\"binaryHttpBinding\"><httpsTransport/></binding>" +
                "<binding name=\"binaryHttpBindingStreaming\"><httpTransport/></binding></customBinding></bindings>" +
                "</system.serviceModel></configuration>");

            var lines = Read(path).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal(new[]
            {
                "Type:                                                                     API",
                "DefaultServiceBehavior...................................................SSL",
                "webHttpBinding.................................................................SSL",
                "binaryHttpBinding.............................................................SSL",
                "binaryHttpBindingStreaming........................................No SSL",
            }, lines);
        }

        [Fact]
        public void NoPathAsksForAFile()
        {
            Assert.Equal("Select a Web.Config file to read.", Read(null));
        }

        [Fact]
        public void FileThatIsNotXmlIsReported()
        {
            Assert.Equal("Web.config file is not well-formed XML.", Read(Write("not <xml")));
        }
    }
}
