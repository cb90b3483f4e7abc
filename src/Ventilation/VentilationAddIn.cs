/*
 * Registers the Ventilation add-in with the host and gives its ribbon button a command class. The
 * constructor stores the instance in Current, and the command reaches the add-in only through
 * that, so the add-in must exist before the button is pressed. The command passes the command data
 * and this assembly's version to the insert path, which asks for a product file.
 */
using System.IO;
using System.Reflection;

namespace BelviLix.Plugins.Products.Revit.Ventilation
{
    /// <summary>
    /// The Ventilation application that Revit loads through the add-in manifest.
    /// </summary>
    public class VentilationAddIn : VentilationRevitApplication, Autodesk.Revit.UI.IExternalApplication
    {
        /// <summary>
        /// Logging.config is looked for in the folder of this assembly's file.
        /// </summary>
        public VentilationAddIn() : base("Ventilation", Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Logging.config"))
        {
            Current = this;
        }

        public static VentilationAddIn Current { get; private set; }

        public override Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            Autodesk.Revit.UI.Result result = base.OnStartup(application);
            // The button is added after the base startup, whose result is returned unchanged.
            AddPluginButtonToPanel(Assembly.GetExecutingAssembly(), CreateRibbonPanel(application), "Insert air device", typeof(VentilationInsertCommand).FullName);
            return result;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class VentilationInsertCommand : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.UI.ElementSet elements)
        {
            // InitCommand comes first so that the insert works on this call's command data.
            VentilationAddIn.Current.InitCommand(commandData);
            VentilationAddIn.Current.CommandInsert(Assembly.GetExecutingAssembly().GetName().Version);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
