/*
 * Builds the plugin's ribbon controls in Revit's Add-Ins tab. It finds or creates a panel named
 * after the customer and adds push buttons either to that panel or to a split button. GDI bitmaps
 * are converted to the WPF image sources the ribbon needs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelviLix.Plugins.Products.Revit
{
    public class RibbonApplication
    {
        private string customerName;

        /// <summary>
        /// Releases GDI handles created by Bitmap.GetHbitmap; SetLastError lets Win32Exception
        /// report the failure code.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr theObject);

        public RibbonApplication(string customerName)
        {
            this.customerName = customerName;
        }

        public Autodesk.Revit.UI.RibbonPanel GetPluginRibbonPanel(Autodesk.Revit.UI.UIControlledApplication application)
        {
            Autodesk.Revit.UI.RibbonPanel ribbonPanel = null;

            try
            {
                // Creating a panel whose name already exists raises ArgumentException. The catch
                // then looks the panel up by name, and null is returned if none matches.
                ribbonPanel = application.CreateRibbonPanel(Autodesk.Revit.UI.Tab.AddIns, customerName);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
                // Panel already exists
                foreach (Autodesk.Revit.UI.RibbonPanel existingPanel in application.GetRibbonPanels(Autodesk.Revit.UI.Tab.AddIns))
                {
                    if (existingPanel.Name.Equals(customerName))
                    {
                        ribbonPanel = existingPanel;
                        break;
                    }
                }
            }

            return ribbonPanel;
        }

        public void AddPluginButton(Assembly assembly, Autodesk.Revit.UI.RibbonPanel panel, string commandName, string className, ImageSource largeImage = null, ImageSource image = null, string toolTip = null, string longDescription = null, ImageSource toolTipImage = null)
        {
            // The internal button name is the command name with all spaces removed, so "Insert
            // Device" becomes "InsertDevice".
            Autodesk.Revit.UI.PushButtonData buttonData = new Autodesk.Revit.UI.PushButtonData(commandName.Replace(" ", string.Empty), commandName, assembly.Location, className);
            Autodesk.Revit.UI.PushButton pushButton = panel.AddItem(buttonData) as Autodesk.Revit.UI.PushButton;

            pushButton.Image = image;
            pushButton.LargeImage = largeImage;
            pushButton.ToolTip = toolTip;
            pushButton.LongDescription = longDescription;
            pushButton.ToolTipImage = toolTipImage;
        }

        public void AddPluginButton(Assembly assembly, Autodesk.Revit.UI.SplitButton splitButton, string commandName, string className, ImageSource largeImage = null, ImageSource image = null, string toolTip = null, string longDescription = null, ImageSource toolTipImage = null)
        {
            // Here only leading and trailing spaces are trimmed, so "Insert Device" keeps its
            // inner space as the internal name.
            Autodesk.Revit.UI.PushButtonData buttonData = new Autodesk.Revit.UI.PushButtonData(commandName.Trim(), commandName, assembly.Location, className);
            buttonData.ToolTip = toolTip;
            buttonData.LongDescription = longDescription;
            buttonData.Image = image;
            buttonData.LargeImage = largeImage;
            buttonData.ToolTipImage = toolTipImage;

            splitButton.AddPushButton(buttonData);
        }

        /// <summary>
        /// Returns null for a null bitmap, so optional images can be passed straight through.
        /// </summary>
        public ImageSource ToImageSource(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap allocates a GDI handle that the caller owns. It is freed after WPF has
            // built its image source from it.
            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource imageSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(hBitmap))
            {
                // Freeing the handle failed; the exception carries the last Win32 error.
                throw new Win32Exception();
            }

            return imageSource;
        }
    }
}
