/*
 * Builds a Revit-specific shunt service. The constructor initializes an API client against the
 * Revit UI application, and the two properties report the client's static access state. Initialize
 * stores the Revit application and UI document for later use. ReadPrimaryCircuitDataFromSystem
 * looks up supply and return systems by id and copies their ids and temperatures into a
 * PrimaryCircuit.
 */
using Autodesk.Revit.UI;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.McRevClient;
using BelviLix.Plugins.QPD;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelviLix.Plugins.Products.Revit.Shunt
{
   public class ShuntRevitService : ShuntService
   {
      #region Members
      protected Autodesk.Revit.UI.UIDocument revitUiDoc;
      /// <summary>
      /// Static readonly, so the GUID is generated once per process and every instance of this
      /// service shares the same client id.
      /// </summary>
      private static readonly string BelviLixRevitApiClientId = Guid.NewGuid().ToString();
      private QPDManager qpdManager;

      #endregion

      /// <summary>
      /// Constructor
      /// </summary>
      public ShuntRevitService(Autodesk.Revit.UI.UIControlledApplication revitUiApplication)
      {
         // The client is held only in this local variable; the properties below read static
         // members of McRevApiClient, not this instance.
         McRevApiClient apiClient = new McRevApiClient(BelviLixRevitApiClientId);
         apiClient.Initialize(revitUiApplication);
      }

      
      /// <summary>
      /// Get BelviLix Revit Client
      /// </summary>
      public object MagiRevClient
      {
         get
         {
            return McRevApiClient.ApiAccess;
         }
      }


      /// <summary>
      /// Is BelviLix Loaded
      /// </summary>
      public bool BelviLixLoaded
      {
         get
         {
            if (McRevApiClient.ApiAccessGranted)
            {
               return true;
            }

            return false;
         }
      }


      /// <summary>
      /// Revit application
      /// </summary>
      protected Autodesk.Revit.ApplicationServices.Application RevitApp { get; set; }

      /// <summary>
      /// Initialize
      /// </summary>
      /// <param name="revitApplication"></param>
      /// <param name="revitUiDocument"></param>
      public void Initialize(Autodesk.Revit.ApplicationServices.Application revitApplication, Autodesk.Revit.UI.UIDocument revitUiDocument)
      {
         // Both values stay null until this runs.
         RevitApp = revitApplication;
         revitUiDoc = revitUiDocument;
      }

      public override PrimaryCircuit ReadPrimaryCircuitDataFromSystem(
         List<BelviLixProjectSystem> supplySystems,
         List<BelviLixProjectSystem> returnSystems,
         List<string> systemIds)
      {
         var primaryCircuit = new PrimaryCircuit();
         // Invariant culture keeps the decimal point fixed regardless of the user's locale; for
         // example, 70.5 becomes "70.5" rather than "70,5".
         CultureInfo culture = CultureInfo.InvariantCulture;

         // With exactly two ids, the first must match a supply system and the second a return
         // system, and each temperature comes from its own system's Temp1.
         if (systemIds.Count == 2)
         {
            var primarySupplySystem = supplySystems.Find(system => system.ID == systemIds[0]);
            var primaryReturnSystem = returnSystems.Find(system => system.ID == systemIds[1]);

            primaryCircuit.SystemId1 = primarySupplySystem.ID;
            primaryCircuit.SystemId2 = primaryReturnSystem.ID;
            primaryCircuit.TempSupply = primarySupplySystem.Temp1.ToString(culture);
            primaryCircuit.TempReturn = primaryReturnSystem.Temp1.ToString(culture);
         }
         else
         {
            // With any other count, systemIds must hold at least one id, and only the first is
            // used. That one system supplies both temperatures, Temp1 for supply and Temp2 for
            // return, and SystemId2 is set to "0".
            var primarySupplySystem = supplySystems.Find(system => system.ID == systemIds[0]);

            primaryCircuit.SystemId1 = primarySupplySystem.ID;
            primaryCircuit.SystemId2 = "0";
            primaryCircuit.TempSupply = primarySupplySystem.Temp1.ToString(culture);
            primaryCircuit.TempReturn = primarySupplySystem.Temp2.ToString(culture);
         }

         return primaryCircuit;
      }
   }
}
