using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Xunit;

namespace PelvaTix.Tests
{
    /// <summary>
    /// XMLUtilities.GetCompanies against the briefing service stand-in (BriefingService.exe,
    /// started as its own process on a free localhost port), in a temp working directory with its
    /// own Resources/Companies.xml and a data file of briefings dated yesterday, today, tomorrow.
    /// </summary>
    public class CompaniesTests : WorkingDirectoryTest
    {
        List<Process> services = new List<Process>();

        public CompaniesTests()
        {
            File.WriteAllText("Resources/Companies.xml", "<Companies><Company Text=\"Old Co\" /></Companies>");
            File.WriteAllLines("Briefings.txt", new[]
            {
                DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + ",Yesterday Co",
                DateTime.Today.ToString("yyyy-MM-dd") + ",Today Co",
                DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + ",Tomorrow Co"
            });
        }

        public override void Dispose()
        {
            foreach (Process service in services)
            {
                service.Kill();
                service.WaitForExit();
            }
            base.Dispose();
        }

        /// <summary>
        /// Starts a stand-in on a free port and returns its address once it listens.
        /// </summary>
        string StartService()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BriefingService.exe"),
                port + " \"" + Path.GetFullPath("Briefings.txt") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process service = Process.Start(start);
            services.Add(service);
            service.StandardOutput.ReadLine();
            return "http://localhost:" + port + "/";
        }

        /// <summary>
        /// Runs GetCompanies with the two settings at the given addresses: Mono reads appSettings
        /// afresh from the config file and drops writes to them, so GetCompanies runs in an
        /// AppDomain whose config file holds them.
        /// </summary>
        void GetCompanies(string tokenAddress, string serviceAddress)
        {
            new XElement("configuration", new XElement("appSettings",
                new XElement("add", new XAttribute("key", "BriefingTokenAddress"), new XAttribute("value", tokenAddress)),
                new XElement("add", new XAttribute("key", "BriefingServiceAddress"), new XAttribute("value", serviceAddress))))
                .Save("Test.config");

            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = Path.GetFullPath("Test.config");
            AppDomain domain = AppDomain.CreateDomain("GetCompanies", null, setup);
            domain.DoCallBack(XMLUtilities.GetCompanies);
            AppDomain.Unload(domain);
        }

        string[] Companies()
        {
            return XElement.Load("Resources/Companies.xml").Elements("Company").Select(c => c.Attribute("Text").Value).ToArray();
        }

        /// <summary>
        /// Companies.xml and Companies.csv hold today's briefings only.
        /// </summary>
        [Fact]
        public void TodaysBriefingsBecomeTheCompanies()
        {
            string service = StartService();

            GetCompanies(service, service + "briefings/getcenterdetail/Site/");

            Assert.Equal(new[] { "Today Co" }, Companies());
            Assert.Equal(new[] { "Companies", "Today Co" }, File.ReadAllLines("Resources/Companies.csv"));
        }

        /// <summary>
        /// When the briefings request is refused, Companies.xml keeps its old list.
        /// </summary>
        [Fact]
        public void RefusedBriefingsKeepTheOldCompanies()
        {
            // The briefings request goes to a second stand-in, which did not issue the token.
            GetCompanies(StartService(), StartService() + "briefings/getcenterdetail/Site/");

            Assert.Equal(new[] { "Old Co" }, Companies());
        }
    }
}
