/*
 * Adapts the shared shunt application to Revit. OnStartup stores a new ShuntRevitService in the
 * base class's static ShuntService and runs the base Initialize. CreateRibbonPanel must run before
 * either button method because it creates the RibbonApplication they use. InitCommand is called
 * for each command to capture the Revit application and active document and pass them to the
 * service. The overrides below read that captured state to supply piping systems, platform name
 * and version, and to guard inserts with a view check.
 */
using BelviLix.Plugins.Models;
using BelviLix.Plugins.McRevClient;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Welvidor.RevitAPI.Element;
using Autodesk.Revit.DB.Plumbing;

namespace BelviLix.Plugins.Products.Revit.Shunt
{
    public class ShuntRevitApplication : BelviLix.Plugins.UI.ShuntApplication
    {
        protected Autodesk.Revit.ApplicationServices.Application revitApp;
        protected Autodesk.Revit.UI.UIDocument revitUiDoc;

        /// <summary>
        /// Created in CreateRibbonPanel; the button methods depend on it.
        /// </summary>
        private RibbonApplication ribbonApplication;

        /// <summary>
        /// Taken from the static ShuntService in InitCommand; GetPlatformName reads it.
        /// </summary>
        private ShuntRevitService revitService;

        public ShuntRevitApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile) { }

        public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel(Autodesk.Revit.UI.UIControlledApplication application)
        {
            ribbonApplication = new RibbonApplication(CustomerData.Customer);

            return ribbonApplication.GetPluginRibbonPanel(application);
        }

        public void AddPluginButtonToPanel(Assembly assembly, Autodesk.Revit.UI.RibbonPanel panel, string commandName, string className, Bitmap largeImage = null, Bitmap image = null, string toolTip = null, string longDescription = null, Bitmap toolTipImage = null)
        {
            // Each bitmap is converted separately, and a null bitmap yields a null image on the
            // button.
            ribbonApplication.AddPluginButton(assembly, panel, commandName, className, ribbonApplication.ToImageSource(largeImage), ribbonApplication.ToImageSource(image), toolTip, longDescription, ribbonApplication.ToImageSource(toolTipImage));
        }

        public void AddPluginButtonToSplitButton(Assembly assembly, Autodesk.Revit.UI.SplitButton splitButton, string commandName, string className, Bitmap largeImage = null, Bitmap image = null, string toolTip = null, string longDescription = null, Bitmap toolTipImage = null)
        {
            ribbonApplication.AddPluginButton(assembly, splitButton, commandName, className, ribbonApplication.ToImageSource(largeImage), ribbonApplication.ToImageSource(image), toolTip, longDescription, ribbonApplication.ToImageSource(toolTipImage));
        }

        public int InitCommand(Autodesk.Revit.UI.ExternalCommandData commandData)
        {
            this.revitApp = commandData.Application.Application;
            this.revitUiDoc = commandData.Application.ActiveUIDocument;

            // The cast gives null when the static service is of another type, and the service is
            // then left uninitialized.
            this.revitService = BelviLix.Plugins.UI.ShuntApplication.ShuntService as ShuntRevitService;
            if(this.revitService != null)
            {
                this.revitService.Initialize(this.revitApp, this.revitUiDoc);
            }

            return 0;
        }

        public virtual Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            try
            {
                BelviLix.Plugins.UI.ShuntApplication.ShuntService = new ShuntRevitService(application);
                Initialize();
            }
            catch(Exception ex)
            {
                // Any startup exception is shown to the user and reported to Revit as Failed
                // instead of propagating.
                ShowException(ex, this.PluginName);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public virtual Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // Removes the application's temporary files when Revit shuts down.
            CustomerData.ApplicationTempFilesClear();

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public override void CommandInsert(Version pluginVersion)
        {
            // On an unsuitable view CheckValidRevitView has already shown its message, so the
            // insert is skipped without further notice.
            if (RevitUtils.CheckValidRevitView(BelviLix.Plugins.Models.CustomerData.CustomerSpecificData.ApplicationName, revitUiDoc))
            {
                base.CommandInsert(pluginVersion); // Base UI Command method
            }
        }

        public override List<BelviLixProjectSystem> GetBelviLixPipingSystems()
        {
            // Always an empty list.
            return new List<BelviLixProjectSystem>();
        }

        /// <summary>
        /// Appends the document's hydronic supply and return piping system types to the caller's
        /// lists, with fluid temperature converted from Revit internal units to Celsius. It then
        /// shows the selection dialog. On OK it returns the supply id followed by the return id;
        /// otherwise it returns an empty list, though the caller's lists stay filled.
        /// </summary>
        public override List<string> PrimarySystemSelection(ref List<BelviLixProjectSystem> supplySystems, ref List<BelviLixProjectSystem> returnSystems)
        {
            List<string> pipingSystemSelection = new List<string>();
            List<PipingSystemType> supplyPipingSystems = Welvidor.RevitAPI.Element.ElementIter.PipingSystemTypes(this.revitUiDoc.Document, Autodesk.Revit.DB.MEPSystemClassification.SupplyHydronic);
            List<PipingSystemType> returnPipingSystems = Welvidor.RevitAPI.Element.ElementIter.PipingSystemTypes(this.revitUiDoc.Document, Autodesk.Revit.DB.MEPSystemClassification.ReturnHydronic);

            foreach (PipingSystemType ps in supplyPipingSystems)
            {
                double temperature = Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits(ps.FluidTemperature, Autodesk.Revit.DB.DisplayUnitType.DUT_CELSIUS);
                supplySystems.Add(new BelviLixProjectSystem(ps.UniqueId, ps.Name, MagiDefines.EWA_SystemType.EWA_SupplySystem, string.Empty, Utils.PipeSystemType.HydraulicPrimary, temperature, 0));
            }

            foreach (PipingSystemType ps in returnPipingSystems)
            {
                double temperature = Autodesk.Revit.DB.UnitUtils.ConvertFromInternalUnits(ps.FluidTemperature, Autodesk.Revit.DB.DisplayUnitType.DUT_CELSIUS);
                returnSystems.Add(new BelviLixProjectSystem(ps.UniqueId, ps.Name, MagiDefines.EWA_SystemType.EWA_ReturnSystem, string.Empty, Utils.PipeSystemType.HydraulicPrimary, temperature, 0));
            }

            BelviLix.Plugins.UI.SystemSelectionDialogRevit systemSelectionDialog = new BelviLix.Plugins.UI.SystemSelectionDialogRevit(CustomerData.ApplicationName, supplySystems, returnSystems);
            if (systemSelectionDialog.ShowDialog() == true)
            {
                pipingSystemSelection.Add(systemSelectionDialog.PrimCircuitSupplySystemId);
                pipingSystemSelection.Add(systemSelectionDialog.PrimCircuitReturnSystemId);
            }

            return pipingSystemSelection;
        }

        public override string GetPlatformName()
        {
            // Relies on InitCommand having set revitService.
            if (revitService.BelviLixLoaded)
            {
                return "MCRevit";
            }
            else
            {
                return "Revit";
            }
        }

        public override string GetPlatformVersion()
        {
            // revitApp is only set by InitCommand.
            return revitApp.VersionNumber;
        }
    }
}
