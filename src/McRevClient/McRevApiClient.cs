using System.Linq;
using Welvidor.BelviLix.API.V1;

namespace BelviLix.Plugins.McRevClient
{
    /// <summary>
    /// Connects to the MEP extension's API when the host has loaded the extension.
    /// </summary>
    public class McRevApiClient
    {
        private readonly string clientId;

        public McRevApiClient(string clientId)
        {
            this.clientId = clientId;
        }

        /// <summary>
        /// The extension's API, or null when the host has not loaded it.
        /// </summary>
        public static IApiAccess ApiAccess { get; private set; }

        public static bool ApiAccessGranted { get; private set; }

        public void Initialize(Autodesk.Revit.UI.UIControlledApplication application)
        {
            ApiAccess = application.LoadedApplications.OfType<IApiAccess>().FirstOrDefault();
            ApiAccessGranted = ApiAccess != null && ApiAccess.RequestAccess(this.clientId);
        }
    }
}
