/*
 * Carries the two system ids and the supply and return temperatures of a primary circuit, all held
 * as strings.
 */
namespace BelviLix.Plugins.Models.Shunt
{
    public class PrimaryCircuit
    {
        public string SystemId1 { get; set; }

        public string SystemId2 { get; set; }

        public string TempSupply { get; set; }

        public string TempReturn { get; set; }
    }
}
