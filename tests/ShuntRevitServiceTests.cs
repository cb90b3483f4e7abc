/*
 * Tests ShuntRevitService.ReadPrimaryCircuitDataFromSystem under German culture, where the decimal
 * separator is a comma. It checks that temperatures are still written with a point, and how one or
 * two selected system ids fill the primary circuit.
 */
using BelviLix.Plugins.McRevClient;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.Products.Revit.Shunt;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace BelviLix.Plugins.Products.Revit.Tests
{
    public class ShuntRevitServiceTests
    {
        [Fact]
        public void ReadPrimaryCircuitDataFromSystem_TwoOrOneSystems_WritesTemperaturesWithAPoint()
        {
            CultureInfo userCulture = CultureInfo.CurrentCulture;
            // The culture is restored in finally so later tests, which run one at a time, see the
            // user's culture again.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ShuntRevitService service = new ShuntRevitService(new Autodesk.Revit.UI.UIControlledApplication());
                List<BelviLixProjectSystem> supplySystems = new List<BelviLixProjectSystem> { new BelviLixProjectSystem("S", "Supply", MagiDefines.EWA_SystemType.EWA_SupplySystem, string.Empty, Utils.PipeSystemType.HydraulicPrimary, 70.5, 40.25) };
                List<BelviLixProjectSystem> returnSystems = new List<BelviLixProjectSystem> { new BelviLixProjectSystem("R", "Return", MagiDefines.EWA_SystemType.EWA_ReturnSystem, string.Empty, Utils.PipeSystemType.HydraulicPrimary, 50.5, 0) };

                // With both ids selected, the second id and the return temperature come from the
                // return system: "R" and 50.5.
                PrimaryCircuit separate = service.ReadPrimaryCircuitDataFromSystem(supplySystems, returnSystems, new List<string> { "S", "R" });
                Assert.Equal(new[] { "S", "R", "70.5", "50.5" }, new[] { separate.SystemId1, separate.SystemId2, separate.TempSupply, separate.TempReturn });

                // With only the supply id selected, the second id is "0". The return temperature
                // is then taken from the supply system's second value, 40.25.
                PrimaryCircuit single = service.ReadPrimaryCircuitDataFromSystem(supplySystems, returnSystems, new List<string> { "S" });
                Assert.Equal(new[] { "S", "0", "70.5", "40.25" }, new[] { single.SystemId1, single.SystemId2, single.TempSupply, single.TempReturn });
            }
            finally
            {
                CultureInfo.CurrentCulture = userCulture;
            }
        }
    }
}
