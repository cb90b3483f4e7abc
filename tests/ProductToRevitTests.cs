using Autodesk.Revit.DB;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Products.Revit.Ventilation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace BelviLix.Plugins.Products.Revit.Tests
{
    public class ProductToRevitTests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each test, so every test starts from
        /// its own empty document.
        /// </summary>
        private readonly Autodesk.Revit.UI.UIDocument uiDoc = new Autodesk.Revit.UI.UIDocument(new Document(), new View { ViewType = ViewType.FloorPlan });

        /// <summary>
        /// Inserts variant V1 of a Diffuser, 304.8 mm high with 28.316846592 L/s, from a product
        /// database that holds variantInDatabase.
        /// </summary>
        private bool AddProduct(string productCode, ref string statusMsg, string variantInDatabase = "V1")
        {
            // The product always asks for variant "V1" in the ProductToRevit constructor below.
            // Passing another id here therefore leaves V1 out of the database the insert reads.
            AirDevice airDevice = new AirDevice { ProductCode = productCode, Class = "Diffuser", Variants = { new AirDeviceVariant { VariantId = variantInDatabase } } };
            VentilationRevitService service = new VentilationRevitService(new Autodesk.Revit.UI.UIControlledApplication());
            // The database file is deleted right after it is made, and the insert below still
            // reads airDevice.QpdMemoryStream. The tests therefore expect the insert to work from
            // the in-memory copy alone.
            QpdDatabaseTests.RunServiceStep(service, "CreateTempDatabase", ref airDevice);
            QpdDatabaseTests.RunServiceStep(service, "DeleteTempDatabase", ref airDevice);

            // 304.8 mm is one foot and 28.316846592 L/s is one cubic foot per second. Revit stores
            // length in feet and flow in cubic feet per second, so the placed instances are
            // expected to hold exactly 1.0 for both.
            ProductToRevit product = new ProductToRevit("Ventilation", new Autodesk.Revit.ApplicationServices.Application(), this.uiDoc, productCode, "V1", 0, "Diffuser", airDevice.QpdMemoryStream, 304.8f, 28.316846592f);
            return product.AddProduct(ref statusMsg);
        }

        private List<T> Elements<T>()
        {
            return new FilteredElementCollector(this.uiDoc.Document).WherePasses(new ElementClassFilter(typeof(T))).Cast<T>().ToList();
        }

        private string FamilyNames()
        {
            // Names are sorted and joined with commas, so the result can be compared with a fixed
            // string whatever order the collector returns.
            return string.Join(",", Elements<Family>().Select(family => family.Name).OrderBy(name => name));
        }

        [Fact]
        public void AddProduct_CreatesTheFamilyAndSetsEachPlacedInstanceInInternalUnits()
        {
            string statusMsg = string.Empty;
            this.uiDoc.QueuedClicks = 2;

            Assert.True(AddProduct("AD:100/200", ref statusMsg));

            // The characters ':' and '/' cannot appear in an .rfa name, so "AD:100/200" is
            // expected to become the family "AD100200".
            Assert.Equal("AD100200", FamilyNames());
            List<FamilyInstance> instances = Elements<FamilyInstance>();
            Assert.Equal(2, instances.Count);
            foreach (FamilyInstance instance in instances)
            {
                Assert.Equal(1.0, instance.LookupParameter("INSTANCE_ELEVATION_PARAM").AsDouble(), 6);
                Assert.Equal(1.0, instance.LookupParameter("RBS_DUCT_FLOW_PARAM").AsDouble(), 6);
            }
        }

        /// <summary>
        /// A family with the product's name is reused when its type carries the same part class.
        /// Otherwise the next free four-digit suffix is added. For example, "AD" taken by a Grille
        /// gives "AD_0001". "ABC_" with ABC_ and ABC_0001 both Grilles gives "ABC_0002", with no
        /// second underscore because the code already ends in one.
        /// </summary>
        [Theory]
        [InlineData("AD", "AD", "Grille", "AD,AD_0001")]
        [InlineData("AD", "AD", "Diffuser", "AD")]
        [InlineData("ABC_", "ABC_,ABC_0001", "Grille", "ABC_,ABC_0001,ABC_0002")]
        public void AddProduct_NameTakenByAFamily_RenamesOnlyForAnotherPartClass(string productCode, string existingFamilies, string existingPartClass, string expectedFamilies)
        {
            foreach (string name in existingFamilies.Split(','))
            {
                Family family = new Family { Name = name };
                this.uiDoc.Document.Add(family);
                FamilySymbol symbol = new FamilySymbol(family) { Name = "Existing" };
                this.uiDoc.Document.Add(symbol);
                // The part class goes through the same name-to-id mapping as the product's own
                // Class. A "Diffuser" here therefore matches the inserted Diffuser.
                symbol.LookupParameter("HVAC_PartClass").Set(Welvidor.RevitCommonUtils.QpdUtils.partClassNameToId(existingPartClass));
            }

            string statusMsg = string.Empty;
            Assert.True(AddProduct(productCode, ref statusMsg));

            Assert.Equal(expectedFamilies, FamilyNames());
        }

        [Fact]
        public void AddProduct_VariantMissingFromDatabase_FailsAndLeavesTheDocumentUnchanged()
        {
            string statusMsg = string.Empty;
            this.uiDoc.QueuedClicks = 1;

            // The database holds only V2 while the product asks for V1, so the insert must fail.
            Assert.False(AddProduct("AD", ref statusMsg, "V2"));

            // The status message is expected to begin with the failing variant's id followed by ":
            // ".
            Assert.StartsWith("V1: ", statusMsg);
            // Not even a family may be added when the variant check fails.
            Assert.Empty(Elements<Element>());
        }

        [Fact]
        public void AddProduct_NoClick_SucceedsWithoutInstances()
        {
            string statusMsg = string.Empty;

            // With no clicks queued, the placement yields nothing, yet the insert still counts as
            // a success and the family stays in the document.
            Assert.True(AddProduct("AD", ref statusMsg));

            Assert.Equal("AD", FamilyNames());
            Assert.Empty(Elements<FamilyInstance>());
        }
    }
}
