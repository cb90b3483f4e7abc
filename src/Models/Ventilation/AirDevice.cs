using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// An air device product as the product file describes it, with its variants and the one the
    /// user selected.
    /// </summary>
    public class AirDevice
    {
        public string ProductCode { get; set; }

        public string Class { get; set; }

        public string PartClassName { get; set; }

        public int DeviceType { get; set; }

        public short SizingMode { get; set; }

        public List<AirDeviceVariant> Variants { get; set; } = new List<AirDeviceVariant>();

        public int SelectedVariantIndex { get; set; }

        public string QpdTempFileName { get; set; }

        [XmlIgnore]
        public MemoryStream QpdMemoryStream { get; set; }

        /// <summary>
        /// True when the product came with its own product database.
        /// </summary>
        public bool? DatabaseExistent { get; set; }

        public string GetAirDeviceProductCodeAll()
        {
            return this.ProductCode;
        }

        public int GetSelectedVariantIndex()
        {
            return this.SelectedVariantIndex;
        }

        public string GetSelectedVariantId()
        {
            return this.Variants[this.SelectedVariantIndex].VariantId;
        }

        public string GetSelectedVariantProductCodeAll()
        {
            return this.Variants[this.SelectedVariantIndex].ProductCode;
        }

        /// <summary>
        /// Reads a product file; a .qpd file of the same name beside it is the product's own
        /// database.
        /// </summary>
        public static AirDevice Load(string path)
        {
            AirDevice airDevice;
            using (FileStream file = File.OpenRead(path))
            {
                airDevice = (AirDevice)new XmlSerializer(typeof(AirDevice)).Deserialize(file);
            }

            string qpdFile = Path.ChangeExtension(path, ".qpd");
            if (File.Exists(qpdFile))
            {
                airDevice.QpdMemoryStream = new MemoryStream(File.ReadAllBytes(qpdFile));
                airDevice.DatabaseExistent = true;
            }

            return airDevice;
        }
    }
}
