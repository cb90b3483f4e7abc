/*
 * Inserts an air device into the current Revit project. Each insert first builds a temporary
 * product database from the device. If the BelviLix for Revit client has access, the product goes
 * to its API; otherwise ProductToRevit builds and places the family directly. Initialize must have
 * supplied the Revit application and document first, normally through InitCommand. Errors are
 * shown in a message box and give a null result, and the temporary database is deleted in every
 * case.
 */
using BelviLix.Plugins.McRevClient;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.QPD;
using Welvidor.BelviLix.API.V1;
using Welvidor.RevitAPI.Element;
using Welvidor.RevitCommonUtils;
using System;
using System.Windows;

namespace BelviLix.Plugins.Products.Revit.Ventilation
{
    public class VentilationRevitService : BelviLix.Plugins.Models.Ventilation.VentilationService
    {
        protected Autodesk.Revit.UI.UIDocument revitUiDoc;

        /// <summary>
        /// Replaced on every insert by CreateTempDatabase and used afterwards for the database
        /// stream and for deletion.
        /// </summary>
        private QPDManager qpdManager;

        /// <summary>
        /// Generated once when the type is first used and shared by every service instance.
        /// </summary>
        private static string mcRevitApiClientId = Guid.NewGuid().ToString();

        public object MagiRevClient
        {
            get
            {
                // Returns the client's static access object; ProductToBelviLix casts it to
                // IApiAccess.
                return BelviLix.Plugins.McRevClient.McRevApiClient.ApiAccess;
            }
        }

        protected Autodesk.Revit.ApplicationServices.Application RevitApp { get; set; }
        /// <summary>
        /// Follows the client's static access flag, so it can change between calls.
        /// </summary>
        public bool BelviLixLoaded
        {
            get
            {
                if (BelviLix.Plugins.McRevClient.McRevApiClient.ApiAccessGranted)
                {
                    return true;
                }

                return false;
            }
        }

        public VentilationRevitService(Autodesk.Revit.UI.UIControlledApplication revitUiApplication)
        {
            // The client is initialized with the UI application but not kept.
            McRevApiClient client = new McRevApiClient(mcRevitApiClientId);
            client.Initialize(revitUiApplication);
        }

