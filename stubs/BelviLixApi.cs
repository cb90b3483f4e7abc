// A plain stand-in for the API of the MEP extension program that runs inside Revit
// (Welvidor.BelviLix.API.V1), with a stand-in add-in that a host puts into LoadedApplications.
// Its product management keeps the products added, by part class and variant.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Welvidor.BelviLix.API.V1
{
    public enum ApiStatusCode
    {
        ApiStatus_Ok,
        ApiStatus_OkProductisNotSupportedByBelviLix,
        ApiStatus_FailureRecordAlreadyExistsButDataIsDifferent,
        ApiStatus_Failure
    }

    public interface IApiAccess
    {
        Api Api { get; }

        bool RequestAccess(string clientId);
    }

    public class Api
    {
        public ProductManagement ProductManagement { get; } = new ProductManagement();
    }

    public class ProductManagement
    {
        private readonly Dictionary<string, byte[]> products = new Dictionary<string, byte[]>();

        public ApiStatusCode AddProductToDataset(MemoryStream qpd, int partClassId, int deviceType, ref string variantId)
        {
            if (partClassId == 0)
            {
                return ApiStatusCode.ApiStatus_OkProductisNotSupportedByBelviLix;
            }

            byte[] stored;
            string key = partClassId + "/" + variantId;
            if (this.products.TryGetValue(key, out stored))
            {
                return stored.SequenceEqual(qpd.ToArray()) ? ApiStatusCode.ApiStatus_Ok : ApiStatusCode.ApiStatus_FailureRecordAlreadyExistsButDataIsDifferent;
            }

            this.products[key] = qpd.ToArray();
            return ApiStatusCode.ApiStatus_Ok;
        }

        public ApiStatusCode StartProductInstallation(int partClassId, string variantId)
        {
            return this.products.ContainsKey(partClassId + "/" + variantId) ? ApiStatusCode.ApiStatus_Ok : ApiStatusCode.ApiStatus_Failure;
        }
    }

    public class BelviLixAddIn : Autodesk.Revit.UI.IExternalApplication, IApiAccess
    {
        public Api Api { get; } = new Api();

        public bool RequestAccess(string clientId)
        {
            return true;
        }

        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
