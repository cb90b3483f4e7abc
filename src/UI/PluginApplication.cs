/*
 * Base for the plug-in applications. It keeps the plug-in name and the path of a logging
 * configuration, and Initialize loads that configuration. It sends each error both to the log and
 * to a message box. Subclasses supply the platform name and version.
 */
using System;
using System.IO;
using System.Windows;

namespace BelviLix.Plugins.UI
{
    /// <summary>
    /// What the plug-in applications share: their name, logging and the error box.
    /// </summary>
    public abstract class PluginApplication
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(PluginApplication));

        private readonly string loggingConfigurationFile;

        protected PluginApplication(string pluginName, string loggingConfigurationFile)
        {
            this.PluginName = pluginName;
            this.loggingConfigurationFile = loggingConfigurationFile;
        }

        public string PluginName { get; }

        public void Initialize()
        {
            // The configuration is read only when Initialize is called, not in the constructor.
            log4net.Config.XmlConfigurator.Configure(new FileInfo(this.loggingConfigurationFile));
        }

        public void ShowException(Exception ex, string caption)
        {
            log.Error(caption, ex);
            // The box shows only the message; the full exception reaches only the log.
            MessageBox.Show(ex.Message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();
    }
}
