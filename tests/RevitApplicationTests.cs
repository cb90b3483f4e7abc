/*
 * Tests the Ventilation and Shunt add-in applications side by side. It checks the .addin manifest,
 * the ribbon panel both applications share, platform detection during a command, and clearing of
 * the temp folder at shutdown. CreateApplication returns dynamic, so one test body can call the
 * same members on either application type.
 */
using Autodesk.Revit.UI;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Products.Revit.Shunt;
using BelviLix.Plugins.Products.Revit.Ventilation;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BelviLix.Plugins.Products.Revit.Tests
{
    public class RevitApplicationTests
    {
        private static readonly string LoggingConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logging.config");

        /// <summary>
        /// Members on the dynamic result are bound at run time. Any name other than "Shunt" gives
        /// the ventilation application.
        /// </summary>
        private static dynamic CreateApplication(string pluginName)
        {
            if (pluginName == "Shunt")
            {
                return new ShuntRevitApplication(pluginName, LoggingConfigurationFile);
            }

            return new VentilationRevitApplication(pluginName, LoggingConfigurationFile);
        }

        [Fact]
        public void Manifest_NamesBothAddInsInThePluginAssembly()
        {
            XDocument manifest = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelviLix.Plugins.Products.Revit.addin"));
            System.Reflection.Assembly assembly = typeof(RibbonApplication).Assembly;

            // Every AddIn entry must point at the plugin assembly by its file name.
            foreach (XElement addIn in manifest.Root.Elements("AddIn"))
            {
                Assert.Equal(Path.GetFileName(assembly.Location), (string)addIn.Element("Assembly"));
            }

            // The comparison is element by element, so the manifest must list Ventilation before
            // Shunt. A FullClassName that names no type gives null and fails the match.
            Assert.Equal(new[] { typeof(VentilationAddIn), typeof(ShuntAddIn) }, manifest.Root.Elements("AddIn").Select(addIn => assembly.GetType((string)addIn.Element("FullClassName"))));
        }

        [Fact]
        public void CreateRibbonPanel_BothPluginsShareTheCustomersPanel()
        {
            UIControlledApplication application = new UIControlledApplication();

            // The second call must return the panel the first one created, not a new one. The
            // AddIns tab then holds exactly one panel, named after the customer.
            RibbonPanel ventilationPanel = CreateApplication("Ventilation").CreateRibbonPanel(application);
            RibbonPanel shuntPanel = CreateApplication("Shunt").CreateRibbonPanel(application);

            Assert.Equal(CustomerData.Customer, ventilationPanel.Name);
            Assert.Same(ventilationPanel, shuntPanel);
            Assert.Single(application.GetRibbonPanels(Tab.AddIns));
        }

        /// <summary>
        /// When BelviLixAddIn is among the loaded applications, the platform is reported as
        /// "MCRevit"; otherwise it is "Revit". The version always comes from the application's
        /// VersionNumber.
        /// </summary>
        [Theory]
        [InlineData("Ventilation", false, "Revit")]
        [InlineData("Ventilation", true, "MCRevit")]
        [InlineData("Shunt", false, "Revit")]
        [InlineData("Shunt", true, "MCRevit")]
        public void Command_ReportsThePlatform_AndShutdownClearsTheTempFolder(string pluginName, bool extensionLoaded, string platformName)
        {
            dynamic plugin = CreateApplication(pluginName);
            UIControlledApplication application = new UIControlledApplication();
            if (extensionLoaded)
            {
                application.LoadedApplications.Add(new Welvidor.BelviLix.API.V1.BelviLixAddIn());
            }

            Assert.Equal(Result.Succeeded, plugin.OnStartup(application));
            Autodesk.Revit.ApplicationServices.Application revitApp = new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2024" };
            UIDocument uiDoc = new UIDocument(new Autodesk.Revit.DB.Document(), new Autodesk.Revit.DB.View { ViewType = Autodesk.Revit.DB.ViewType.FloorPlan });
            plugin.InitCommand(new ExternalCommandData { Application = new UIApplication(revitApp, uiDoc) });

            Assert.Equal(platformName, plugin.GetPlatformName());
            Assert.Equal("2024", plugin.GetPlatformVersion());

            // The folder is created first, since it may not exist yet. The stray .qpd file must
            // then be gone after OnShutdown; only files are checked, and the folder itself may
            // remain.
            Directory.CreateDirectory(CustomerData.ApplicationTempFolder);
            File.WriteAllText(Path.Combine(CustomerData.ApplicationTempFolder, "left.qpd"), string.Empty);
            Assert.Equal(Result.Succeeded, plugin.OnShutdown(application));
            Assert.Empty(Directory.GetFiles(CustomerData.ApplicationTempFolder));
        }
    }
}
