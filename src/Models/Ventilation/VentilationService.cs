namespace BelviLix.Plugins.Models.Ventilation
{
    public abstract class VentilationService
    {
        /// <summary>
        /// Returns the product code of the inserted variant, or null when nothing was inserted.
        /// </summary>
        public abstract string InsertAirDevice(AirDevice airDevice);
    }
}
