// A plain stand-in for the maker's Revit utility libraries (Welvidor.RevitCommonUtils and
// Welvidor.RevitAPI.Element): the members that src/ calls, working on the Revit stand-in. The
// family creator reads the QPD database (a DataSet saved as XML with its schema).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Welvidor.RevitCommonUtils
{
    public enum CSharedParamId { HVAC_DuctFlow }

    public enum CParamId { HVAC_PartClass }

    public static class QpdUtils
    {
        private enum PartClass { AirTerminal = 1, Diffuser, Grille }

        public static int partClassNameToId(string name)
        {
            PartClass partClass;
            return Enum.TryParse(name, out partClass) && Enum.IsDefined(typeof(PartClass), partClass) ? (int)partClass : 0;
        }
    }

    public static class StaticUtils
    {
        public static void RemoveIllegalRfaCharacters(ref string name)
        {
            name = new string(name.Where(character => "\\/:*?\"<>|{}[];~`".IndexOf(character) < 0).ToArray());
        }
    }

    public class CProductDataSettings
    {
        public MemoryStream SourceQb { get; set; }

        public string ProductID { get; set; }

        public string VariantID { get; set; }

        public short SizingMode { get; set; }

        public string RfaName { get; set; }
    }

    public class COperationResultMessage
    {
        public string objectId;
        public string description;
    }

    public class COperationResult : IEnumerable<COperationResultMessage>
    {
        public enum ResultType { success, failure }

        public ResultType result = ResultType.success;

        private readonly List<COperationResultMessage> messages = new List<COperationResultMessage>();

        public void Fail(string objectId, string description)
        {
            this.result = ResultType.failure;
            this.messages.Add(new COperationResultMessage { objectId = objectId, description = description });
        }

        public IEnumerator<COperationResultMessage> GetEnumerator()
        {
            return this.messages.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CFamilyCreator
    {
        private readonly Autodesk.Revit.DB.Document document;

        public CFamilyCreator(Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.DB.Document document, string templateDir)
        {
            this.document = document;
        }

        /// <summary>
        /// Adds the family settings.RfaName (or takes the one of that name already in the document)
        /// with a type named after the variant, whose part class comes from the product row.
        /// </summary>
        public COperationResult CreateFamily(CProductDataSettings settings, Autodesk.Revit.DB.Transaction transaction, ref Autodesk.Revit.DB.FamilySymbol familySymbol)
        {
            COperationResult operationResult = new COperationResult();
            DataSet database = new DataSet();
            settings.SourceQb.Position = 0;
            database.ReadXml(settings.SourceQb);

            if (!database.Tables["Variant"].Rows.Cast<DataRow>().Any(row => settings.VariantID.Equals(row["VariantId"])))
            {
                operationResult.Fail(settings.VariantID, "The variant is not in the product database.");
                return operationResult;
            }

            Autodesk.Revit.DB.Family family = new Autodesk.Revit.DB.FilteredElementCollector(this.document).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Family))).Cast<Autodesk.Revit.DB.Family>().FirstOrDefault(existing => string.Equals(existing.Name, settings.RfaName, StringComparison.OrdinalIgnoreCase));
            if (family == null)
            {
                family = new Autodesk.Revit.DB.Family { Name = settings.RfaName };
                this.document.Add(family);
            }

            familySymbol = new Autodesk.Revit.DB.FamilySymbol(family) { Name = settings.VariantID };
            this.document.Add(familySymbol);
            familySymbol.LookupParameter(CParamId.HVAC_PartClass.ToString()).Set(QpdUtils.partClassNameToId((string)database.Tables["Product"].Rows[0]["Class"]));
            return operationResult;
        }
    }

    public class CInstanceCreator
    {
        private readonly Autodesk.Revit.UI.UIDocument uiDoc;
        private readonly Autodesk.Revit.DB.FamilySymbol symbol;

        public CInstanceCreator(Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.UI.UIDocument uiDoc, Autodesk.Revit.DB.FamilySymbol symbol)
        {
            this.uiDoc = uiDoc;
            this.symbol = symbol;
        }

        public List<Autodesk.Revit.DB.Element> placeInstances()
        {
            List<Autodesk.Revit.DB.Element> before = Instances();
            this.uiDoc.PromptForFamilyInstancePlacement(this.symbol);
            List<Autodesk.Revit.DB.Element> placed = Instances().Except(before).ToList();
            return placed.Count > 0 ? placed : null;
        }

        private List<Autodesk.Revit.DB.Element> Instances()
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(this.uiDoc.Document).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilyInstance))).ToList();
        }
    }

    public class CElementParameters
    {
        private readonly Autodesk.Revit.DB.Element element;

        public CElementParameters(Autodesk.Revit.DB.Element element)
        {
            this.element = element;
        }

        public bool setValue(Autodesk.Revit.DB.BuiltInParameter id, double value, Autodesk.Revit.DB.DisplayUnitType unit)
        {
            return SetValue(id.ToString(), value, unit);
        }

        public bool setValue(CSharedParamId id, double value, Autodesk.Revit.DB.DisplayUnitType unit)
        {
            return SetValue(id.ToString(), value, unit);
        }

        public bool tryGetValue(CParamId id, ref int value)
        {
            Autodesk.Revit.DB.Parameter parameter = this.element.LookupParameter(id.ToString());
            if (parameter == null)
            {
                return false;
            }

            value = (int)parameter.AsDouble();
            return true;
        }

        private bool SetValue(string name, double value, Autodesk.Revit.DB.DisplayUnitType unit)
        {
            Autodesk.Revit.DB.Parameter parameter = this.element.LookupParameter(name);
            return parameter != null && parameter.Set(Autodesk.Revit.DB.UnitUtils.ConvertToInternalUnits(value, unit));
        }
    }
}

namespace Welvidor.RevitAPI.Element
{
    public static class ElementIter
    {
        public static List<Autodesk.Revit.DB.Plumbing.PipingSystemType> PipingSystemTypes(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.MEPSystemClassification classification)
        {
            return new Autodesk.Revit.DB.FilteredElementCollector(document).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Plumbing.PipingSystemType))).Cast<Autodesk.Revit.DB.Plumbing.PipingSystemType>().Where(type => type.SystemClassification == classification).ToList();
        }
    }
}
