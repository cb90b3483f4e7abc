/*
 * Runs the ventilation insert command. It asks for an XML product file, loads it as an air device
 * and hands that to the static VentilationService, which must be set before the command runs.
 */
using BelviLix.Plugins.Models.Ventilation;
using System;

namespace BelviLix.Plugins.UI
{
    public abstract class VentilationApplication : PluginApplication
    {
        protected VentilationApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile) { }

        public static VentilationService VentilationService { get; set; }

        /// <summary>
        /// Asks for a product file and inserts the air device it describes.
        /// </summary>
        public virtual void CommandInsert(Version pluginVersion)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = this.PluginName + " " + pluginVersion,
                Filter = "Product files (*.xml)|*.xml"
            };

            // ShowDialog returns a nullable bool, so comparing with true treats a cancelled or
            // closed dialog as no file.
            if (dialog.ShowDialog() == true)
            {
                VentilationService.InsertAirDevice(AirDevice.Load(dialog.FileName));
            }
        }
    }
}
