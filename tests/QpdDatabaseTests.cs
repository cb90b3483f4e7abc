/*
 * Tests the service's temporary QPD database. RunServiceStep invokes the service's non-public
 * CreateTempDatabase and DeleteTempDatabase by reflection, and ProductToRevitTests reuses it. The
 * theory writes an AirDevice XML file, with or without a .qpd file of the same name beside it. It
 * then loads the file, builds the temp database and checks its records, and finally deletes the
 * database.
 */
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Products.Revit.Ventilation;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Xunit;

// The tests share the application temp folder and the API client's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelviLix.Plugins.Products.Revit.Tests
{
    public class QpdDatabaseTests
    {
        /// <summary>
        /// Runs VentilationRevitService's own CreateTempDatabase or DeleteTempDatabase, which
        /// InsertAirDevice calls around the insert.
        /// </summary>
        internal static void RunServiceStep(VentilationRevitService service, string step, ref AirDevice airDevice)
        {
            object[] arguments = { airDevice };
            // GetMethod finds only non-public instance methods here. A misspelled step name gives
            // null, and the Invoke call then throws.
            typeof(VentilationRevitService).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, arguments);
            // When the invoked method takes its parameter by ref, Invoke writes the new value back
            // into the arguments array. Reading it back keeps the caller's variable current.
            airDevice = (AirDevice)arguments[0];
        }

        /// <summary>
        /// Without a .qpd file, the database is expected to hold the XML file's own variant V1.
        /// With one beside the XML, it holds that file's variant V9 instead.
        /// </summary>
        [Theory]
        [InlineData(false, "V1")]
        [InlineData(true, "V9")]
        public void TempDatabase_HoldsTheProductsRecordsUntilDeleted(bool qpdBeside, string expectedVariantId)
        {
            VentilationRevitService service = new VentilationRevitService(new Autodesk.Revit.UI.UIControlledApplication());
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string productFile = Path.Combine(folder, "AD-100.xml");
            AirDevice product = new AirDevice { ProductCode = "AD-100", Class = "Diffuser", Variants = { new AirDeviceVariant { VariantId = "V1", ProductCode = "AD-100-1", Offset = 2500, AirFlow = 40 } } };
            using (FileStream file = File.Create(productFile))
            {
                new XmlSerializer(typeof(AirDevice)).Serialize(file, product);
            }

            if (qpdBeside)
            {
                AirDevice withOwnDatabase = new AirDevice { ProductCode = "AD-100", Variants = { new AirDeviceVariant { VariantId = "V9" } } };
                RunServiceStep(service, "CreateTempDatabase", ref withOwnDatabase);
                // The .qpd file must share the product file's base name, here AD-100.qpd, to count
                // as the product's own database.
                File.Move(withOwnDatabase.QpdTempFileName, Path.ChangeExtension(productFile, ".qpd"));
            }

            AirDevice airDevice = AirDevice.Load(productFile);
            Assert.Equal(qpdBeside, airDevice.DatabaseExistent == true);
            // Checks that the variant's Offset survives the XML round trip.
            Assert.Equal(2500, airDevice.Variants[0].Offset);

            RunServiceStep(service, "CreateTempDatabase", ref airDevice);
            DataSet database = new DataSet();
            database.ReadXml(airDevice.QpdMemoryStream);
            Assert.Equal("AD-100", database.Tables["Product"].Rows[0]["ProductCode"]);
            // Assert.Single also requires exactly one variant row, so V1 and V9 are never merged.
            Assert.Equal(expectedVariantId, Assert.Single(database.Tables["Variant"].Rows.Cast<DataRow>())["VariantId"]);

            RunServiceStep(service, "DeleteTempDatabase", ref airDevice);
            // The delete step must remove the file named by QpdTempFileName, not just release the
            // stream.
            Assert.False(File.Exists(airDevice.QpdTempFileName));
            Directory.Delete(folder, true);
        }
    }
}
