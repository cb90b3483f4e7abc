/*
 * Holds one project piping system as an immutable record: the constructor sets every value once
 * and the properties only read them. The selection dialog lists these records and hands back the
 * ID of the one chosen.
 */
using BelviLix.Plugins.Models;

namespace BelviLix.Plugins.McRevClient
{
    /// <summary>
    /// A piping system of the project as the selection dialog lists it; temperatures in degrees
    /// Celsius.
    /// </summary>
    public class BelviLixProjectSystem
    {
        public BelviLixProjectSystem(string id, string name, MagiDefines.EWA_SystemType systemType, string abbreviation, Utils.PipeSystemType pipeSystemType, double temp1, double temp2)
        {
            this.ID = id;
            this.Name = name;
            this.SystemType = systemType;
            this.Abbreviation = abbreviation;
            this.PipeSystemType = pipeSystemType;
            this.Temp1 = temp1;
            this.Temp2 = temp2;
        }

        public string ID { get; }

        public string Name { get; }

        public MagiDefines.EWA_SystemType SystemType { get; }

        public string Abbreviation { get; }

        public Utils.PipeSystemType PipeSystemType { get; }

        /// <summary>
        /// Temp1 and Temp2 are kept exactly as passed, with no check of their range or of their
        /// order.
        /// </summary>
        public double Temp1 { get; }

        public double Temp2 { get; }
    }
}
