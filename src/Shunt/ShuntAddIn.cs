/*
 * Registers the Shunt add-in with the host and gives its ribbon button a command class. The
 * constructor stores the instance in Current, which the command reads. The add-in must therefore
 * be created before its button is pressed. The command passes the command data and this assembly's
 * version on to the add-in.
 */
using System.IO;
using System.Reflection;

namespace BelviLix.Plugins.Products.Revit.Shunt
{
    /// <summary>
    /// The Shunt application that Revit loads through the add-in manifest.
    /// </summary>
    public class ShuntAddIn : ShuntRevitApplication, Autodesk.Revit.UI.IExternalApplication
    {
        /// <summary>
        /// Logging.config is looked for in the folder of this assembly's file.
        /// </summary>
        public ShuntAddIn() : base("Shunt", Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Logging.config"))
        {
            Current = this;
        }

        public static ShuntAddIn Current { get; private set; }

        public override Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            Autodesk.Revit.UI.Result result = base.OnStartup(application);
            // The base OnStartup runs first, and its result is returned even though the button is
            // added afterwards.
            AddPluginButtonToPanel(Assembly.GetExecutingAssembly(), CreateRibbonPanel(application), "Read primary circuit", typeof(ShuntInsertCommand).FullName);
            return result;
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ShuntInsertCommand : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.UI.ElementSet elements)
        {
            // InitCommand comes before CommandInsert so that the insert runs with this call's
            // command data.
            ShuntAddIn.Current.InitCommand(commandData);
            ShuntAddIn.Current.CommandInsert(Assembly.GetExecutingAssembly().GetName().Version);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
