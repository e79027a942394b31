// Stand-in for the Revit API (Autodesk.Revit.DB): a shared-parameter file in Revit's tab-separated text
// format (*META, *GROUP and *PARAM sections). Creating a group or a definition writes the file anew.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DefinitionFile
    {
        private readonly string path;
        private readonly List<string> head = new List<string>();
        internal readonly List<DefinitionGroup> groups = new List<DefinitionGroup>();
        internal readonly List<ExternalDefinition> definitions = new List<ExternalDefinition>();

        private DefinitionFile(string path)
        {
            this.path = path;
            Groups = new DefinitionGroups(this);
        }

        public DefinitionGroups Groups { get; }

        /// <summary>Null when the file is missing or a line is not of the format.</summary>
        internal static DefinitionFile Open(string path)
        {
            if (!File.Exists(path))
                return null;
            var file = new DefinitionFile(path);
            foreach (string line in File.ReadAllLines(path).Where(l => l.Length > 0))
            {
                string[] row = line.Split('\t');
                if (line.StartsWith("#") || row[0] == "*META" || row[0] == "META")
                    file.head.Add(line);
                else if (row[0] == "GROUP" && row.Length == 3 && int.TryParse(row[1], out int id))
                    file.groups.Add(new DefinitionGroup(file, id, row[2]));
                else if (row[0] == "PARAM" && row.Length == 9 && Guid.TryParse(row[1], out _))
                    file.definitions.Add(new ExternalDefinition(row));
                else if (row[0] != "*GROUP" && row[0] != "*PARAM")
                    return null;
            }
            return file;
        }

        internal void Save()
        {
            var lines = new List<string>(head) { "*GROUP\tID\tNAME" };
            lines.AddRange(groups.Select(g => "GROUP\t" + g.id + "\t" + g.Name));
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            lines.AddRange(definitions.Select(d => string.Join("\t", d.Row)));
            File.WriteAllLines(path, lines);
        }
    }

    public class DefinitionGroups
    {
        private readonly DefinitionFile file;

        internal DefinitionGroups(DefinitionFile file) { this.file = file; }

        public DefinitionGroup get_Item(string name) => file.groups.Find(g => g.Name == name);

        public DefinitionGroup Create(string name)
        {
            if (get_Item(name) != null)
                throw new ArgumentException("The group \"" + name + "\" already exists.");
            var group = new DefinitionGroup(file, file.groups.Select(g => g.id + 1).DefaultIfEmpty(1).Max(), name);
            file.groups.Add(group);
            file.Save();
            return group;
        }
    }

    public class DefinitionGroup
    {
        internal readonly int id;

        internal DefinitionGroup(DefinitionFile file, int id, string name)
        {
            this.id = id;
            Name = name;
            Definitions = new Definitions(file, this);
        }

        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions
    {
        private readonly DefinitionFile file;
        private readonly DefinitionGroup group;

        internal Definitions(DefinitionFile file, DefinitionGroup group)
        {
            this.file = file;
            this.group = group;
        }

        public Definition get_Item(string name) => file.definitions.Find(d => d.Name == name && d.Row[5] == group.id.ToString());

        /// <summary>Writes a new definition, with a new GUID, into the group.</summary>
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            // This stub always draws a new GUID, since its options carry none; Revit's
            // ExternalDefinitionCreationOptions has a GUID property that, when set, is used
            // instead.
            var definition = new ExternalDefinition(new[]
            {
                "PARAM", Guid.NewGuid().ToString(), options.Name, options.Type.ToString().ToUpperInvariant(), string.Empty,
                group.id.ToString(), options.Visible ? "1" : "0", options.Description, options.UserModifiable ? "1" : "0"
            });
            file.definitions.Add(definition);
            file.Save();
            return definition;
        }
    }
}
