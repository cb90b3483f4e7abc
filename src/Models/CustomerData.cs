/*
 * Gives the fixed customer and application names and builds from them a temp folder for the
 * application, whose files it can delete.
 */
using System.IO;

namespace BelviLix.Plugins.Models
{
    public static class CustomerData
    {
        public const string Customer = "BelviLix";

        public static class CustomerSpecificData
        {
            public const string ApplicationName = "BelviLix Products";
        }

        public static string ApplicationName
        {
            get
            {
                return CustomerSpecificData.ApplicationName;
            }
        }

        public static string ApplicationTempFolder
        {
            get
            {
                // Example: with a temp path of C:\Temp\ this gives C:\Temp\BelviLix\BelviLix
                // Products.
                return Path.Combine(Path.GetTempPath(), Customer, ApplicationName);
            }
        }

        public static void ApplicationTempFilesClear()
        {
            if (Directory.Exists(ApplicationTempFolder))
            {
                // Only files directly in the folder are deleted; subfolders and the folder itself
                // stay.
                foreach (string file in Directory.GetFiles(ApplicationTempFolder))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
