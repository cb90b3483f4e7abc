/*
 * Declares the one operation a shunt backend must supply: building a primary circuit from the
 * listed supply and return systems and the chosen ids.
 */
using BelviLix.Plugins.McRevClient;
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Shunt
{
    public abstract class ShuntService
    {
        public abstract PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> supplySystems, List<BelviLixProjectSystem> returnSystems, List<string> systemIds);
    }
}
