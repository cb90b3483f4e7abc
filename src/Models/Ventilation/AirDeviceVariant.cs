namespace BelviLix.Plugins.Models.Ventilation
{
    public class AirDeviceVariant
    {
        public string VariantId { get; set; }

        public string ProductCode { get; set; }

        /// <summary>
        /// Elevation of the placed device, in millimetres.
        /// </summary>
        public float Offset { get; set; }

        /// <summary>
        /// Airflow in litres per second.
        /// </summary>
        public float AirFlow { get; set; }
    }
}
