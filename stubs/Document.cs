// Stand-in for the Revit API (Autodesk.Revit.DB): a plain in-memory Revit document with its categories,
// elements, parameters, views, filters and transactions. A change needs an open transaction and applies at
// once; RollBack does not undo it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        OST_Views = -2000279,
        OST_Schedules = -2000573,
        OST_ProjectInformation = -2003101
    }

    public enum CategoryType { Model, Annotation }

    public class ElementId
    {
        public ElementId(int value) { IntegerValue = value; }

        public int IntegerValue { get; }
    }

    /// <summary>
    /// Empty in this stub; Revit's ElementSet holds elements and offers Insert, Contains and Size.
    /// </summary>
    public class ElementSet
    {
    }

    public class Category
    {
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public CategoryType CategoryType { get; internal set; }
        public bool AllowsBoundParameters { get; internal set; }
    }

    public class Categories : IEnumerable<Category>
    {
        internal readonly List<Category> list = new List<Category>();

        public Category get_Item(BuiltInCategory category) => list.Find(c => c.Id.IntegerValue == (int)category);

        public IEnumerator<Category> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> list = new List<Category>();

        public bool Insert(Category category)
        {
            if (Contains(category))
                return false;
            list.Add(category);
            return true;
        }

        public bool Contains(Category category) => list.Contains(category);

        public IEnumerator<Category> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class Element
    {
        internal Document doc;
        internal int categoryId;
        internal bool isType;
        private readonly Dictionary<InternalDefinition, Parameter> values = new Dictionary<InternalDefinition, Parameter>();

        public ElementId Id { get; internal set; }
        public virtual string Name { get; set; }
        public bool IsValidObject { get; internal set; } = true;

        /// <summary>The parameters of the bindings that cover this element's category and kind.</summary>
        public IList<Parameter> GetOrderedParameters()
        {
            // Only parameters from the binding map appear here; in Revit an element also has its
            // built-in parameters.
            var bound = doc.ParameterBindings.entries.Where(e => e.Value.Covers(this)).Select(e => e.Key);
            return bound.Select(d => values.TryGetValue(d, out var p) ? p : values[d] = new Parameter(d, doc)).ToList();
        }

        public IList<Parameter> GetParameters(string name) => GetOrderedParameters().Where(p => p.Definition.Name == name).ToList();

        public IList<Parameter> Parameters => GetOrderedParameters();
    }

    public class ProjectInfo : Element
    {
    }

    public class ParameterElement : Element
    {
    }

    public class SharedParameterElement : ParameterElement
    {
        internal Guid guid = Guid.NewGuid();
    }

    public class View : Element
    {
        /// <summary>Throws when another view already has the name.</summary>
        public override string Name
        {
            get => base.Name;
            set
            {
                doc?.CheckModifiable();
                if (doc != null && doc.elements.OfType<View>().Any(v => v != this && v.Name == value))
                    throw new ArgumentException("The name \"" + value + "\" is already in use by another view.");
                base.Name = value;
            }
        }
    }

    public class Parameter
    {
        private readonly Document document;
        private string value;

        internal Parameter(Definition definition, Document document)
        {
            Definition = definition;
            this.document = document;
        }

        public Definition Definition { get; }

        /// <summary>The bound user parameters of this stand-in are all writable.</summary>
        public bool IsReadOnly => false;

        public string AsString() => value;

        public bool Set(string value)
        {
            document.CheckModifiable();
            this.value = value;
            return true;
        }
    }

    public class ModelPath
    {
        internal readonly string path;

        internal ModelPath(string path) { this.path = path; }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.path;
    }

    public class Document
    {
        internal readonly List<Element> elements = new List<Element>();
        internal string centralPath = string.Empty;
        internal Transaction openTransaction;
        private int nextId = 1;

        internal Document(Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            ParameterBindings = new BindingMap(this);
        }

        public Application Application { get; }
        public string PathName { get; }
        public bool IsFamilyDocument { get; internal set; }
        public bool IsWorkshared => centralPath.Length > 0;
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; }
        public ProjectInfo ProjectInformation => elements.OfType<ProjectInfo>().FirstOrDefault();

        public ModelPath GetWorksharingCentralModelPath() => new ModelPath(centralPath);

        public Element GetElement(ElementId id) => elements.Find(e => e.Id.IntegerValue == id.IntegerValue);

        /// <summary>Deleting a parameter element also removes its binding, and so its parameter from the elements.</summary>
        public ICollection<ElementId> Delete(ElementId id)
        {
            // Only this element is removed and only its id comes back; Revit also deletes the
            // elements that depend on it and returns all of their ids.
            CheckModifiable();
            Element element = GetElement(id) ?? throw new ArgumentException("The element is not in the document.");
            elements.Remove(element);
            element.IsValidObject = false;
            ParameterBindings.entries.RemoveAll(e => e.Key.Id.IntegerValue == id.IntegerValue);
            return new List<ElementId> { id };
        }

        /// <summary>Any change of the document throws unless one of its transactions is open.</summary>
        internal void CheckModifiable()
        {
            if (openTransaction == null)
                throw new InvalidOperationException("The document can't be changed outside a transaction.");
        }

        internal T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId++);
            element.doc = this;
            elements.Add(element);
            return element;
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly int categoryId;

        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId.IntegerValue; }

        internal override bool Passes(Element element) => element.categoryId == categoryId;
    }

    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }

        internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
    }

    public class FilteredElementCollector
    {
        private IEnumerable<Element> query;

        public FilteredElementCollector(Document document) { query = document.elements; }

        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.Passes);

        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(new ElementId((int)category)));

        public FilteredElementCollector WhereElementIsElementType() => Where(e => e.isType);

        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !e.isType);

        /// <summary>
        /// This stub lists every element when no filter was applied; Revit throws when a collector
        /// is read before any filter is applied.
        /// </summary>
        public IList<Element> ToElements() => query.ToList();

        private FilteredElementCollector Where(Func<Element, bool> predicate)
        {
            query = query.Where(predicate);
            return this;
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;

        /// <summary>
        /// The name is ignored in this stub; Revit keeps it and will not start a transaction that
        /// has none.
        /// </summary>
        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public void Start()
        {
            if (document.openTransaction != null)
                throw new InvalidOperationException("A transaction is already open in the document.");
            document.openTransaction = this;
        }

        public void Commit() => End();

        public void RollBack() => End();

        /// <summary>An open transaction ends here, as a rollback.</summary>
        public void Dispose()
        {
            if (document.openTransaction == this)
                document.openTransaction = null;
        }

        private void End()
        {
            if (document.openTransaction != this)
                throw new InvalidOperationException("The transaction has not been started.");
            document.openTransaction = null;
        }
    }
}
