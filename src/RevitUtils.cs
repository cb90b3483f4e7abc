/*
 * Checks before an insert command that the active document and view allow placing a product. When
 * they do not, it shows an error box titled with the application name. Family documents, the
 * project browser, elevation views and section views are refused; every other view passes.
 */
using Welvidor.RevitAPI.Element;
using System.Windows;

namespace BelviLix.Plugins.Products.Revit
{
    public class RevitUtils
    {
        #region Check Valid Revit View the command is allowed
        public static bool CheckValidRevitView(string appName, Autodesk.Revit.UI.UIDocument uiDoc)
        {
            string message = string.Empty;
            bool isViewValid = false;
            // A family document is refused before its view type is examined, so it always gets the
            // family-document message.
            if (uiDoc.Document.IsFamilyDocument)
            {
                message = "Command is not allowed in Family document.";
            }
            else if (uiDoc.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.ProjectBrowser)
            {
                message = "Please select Floor plan view.";
            }
            else if (uiDoc.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.Elevation || uiDoc.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.Section)
            {
                message = "This type of component cannot be placed in Elevation or Section view.";
            }
            else
            {
                isViewValid = true;
            }

            if(!isViewValid)
            {
                MessageBox.Show(message, appName,
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return isViewValid;
        }
        #endregion Check Valid Revit View the command is allowed
    }
}
