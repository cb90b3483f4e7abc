using BelviLix.Plugins.McRevClient;
using BelviLix.Plugins.Models.Shunt;
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.UI
{
    public abstract class ShuntApplication : PluginApplication
    {
        protected ShuntApplication(string pluginName, string loggingConfigurationFile) : base(pluginName, loggingConfigurationFile) { }

        public static ShuntService ShuntService { get; set; }

        /// <summary>
        /// The primary circuit read by the last insert command whose system selection was confirmed.
        /// </summary>
        public PrimaryCircuit PrimaryCircuit { get; private set; }

        public virtual void CommandInsert(Version pluginVersion)
        {
            List<BelviLixProjectSystem> supplySystems = new List<BelviLixProjectSystem>();
            List<BelviLixProjectSystem> returnSystems = new List<BelviLixProjectSystem>();
            List<string> systemIds = PrimarySystemSelection(ref supplySystems, ref returnSystems);

            if (systemIds.Count > 0)
            {
                this.PrimaryCircuit = ShuntService.ReadPrimaryCircuitDataFromSystem(supplySystems, returnSystems, systemIds);
            }
        }

        public abstract List<BelviLixProjectSystem> GetBelviLixPipingSystems();

        /// <summary>
        /// Fills both lists and returns the ids of the systems the user chose, none when cancelled.
        /// </summary>
        public abstract List<string> PrimarySystemSelection(ref List<BelviLixProjectSystem> supplySystems, ref List<BelviLixProjectSystem> returnSystems);
    }
}
