/*
 * Adapts the shared ventilation application to Revit in the same way as the shunt adapter.
 * OnStartup installs a VentilationRevitService as the base class's static VentilationService and
 * initializes the base. CreateRibbonPanel prepares the RibbonApplication used by both button
 * methods. InitCommand captures the Revit application and active document for each command and
 * passes them to the service.
 */
using BelviLix.Plugins.Models;
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.ConstrainedExecution;

namespace BelviLix.Plugins.Products.Revit.Ventilation
{
    public class VentilationRevitApplication : BelviLix.Plugins.UI.VentilationApplication
    {
        protected Autodesk.Revit.ApplicationServices.Application revitApp;
        protected Autodesk.Revit.UI.UIDocument revitUiDoc;

        /// <summary>
        /// Set by CreateRibbonPanel, which must be called before adding buttons.
        /// </summary>
        private RibbonApplication ribbonApplication;

        /// <summary>
        /// Taken from the static VentilationService in InitCommand; GetPlatformName reads it.
        /// </summary>
        private VentilationRevitService revitService;


        public VentilationRevitApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile) { }

        public Autodesk.Revit.UI.RibbonPanel CreateRibbonPanel(Autodesk.Revit.UI.UIControlledApplication application)
        {
            ribbonApplication = new RibbonApplication(CustomerData.Customer);

            return ribbonApplication.GetPluginRibbonPanel(application);
        }

        public void AddPluginButtonToPanel(Assembly assembly, Autodesk.Revit.UI.RibbonPanel panel, string commandName, string className, Bitmap largeImage = null, Bitmap image = null, string toolTip = null, string longDescription = null, Bitmap toolTipImage = null)
        {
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

            // The cast gives null when the static service is not a VentilationRevitService, and
            // the service is then left uninitialized.
            this.revitService = BelviLix.Plugins.UI.VentilationApplication.VentilationService as VentilationRevitService;
            if (this.revitService != null)
            {
                this.revitService.Initialize(this.revitApp, this.revitUiDoc);
            }

            return 0;
        }

        public virtual Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            try
            {
                BelviLix.Plugins.UI.VentilationApplication.VentilationService = new VentilationRevitService(application);
                Initialize();
            }
            catch (Exception ex)
            {
                // A startup exception is shown and reported to Revit as Failed.
                ShowException(ex, PluginName);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public virtual Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            CustomerData.ApplicationTempFilesClear();

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Declared without override, so it hides the base method. A call made through a
        /// VentilationApplication reference runs the base version without this view check.
        /// </summary>
        public void CommandInsert(Version pluginVersion)
        {
            if (RevitUtils.CheckValidRevitView(BelviLix.Plugins.Models.CustomerData.CustomerSpecificData.ApplicationName, revitUiDoc))
            {
                base.CommandInsert(pluginVersion); // Base UI Command method
            }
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
            return revitApp.VersionNumber;
        }
    }
}
