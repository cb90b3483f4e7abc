// A plain stand-in for the Revit API, the host program that loads the add-ins. It holds only the
// members that src/, the other stand-ins and the example call; a document is a list of elements,
// and a transaction restores that list on roll-back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { FloorPlan, ProjectBrowser, Elevation, Section }

    public enum Domain { DomainHvac }

    public enum BuiltInParameter { INSTANCE_ELEVATION_PARAM, RBS_DUCT_FLOW_PARAM }

    public enum DisplayUnitType { DUT_MILLIMETERS, DUT_LITERS_PER_SECOND, DUT_CELSIUS }

    public enum MEPSystemClassification { SupplyHydronic, ReturnHydronic }

    public class Document
    {
        internal List<Element> elements = new List<Element>();
        private int lastId;

        public bool IsFamilyDocument { get; set; }

        public void Add(Element element)
        {
            element.Id = new ElementId(++this.lastId);
            element.UniqueId = Guid.NewGuid().ToString();
            element.Document = this;
            this.elements.Add(element);
        }

        public Element GetElement(ElementId id)
        {
            return this.elements.Find(element => element.Id.IntegerValue == id.IntegerValue);
        }
    }

    /// <summary>
    /// There is no Equals or == override here, so two ids with the same IntegerValue differ as
    /// objects; Revit's ElementId compares by value.
    /// </summary>
    public class ElementId
    {
        public ElementId(int id)
        {
            this.IntegerValue = id;
        }

        public int IntegerValue { get; }
    }

    public class Parameter
    {
        private double value;

        public bool Set(double value)
        {
            this.value = value;
            return true;
        }

        public double AsDouble()
        {
            return this.value;
        }
    }

    public class Element
    {
        private readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();

        /// <summary>
        /// The element holds a parameter of each of these names; any other name is not found.
        /// </summary>
        public Element(params string[] parameterNames)
        {
            foreach (string name in parameterNames)
            {
                this.parameters[name] = new Parameter();
            }
        }

        public ElementId Id { get; internal set; }

        public string UniqueId { get; internal set; }

        public Document Document { get; internal set; }

        public string Name { get; set; }

        public Parameter LookupParameter(string name)
        {
            Parameter parameter;
            this.parameters.TryGetValue(name, out parameter);
            return parameter;
        }
    }

    public class Family : Element
    {
        public IList<ElementId> GetFamilySymbolIds()
        {
            return this.Document.elements.OfType<FamilySymbol>().Where(symbol => symbol.Family == this).Select(symbol => symbol.Id).ToList();
        }
    }

    public class FamilySymbol : Element
    {
        public FamilySymbol(Family family) : base("HVAC_PartClass")
        {
            this.Family = family;
        }

        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        /// <summary>
        /// A placed air device: one HVAC connector, an elevation and a duct flow parameter.
        /// </summary>
        public FamilyInstance(FamilySymbol symbol) : base(BuiltInParameter.INSTANCE_ELEVATION_PARAM.ToString(), BuiltInParameter.RBS_DUCT_FLOW_PARAM.ToString())
        {
            this.Name = symbol.Name;
            this.MEPModel.ConnectorManager.Connectors.Add(new Connector { Domain = Domain.DomainHvac });
        }

        public MEPModel MEPModel { get; } = new MEPModel();
    }

    public class MEPModel
    {
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
    }

    public class ConnectorManager
    {
        public List<Connector> Connectors { get; } = new List<Connector>();
    }

    public class Connector
    {
        public Domain Domain { get; set; }
    }

    public class View : Element
    {
        public ViewType ViewType { get; set; }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private List<Element> heldAtStart;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            this.heldAtStart = new List<Element>(this.document.elements);
        }

        public void Commit()
        {
            this.heldAtStart = null;
        }

        public void RollBack()
        {
            // Roll-back restores only the list of elements; parameter values set during the
            // transaction stay in this stub, unlike Revit, which undoes every change.
            this.document.elements = this.heldAtStart;
            this.heldAtStart = null;
        }

        public void Dispose()
        {
            if (this.heldAtStart != null)
            {
                RollBack();
            }
        }
    }

    public class TransactionGroup : Transaction
    {
        public TransactionGroup(Document document, string name) : base(document, name) { }

        public void Assimilate()
        {
            Commit();
        }
    }

    public class ElementClassFilter
    {
        public ElementClassFilter(Type type)
        {
            this.Type = type;
        }

        public Type Type { get; }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            this.elements = document.elements.ToList();
        }

        public FilteredElementCollector WherePasses(ElementClassFilter filter)
        {
            this.elements = this.elements.Where(filter.Type.IsInstanceOfType);
            return this;
        }

        /// <summary>
        /// Iterating with no filter applied yields every element in this stub, unlike Revit, which
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerator<Element> GetEnumerator()
        {
            return this.elements.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Internal units: feet, cubic feet per second and kelvin.
    /// </summary>
    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_MILLIMETERS:
                    return value / 304.8;
                case DisplayUnitType.DUT_LITERS_PER_SECOND:
                    return value / 28.316846592;
                default:
                    return value + 273.15;
            }
        }

        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit)
        {
            switch (unit)
            {
                case DisplayUnitType.DUT_MILLIMETERS:
                    return value * 304.8;
                case DisplayUnitType.DUT_LITERS_PER_SECOND:
                    return value * 28.316846592;
                default:
                    return value - 273.15;
            }
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipingSystemType : Element
    {
        public MEPSystemClassification SystemClassification { get; set; }

        public double FluidTemperature { get; set; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string VersionNumber { get; set; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>
    /// This stub derives from System.ArgumentException; Revit's ArgumentException derives from
    /// Autodesk.Revit.Exceptions.ApplicationException, so catch clauses behave differently.
    /// </summary>
    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            this.Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI
{
    using System.Windows.Media;

    public enum Result { Succeeded, Failed }

    public enum Tab { AddIns }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ElementSet { }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public List<IExternalApplication> LoadedApplications { get; } = new List<IExternalApplication>();

        public RibbonPanel CreateRibbonPanel(Tab tab, string panelName)
        {
            if (this.panels.Exists(panel => panel.Name == panelName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The tab already holds a panel named " + panelName + ".");
            }

            RibbonPanel created = new RibbonPanel { Name = panelName };
            this.panels.Add(created);
            return created;
        }

        public List<RibbonPanel> GetRibbonPanels(Tab tab)
        {
            return this.panels;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public string Name { get; set; }

        /// <summary>
        /// A second item with the same name is added without error in this stub, unlike Revit,
        /// which throws ArgumentException.
        /// </summary>
        public RibbonItem AddItem(PushButtonData itemData)
        {
            PushButton button = new PushButton(itemData);
            this.items.Add(button);
            return button;
        }

        public IList<RibbonItem> GetItems()
        {
            return this.items;
        }
    }

    public class RibbonItem
    {
        public string Name { get; set; }

        public string ItemText { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }
    }

    public class PushButtonData : RibbonItem
    {
        // The images are held as objects, so that the stand-in loads where WPF does not.
        private object image;
        private object largeImage;
        private object toolTipImage;

        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            this.Name = name;
            this.ItemText = text;
            this.AssemblyName = assemblyName;
            this.ClassName = className;
        }

        protected PushButtonData(PushButtonData data) : this(data.Name, data.ItemText, data.AssemblyName, data.ClassName)
        {
            this.ToolTip = data.ToolTip;
            this.LongDescription = data.LongDescription;
            this.image = data.image;
            this.largeImage = data.largeImage;
            this.toolTipImage = data.toolTipImage;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }

        public ImageSource Image
        {
            get { return (ImageSource)this.image; }
            set { this.image = value; }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)this.largeImage; }
            set { this.largeImage = value; }
        }

        public ImageSource ToolTipImage
        {
            get { return (ImageSource)this.toolTipImage; }
            set { this.toolTipImage = value; }
        }
    }

    public class PushButton : PushButtonData
    {
        internal PushButton(PushButtonData data) : base(data) { }
    }

    public class SplitButton : RibbonItem
    {
        /// <summary>
        /// The new button is returned but not kept in the split button in this stub, unlike Revit,
        /// which adds it.
        /// </summary>
        public PushButton AddPushButton(PushButtonData buttonData)
        {
            return new PushButton(buttonData);
        }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application, UIDocument activeUIDocument)
        {
            this.Application = application;
            this.ActiveUIDocument = activeUIDocument;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.View activeView)
        {
            this.Document = document;
            this.ActiveView = activeView;
        }

        public Autodesk.Revit.DB.Document Document { get; }

        public Autodesk.Revit.DB.View ActiveView { get; }

        /// <summary>
        /// The clicks the user will make at the next placement prompt, one instance each.
        /// </summary>
        public int QueuedClicks { get; set; }

        public void PromptForFamilyInstancePlacement(Autodesk.Revit.DB.FamilySymbol symbol)
        {
            // The prompt returns normally once the queued clicks are used up, even when there are
            // none; Revit ends the prompt with an OperationCanceledException when the user
            // cancels.
            for (; this.QueuedClicks > 0; this.QueuedClicks--)
            {
                this.Document.Add(new Autodesk.Revit.DB.FamilyInstance(symbol));
            }
        }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }
}
