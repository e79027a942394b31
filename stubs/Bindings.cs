// Stand-in for the Revit API (Autodesk.Revit.DB): parameter definitions and the document's binding map,
// which gives the elements of a binding's categories its parameter.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum BuiltInParameterGroup { PG_IDENTITY_DATA }

    public enum ParameterType { Text, URL, Length, Area, Volume }

    public abstract class Definition
    {
        public string Name { get; internal set; }
    }

    /// <summary>A parameter definition held in the document.</summary>
    public class InternalDefinition : Definition
    {
        public ElementId Id { get; internal set; }
        public bool VariesAcrossGroups { get; private set; }

        public void SetAllowVaryBetweenGroups(Document document, bool allowVaryBetweenGroups)
        {
            VariesAcrossGroups = allowVaryBetweenGroups;
        }
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories; }

        internal CategorySet Categories { get; }

        internal bool Covers(Element element) =>
            element.isType == this is TypeBinding && Categories.Any(c => c.Id.IntegerValue == element.categoryId);
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categories) : base(categories) { }
    }

    public class TypeBinding : ElementBinding
    {
        public TypeBinding(CategorySet categories) : base(categories) { }
    }

    public class BindingMap
    {
        internal readonly List<KeyValuePair<InternalDefinition, ElementBinding>> entries = new List<KeyValuePair<InternalDefinition, ElementBinding>>();
        private readonly Document document;

        internal BindingMap(Document document) { this.document = document; }

        /// <summary>
        /// Binds a definition of a shared-parameter file: the document gets its SharedParameterElement.
        /// False when a definition of that name is already bound.
        /// </summary>
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup parameterGroup)
        {
            return Bind(((ExternalDefinition)definition).Name, new SharedParameterElement(), (ElementBinding)binding);
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(entries);

        internal bool Bind(string name, ParameterElement element, ElementBinding binding)
        {
            if (entries.Any(e => e.Key.Name == name))
                return false;
            element.Name = name;
            document.Add(element);
            entries.Add(new KeyValuePair<InternalDefinition, ElementBinding>(new InternalDefinition { Name = name, Id = element.Id }, binding));
            return true;
        }
    }

    /// <summary>Walks the bindings as they stood at Reset, so deleting during a walk is safe.</summary>
    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<InternalDefinition, ElementBinding>> source;
        private List<KeyValuePair<InternalDefinition, ElementBinding>> items;
        private int index;

        internal DefinitionBindingMapIterator(List<KeyValuePair<InternalDefinition, ElementBinding>> source)
        {
            this.source = source;
            Reset();
        }

        public void Reset()
        {
            items = source.ToList();
            index = -1;
        }

        public bool MoveNext() => ++index < items.Count;

        public Definition Key => items[index].Key;
    }

    /// <summary>A definition of a shared-parameter file; Row holds its PARAM line's columns.</summary>
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string[] row)
        {
            Row = row;
            Name = row[2];
        }

        internal string[] Row { get; }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public ParameterType Type { get; }
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public string Description { get; set; } = string.Empty;
    }
}
