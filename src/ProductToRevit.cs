/*
 * Inserts one product into the active Revit document as a loadable family and places instances of
 * it. AddProduct opens a transaction group and runs the steps in a fixed order. RenameRfa first
 * picks a family name that does not clash with a same-named family of another part class.
 * CreateFamily then builds the family from the product database stream. CreateFamilyInstance
 * places it, and SetInstanceParams writes offset and air flow. The family symbol passes from
 * creation to placement through a field, so the steps cannot be reordered, and an exception at any
 * step rolls the whole group back.
 */
using Welvidor.RevitAPI.Element;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelviLix.Plugins.Products.Revit
{
    /// <summary>
    /// Holds the data for one insert. A new object is needed per product because RenameRfa,
    /// CreateFamily and CreateFamilyInstance share their results through fields.
    /// </summary>
    public  class ProductToRevit
    {
        private string appName;
        private Autodesk.Revit.ApplicationServices.Application app;
        private Autodesk.Revit.UI.UIDocument uiDoc;
        private string rfaName;
        private string newRfaName;
        private string variantId;
        private short sizingMode;
        /// <summary>
        /// Compared with the HVAC_PartClass value stored on existing family symbols to decide
        /// whether a same-named family is the same product class.
        /// </summary>
        private uint partClassId;
        /// <summary>
        /// Product database stream handed to the family creator as its source.
        /// </summary>
        private MemoryStream qpdMemoryStream;
        /// <summary>
        /// Written to each placed instance as its elevation, in millimetres.
        /// </summary>
        private float offset;
        /// <summary>
        /// Written to each placed instance as duct flow, in litres per second.
        /// </summary>
        private float airFlow;
        /// <summary>
        /// Filled by reference in CreateFamily and read by CreateFamilyInstance; stays null if
        /// creation never assigns it.
        /// </summary>
        private Autodesk.Revit.DB.FamilySymbol familySymbol;
        /// <summary>
        /// Started in AddProduct. It is rolled back inside CreateFamily on failure and committed by
        /// AddProduct on success.
        /// </summary>
        private Autodesk.Revit.DB.Transaction transaction;


        public ProductToRevit(string appName, Autodesk.Revit.ApplicationServices.Application revitApp, Autodesk.Revit.UI.UIDocument revitUiDoc, string productCodeAll, string variantId, short sizingMode,
            string qpdClassName, MemoryStream qpdStream, float offset, float airFlow)
        {
            this.appName = appName;
            this.app = revitApp;
            this.uiDoc = revitUiDoc;
            this.rfaName = productCodeAll;
            this.variantId = variantId;
            this.sizingMode = sizingMode;
            // The id from the class name is stored as uint to match the cast applied to the
            // parameter values it is compared with.
            this.partClassId = (uint)Welvidor.RevitCommonUtils.QpdUtils.partClassNameToId(qpdClassName);
            this.qpdMemoryStream = qpdStream;
            this.offset = offset;
            this.airFlow = airFlow;

            // Cleaning happens before the copy below, so both the base name and the name finally
            // used are free of the removed characters.
            Welvidor.RevitCommonUtils.StaticUtils.RemoveIllegalRfaCharacters(ref rfaName);
            // Starts equal to the base name and changes only if RenameRfa finds a class conflict.
            newRfaName = rfaName;
        }

        /// <summary>
        /// Returns true only when the family was created and placement reported success. On failure
        /// statusMsg holds the reason. An existing message is kept; an exception only supplies one
        /// when it is empty.
        /// </summary>
        public bool AddProduct(ref string statusMsg)
        {
            bool addProductResult = false;

            // The group's name uses the cleaned base name even when the family ends up renamed, so
            // the undo entry shows the product code.
            using (Autodesk.Revit.DB.TransactionGroup insertProductGroup = new Autodesk.Revit.DB.TransactionGroup(this.uiDoc.Document, "Insert " + this.rfaName))
            {
                insertProductGroup.Start();

                this.transaction = new Autodesk.Revit.DB.Transaction(this.uiDoc.Document, "Create family");
                this.transaction.Start();

                try
                {
                    // Must run before CreateFamily, which reads newRfaName as the family name.
                    RenameRfa();

                    if(CreateFamily(ref statusMsg))
                    {
                        // Committed before placement because SetInstanceParams starts its own
                        // Transaction on the same document.
                        this.transaction.Commit();

                        addProductResult = CreateFamilyInstance(ref statusMsg);
                    }
                    else
                    {
                        // CreateFamily has already rolled back its transaction and written its
                        // messages to statusMsg. This throw only routes control to the group
                        // rollback below.
                        throw new Exception();
                    }

                    // Merges the committed transactions into a single undo step. It is also
                    // reached when CreateFamilyInstance returns false without throwing, so the new
                    // family stays in the document while the method returns false.
                    insertProductGroup.Assimilate();
                }
                catch (Exception exc)
                {
                    // Any exception from renaming, family creation or placement undoes every step
                    // of this insert. One that left no status message gives its own.
                    if (string.IsNullOrEmpty(statusMsg))
                    {
                        statusMsg = exc.Message;
                    }
                    insertProductGroup.RollBack();
                }
            }
            return addProductResult;
        }


        /// <summary>
        /// Builds the family with the shared transaction. Returns false after rolling that
        /// transaction back and appending one "objectId: description" line per result message to
        /// statusMsg.
        /// </summary>
        private bool CreateFamily(ref string statusMsg)
        {
            bool createResult = false;

            // Store cached template files to .dll directory of the plugin
            String execPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Templates are looked up in a FamilyTemplates folder beside the plugin assembly.
            String templateDir = String.Format("{0}\\{1}", execPath, "FamilyTemplates");

            // Create family
            Welvidor.RevitCommonUtils.CFamilyCreator familyCreator = new Welvidor.RevitCommonUtils.CFamilyCreator(this.app, this.uiDoc.Document, templateDir);
            Welvidor.RevitCommonUtils.CProductDataSettings prdSel = new Welvidor.RevitCommonUtils.CProductDataSettings
            {
                SourceQb = this.qpdMemoryStream,
                ProductID = this.variantId,
                VariantID = this.variantId,
                SizingMode = this.sizingMode,
                RfaName = this.newRfaName
            };
            
            // On success the creator sets familySymbol through the reference argument.
            Welvidor.RevitCommonUtils.COperationResult opResult = familyCreator.CreateFamily(prdSel, this.transaction, ref this.familySymbol);
            if ((opResult.result == Welvidor.RevitCommonUtils.COperationResult.ResultType.failure))
            {
                this.transaction.RollBack();
                foreach (Welvidor.RevitCommonUtils.COperationResultMessage item in opResult)
                {
                    // Appends rather than replaces: two failure messages give two lines after any
                    // text already in statusMsg.
                    statusMsg += item.objectId + ": " + item.description + Environment.NewLine;
                }
            }
            else
            {
                createResult = true;
            }

            return createResult;
        }

        /// <summary>
        /// Uses one transaction for all instances. Any rejected instance throws before Commit, and
        /// AddProduct then rolls back the whole insert.
        /// </summary>
        private void SetInstanceParams(List<Autodesk.Revit.DB.Element> instances)
        {
            using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(this.uiDoc.Document, "Set instance parameters"))
            {
                trans.Start();

                foreach (Autodesk.Revit.DB.Element element in instances)
                {
                    Welvidor.RevitCommonUtils.CElementParameters parameters = new Welvidor.RevitCommonUtils.CElementParameters(element);

                    Autodesk.Revit.DB.FamilyInstance instance = element as Autodesk.Revit.DB.FamilyInstance;
                    if (instance != null)
                    {
                        // A parameter that cannot be set is treated as a failed insert.
                        if(!parameters.setValue(Autodesk.Revit.DB.BuiltInParameter.INSTANCE_ELEVATION_PARAM, offset, Autodesk.Revit.DB.DisplayUnitType.DUT_MILLIMETERS))
                        {
                            throw new Exception();
                        }

                        // Counts only HVAC-domain connectors. Piping or electrical connectors on
                        // the same instance do not affect which flow parameter is used.
                        int hvacConnectors = 0;
                        foreach (Autodesk.Revit.DB.Connector connector in instance.MEPModel.ConnectorManager.Connectors)
                        {
                            if (connector.Domain == Autodesk.Revit.DB.Domain.DomainHvac)
                            {
                                hvacConnectors++;
                            }
                        }

                        if (hvacConnectors > 0)
                        {
                            // One duct connector: flow goes to the built-in duct flow parameter.
                            // Two or more (for example supply and exhaust) go to the HVAC_DuctFlow
                            // shared parameter instead.
                            if (hvacConnectors == 1)
                            {
                                if (!parameters.setValue(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FLOW_PARAM, airFlow, Autodesk.Revit.DB.DisplayUnitType.DUT_LITERS_PER_SECOND))
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                if (!parameters.setValue(Welvidor.RevitCommonUtils.CSharedParamId.HVAC_DuctFlow, airFlow, Autodesk.Revit.DB.DisplayUnitType.DUT_LITERS_PER_SECOND))
                                {
                                    throw new Exception();
                                }
                            }
                        }
                        else
                        {
                            // An instance with no HVAC connector cannot carry air flow, so it
                            // fails the insert.
                            throw new Exception();
                        }
                    }
                    else
                    {
                        // Placed elements that are not family instances also fail the insert.
                        throw new Exception();
                    }
                }

                trans.Commit();
            }
        }

        /// <summary>
        /// Returns true when a family symbol exists and placement does not throw. If placeInstances
        /// returns null, the result is still true and no parameters are set. An exception from
        /// placement or from setting the parameters is passed on, so the whole insert rolls back.
        /// </summary>
        private bool CreateFamilyInstance(ref string statusMsg)
        {
            bool instanceCreated = false;

            try
            {
                if (this.familySymbol != null)
                {
                    Welvidor.RevitCommonUtils.CInstanceCreator instancePlacement = new Welvidor.RevitCommonUtils.CInstanceCreator(this.app, this.uiDoc, this.familySymbol);
                    List<Autodesk.Revit.DB.Element> instances = instancePlacement.placeInstances();

                    if (instances != null)
                    {
                        SetInstanceParams(instances);
                    }

                    instanceCreated = true;
                }
                else
                {
                    statusMsg = "Family symbol is null.";
                }
            }
            catch(Exception)
            {
                // The rethrow keeps AddProduct from replacing this message, since its catch only
                // fills an empty statusMsg.
                statusMsg = "Family instance creation failed.";
                throw;
            }

            return instanceCreated;
        }

        /// <summary>
        /// Leaves newRfaName equal to rfaName unless ValidateRfaFileName reports a class conflict.
        /// It then tries numbered names until one is free or belongs to a family of the same class.
        /// </summary>
        private void RenameRfa()
        {
            if (!ValidateRfaFileName()) // Product with same name but different class found
            {
                bool nameConflict = true;
                // Suffixes start at 0001 and are padded to four digits; past 9999 the number
                // simply grows wider.
                int count = 1;

                while(nameConflict)
                {
                    // If the base name ends in "_" no extra separator is added. For example, "ABC_"
                    // becomes "ABC_0001", while "ABC" becomes "ABC_0001" too.
                    if (rfaName.Substring(rfaName.Length - 1).Equals("_"))
                    {
                        newRfaName = string.Format("{0}{1}", rfaName, count.ToString("0000"));
                    }
                    else
                    {
                        newRfaName = string.Format("{0}_{1}", rfaName, count.ToString("0000"));
                    }
                    count++;

                    // Family names are matched without regard to case, so "abc_0001" blocks
                    // "ABC_0001".
                    IEnumerable<Autodesk.Revit.DB.Family> families = new Autodesk.Revit.DB.FilteredElementCollector(this.uiDoc.Document).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Family))).Cast<Autodesk.Revit.DB.Family>().Where(family => family.Name.ToLower().Equals(this.newRfaName.ToLower()));
                    if ((families != null) && (families.Count() > 0))
                    {
                        foreach (Autodesk.Revit.DB.Family family in families)
                        {
                            IList<Autodesk.Revit.DB.ElementId> ids = family.GetFamilySymbolIds();
                            foreach (Autodesk.Revit.DB.ElementId id in ids)
                            {
                                Autodesk.Revit.DB.Element element = this.uiDoc.Document.GetElement(id);
                                Welvidor.RevitCommonUtils.CElementParameters parameters = new Welvidor.RevitCommonUtils.CElementParameters(element);

                                int elementClassParameter = 0;
                                parameters.tryGetValue(Welvidor.RevitCommonUtils.CParamId.HVAC_PartClass, ref elementClassParameter);

                                // A same-named family is reused if any of its symbols has this
                                // part class. Example: "ABC" clashes, "ABC_0001" has only other
                                // classes, and no "ABC_0002" exists, so "ABC_0002" is chosen.
                                if (((uint)elementClassParameter) == this.partClassId)
                                {
                                    nameConflict = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // No family has this name, so it is free to use.
                        nameConflict = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no family has the base name (case-insensitive), or when every symbol
        /// of such families has this part class. It returns false at the first symbol with a
        /// different class.
        /// </summary>
        private bool ValidateRfaFileName()
        {
            IEnumerable<Autodesk.Revit.DB.Family> families = new Autodesk.Revit.DB.FilteredElementCollector(this.uiDoc.Document).WherePasses(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.Family))).Cast<Autodesk.Revit.DB.Family>().Where(family => family.Name.ToLower().Equals(this.rfaName.ToLower()));

            if((families != null) && (families.Count() > 0))
            {
                foreach(Autodesk.Revit.DB.Family family in families)
                {
                    IList<Autodesk.Revit.DB.ElementId> ids = family.GetFamilySymbolIds();
                    foreach (Autodesk.Revit.DB.ElementId id in ids)
                    {
                        Autodesk.Revit.DB.Element element = this.uiDoc.Document.GetElement(id);
                        Welvidor.RevitCommonUtils.CElementParameters parameters = new Welvidor.RevitCommonUtils.CElementParameters(element);
                             
                        int classId = 0;
                        parameters.tryGetValue(Welvidor.RevitCommonUtils.CParamId.HVAC_PartClass, ref classId);

                        // The stored int is reinterpreted as uint before comparing, matching how
                        // partClassId was cast.
                        if(((uint)classId) != this.partClassId)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    
    }
}
