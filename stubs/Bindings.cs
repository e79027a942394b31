// Stand-in for the Revit API (Autodesk.Revit.DB): parameter definitions and the document's binding map,
// which gives the elements of a binding's categories its parameter.
using System;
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
            document.CheckModifiable();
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
        /// False when a shared parameter of that GUID is already bound; one of another GUID may have its name.
        /// </summary>
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup parameterGroup)
        {
            document.CheckModifiable();
            var guid = new Guid(((ExternalDefinition)definition).Row[1]);
            if (entries.Any(e => (document.GetElement(e.Key.Id) as SharedParameterElement)?.guid == guid))
                return false;
            Bind(definition.Name, new SharedParameterElement { guid = guid }, (ElementBinding)binding);
            return true;
        }

        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(entries);

        internal void Bind(string name, ParameterElement element, ElementBinding binding)
        {
            element.Name = name;
            document.Add(element);
            entries.Add(new KeyValuePair<InternalDefinition, ElementBinding>(new InternalDefinition { Name = name, Id = element.Id }, binding));
        }
    }

    /// <summary>Walks the bindings; once the map gains or loses one, the walk can't go on.</summary>
    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<InternalDefinition, ElementBinding>> source;
        private int count;
        private int index;

        internal DefinitionBindingMapIterator(List<KeyValuePair<InternalDefinition, ElementBinding>> source)
        {
            this.source = source;
            Reset();
        }

        public void Reset()
        {
            count = source.Count;
            index = -1;
        }

        public bool MoveNext()
        {
            if (source.Count != count)
                throw new InvalidOperationException("The binding map changed during the walk.");
            return ++index < count;
        }

        public Definition Key => source[index].Key;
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