        #region Insert Air Device
        /// <summary>
        /// Returns the selected variant's product code on success and null after any failure.
        /// </summary>
        public override string InsertAirDevice(AirDevice airDevice)
        {
            string statusMsg = string.Empty;

            try
            {
                CreateTempDatabase(ref airDevice);

                // A sizing mode above 2 is rejected after the temporary database exists, so the
                // finally block still removes it.
                if (airDevice.SizingMode > 2)
                {
                    throw new Exception("Database error.");
                }

                #region Insert to BelviLix for Revit
                if (this.BelviLixLoaded)
                {
                    ProductToBelviLix(airDevice);
                }
                #endregion Insert to BelviLix for Revit
                #region Use plain Autodesk Revit part node creation
                else
                {
                    ProductToRevit prdToRevit = new ProductToRevit(
                        CustomerData.CustomerSpecificData.ApplicationName, 
                        this.RevitApp, 
                        this.revitUiDoc, 
                        airDevice.GetAirDeviceProductCodeAll(), 
                        airDevice.GetSelectedVariantId(), 
                        airDevice.SizingMode, 
                        airDevice.Class, 
                        this.qpdManager.GetDatabaseStream(airDevice.QpdTempFileName), 
                        airDevice.Variants[airDevice.GetSelectedVariantIndex()].Offset, 
                        airDevice.Variants[airDevice.GetSelectedVariantIndex()].AirFlow);

                    // A false result becomes an exception so its status message reaches the
                    // message box below.
                    if (!prdToRevit.AddProduct(ref statusMsg))
                    {
                        throw new Exception(statusMsg);
                    }
                }
                #endregion Use plain Autodesk Revit part node creation

                return airDevice.GetSelectedVariantProductCodeAll();
            }
            catch(Exception exc)
            {
                // The flag is read again here, so the message names the target that applies now.
                string insertAppName = this.BelviLixLoaded ? "BelviLix" : "Revit";
                MessageBox.Show("Cannot insert device to " + insertAppName + " project." + Environment.NewLine + exc.Message, "Air device insert operation", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs after a failed insert too, so no temporary database is left behind.
                DeleteTempDatabase(airDevice);
            }

            return null;
        }
        #endregion Insert Air Device

        #region Public
        /// <summary>
        /// Must be called before InsertAirDevice; the plain Revit path reads both values.
        /// </summary>
        public void Initialize(Autodesk.Revit.ApplicationServices.Application revitApplication, Autodesk.Revit.UI.UIDocument revitUiDocument)
        {
            this.RevitApp = revitApplication;
            this.revitUiDoc = revitUiDocument;
        }
        #endregion Public

        #region Private
        
        #region BelviLix For Revit
        /// <summary>
        /// Registers the product with the BelviLix dataset and starts its installation only if the
        /// registration returns ApiStatus_Ok.
        /// </summary>
        private void ProductToBelviLix(AirDevice airDevice)
        {
            int partClassId = qpdManager.GetPartClassId(airDevice.PartClassName);

            IApiAccess apiAccess = MagiRevClient as IApiAccess;
            if (apiAccess != null)
            {
                string mcVariant = airDevice.GetSelectedVariantId();
                // The variant id is passed by reference, and whatever value the API leaves in it
                // is used to start the installation.
                ApiStatusCode result = apiAccess.Api.ProductManagement.AddProductToDataset(airDevice.QpdMemoryStream, partClassId, airDevice.DeviceType, ref mcVariant);
                
                // When the record exists with different data, the check returns false and
                // installation is skipped without an error.
                if (VerifyBelviLixApiResult(result))
                {
                    // The returned bool is ignored. The call matters only because an unsupported
                    // or unknown status throws.
                    VerifyBelviLixApiResult(apiAccess.Api.ProductManagement.StartProductInstallation(partClassId, mcVariant));
                }
            }
            else
            {
                throw new Exception("The action was canceled. Cannot access to BelviLix for Revit API.");
            }
        }
        #endregion BelviLix For Revit

        #region Create & Delete QPD Temp DB
        /// <summary>
        /// Opens a new temporary database for the device, fills it, and closes it. The manager
        /// instance stays in qpdManager for later steps.
        /// </summary>
        private void CreateTempDatabase(ref AirDevice airDevice)
        {
            qpdManager = new QPDManager();
            qpdManager.OpenTempDb(ref airDevice);

            // A null or false flag means new records are created; true means existing records are
            // copied.
            if (!airDevice.DatabaseExistent.HasValue || airDevice.DatabaseExistent.Value == false)
            {
                qpdManager.CreateAirDeviceRecords(airDevice);
            }
            else
            {
                qpdManager.CopyAirDeviceRecords(ref airDevice);
            }

            qpdManager.CloseDB();
        }

        private void DeleteTempDatabase(AirDevice airDevice)
        {
            qpdManager.DeleteDB(airDevice.QpdTempFileName);
        }
        #endregion Create & Delete QPD Temp DB

        #region BelviLix For Revit API Result Check
        /// <summary>
        /// ApiStatus_Ok gives true and the already-exists-with-different-data status gives false.
        /// The unsupported-product status and any other value throw, which cancels the insert.
        /// </summary>
        private bool VerifyBelviLixApiResult(ApiStatusCode magiResult)
        {
            switch (magiResult)
            {
                case ApiStatusCode.ApiStatus_OkProductisNotSupportedByBelviLix:
                    {
                        throw new Exception("The action was canceled. Product class not supported by BelviLix.");
                    }
                case ApiStatusCode.ApiStatus_FailureRecordAlreadyExistsButDataIsDifferent:
                    {
                        return false;
                    }
                case ApiStatusCode.ApiStatus_Ok:
                    {
                        return true;
                    }
                default:
                    {
                        throw new Exception("The action was canceled. Unknown status from BelviLix.");
                    }
            }
        }
        #endregion BelviLix For Revit API Result Check

        #endregion Private
    }
}
