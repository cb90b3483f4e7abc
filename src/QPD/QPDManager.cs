using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using System;
using System.Data;
using System.IO;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// Writes the temporary product database (QPD) of one air device: a DataSet named QPD with a
    /// Product and a Variant table, saved as XML together with its schema.
    /// </summary>
    public class QPDManager
    {
        private AirDevice airDevice;
        private DataSet database;

        /// <summary>
        /// Names a new file in the application temp folder and opens an empty database for it.
        /// </summary>
        public void OpenTempDb(ref AirDevice airDevice)
        {
            Directory.CreateDirectory(CustomerData.ApplicationTempFolder);
            airDevice.QpdTempFileName = Path.Combine(CustomerData.ApplicationTempFolder, Guid.NewGuid().ToString("N") + ".qpd");
            this.airDevice = airDevice;

            this.database = new DataSet("QPD");
            DataTable product = this.database.Tables.Add("Product");
            product.Columns.Add("ProductCode");
            product.Columns.Add("Class");
            product.Columns.Add("PartClassName");
            product.Columns.Add("DeviceType", typeof(int));
            product.Columns.Add("SizingMode", typeof(short));
            DataTable variant = this.database.Tables.Add("Variant");
            variant.Columns.Add("VariantId");
            variant.Columns.Add("ProductCode");
            variant.Columns.Add("Offset", typeof(float));
            variant.Columns.Add("AirFlow", typeof(float));
        }

        public void CreateAirDeviceRecords(AirDevice airDevice)
        {
            this.database.Tables["Product"].Rows.Add(airDevice.ProductCode, airDevice.Class, airDevice.PartClassName, airDevice.DeviceType, airDevice.SizingMode);
            foreach (AirDeviceVariant variant in airDevice.Variants)
            {
                this.database.Tables["Variant"].Rows.Add(variant.VariantId, variant.ProductCode, variant.Offset, variant.AirFlow);
            }
        }

        /// <summary>
        /// Copies the records of the product's own database.
        /// </summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice)
        {
            airDevice.QpdMemoryStream.Position = 0;
            this.database.ReadXml(airDevice.QpdMemoryStream, XmlReadMode.IgnoreSchema);
        }

        /// <summary>
        /// Saves the database to its file, which becomes the air device's database stream.
        /// </summary>
        public void CloseDB()
        {
            this.database.WriteXml(this.airDevice.QpdTempFileName, XmlWriteMode.WriteSchema);
            this.airDevice.QpdMemoryStream = GetDatabaseStream(this.airDevice.QpdTempFileName);
        }

        public MemoryStream GetDatabaseStream(string file)
        {
            return new MemoryStream(File.ReadAllBytes(file));
        }

        public void DeleteDB(string file)
        {
            File.Delete(file);
        }

        public int GetPartClassId(string partClassName)
        {
            return Welvidor.RevitCommonUtils.QpdUtils.partClassNameToId(partClassName);
        }
    }
}
