// Does Revit's part for the add-ins, on the Revit stand-in: reads the add-in manifest, starts each
// application it names, shows the ribbon, then presses each button on a project document.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace BelviLix.Plugins.Products.Revit.Example
{
    public static class Host
    {
        public static void Main()
        {
            // Both the add-in manifest and the assemblies it names are looked up in this folder.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The add-ins share this one controlled application, so a panel or loaded application
            // that one adds during OnStartup is seen by the next add-in and by the button loop
            // below.
            Autodesk.Revit.UI.UIControlledApplication application = new Autodesk.Revit.UI.UIControlledApplication();

            XDocument manifest = XDocument.Load(Path.Combine(folder, "BelviLix.Plugins.Products.Revit.addin"));
            // Entries without a Type of "Application" are skipped, and so is an entry with no Type
            // attribute, whose cast gives null.
            foreach (XElement addIn in manifest.Root.Elements("AddIn").Where(addIn => (string)addIn.Attribute("Type") == "Application"))
            {
                // A missing Name element gives null here; the name is used only in printed lines.
                string name = (string)addIn.Element("Name");
                // A failure of one add-in is reported and the loop goes on with the next entry.
                // The failure may be a missing file, a class that is not found or a class that
                // does not implement the interface.
                try
                {
                    Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, (string)addIn.Element("Assembly")));
                    Autodesk.Revit.UI.IExternalApplication externalApplication = (Autodesk.Revit.UI.IExternalApplication)assembly.CreateInstance((string)addIn.Element("FullClassName"));
                    // The instance joins LoadedApplications before its OnStartup runs. Startup
                    // code that searches that list therefore finds this application and those
                    // started earlier, but not those later in the manifest.
                    application.LoadedApplications.Add(externalApplication);
                    Console.WriteLine("Application {0}: {1}", name, externalApplication.OnStartup(application));
                }
                catch (Exception ex)
                {
                    Report("Application", name, ex);
                }
            }

            // Every command gets this one document with a floor-plan view, so elements one command
            // adds are still there for the next.
            Autodesk.Revit.UI.UIDocument uiDoc = new Autodesk.Revit.UI.UIDocument(new Autodesk.Revit.DB.Document(), new Autodesk.Revit.DB.View { ViewType = Autodesk.Revit.DB.ViewType.FloorPlan });
            Autodesk.Revit.UI.ExternalCommandData commandData = new Autodesk.Revit.UI.ExternalCommandData { Application = new Autodesk.Revit.UI.UIApplication(new Autodesk.Revit.ApplicationServices.Application { VersionNumber = "2024" }, uiDoc) };
            foreach (Autodesk.Revit.UI.RibbonPanel panel in application.GetRibbonPanels(Autodesk.Revit.UI.Tab.AddIns))
            {
                Console.WriteLine("Panel {0}: {1} button(s)", panel.Name, panel.GetItems().Count);
                // Items that are not push buttons are counted in the line above but never run.
                foreach (Autodesk.Revit.UI.PushButton button in panel.GetItems().OfType<Autodesk.Revit.UI.PushButton>())
                {
                    try
                    {
                        Autodesk.Revit.UI.IExternalCommand command = (Autodesk.Revit.UI.IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName);
                        string message = string.Empty;
                        // The message starts empty and is printed after Execute, so a command can
                        // fill it through the ref argument.
                        Console.WriteLine("Command {0}: {1} {2}", button.ItemText, command.Execute(commandData, ref message, new Autodesk.Revit.UI.ElementSet()), message);
                    }
                    catch (Exception ex)
                    {
                        Report("Command", button.ItemText, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Only the exception's type and message are printed, not its stack trace or inner
        /// exceptions.
        /// </summary>
        private static void Report(string kind, string name, Exception ex)
        {
            Console.WriteLine("{0} {1} failed: {2}: {3}", kind, name, ex.GetType().FullName, ex.Message);
        }
    }
}
