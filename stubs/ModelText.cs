// Stand-in for a Revit project file: a model as tab-separated text lines, read as Revit opens a project
// and written back as Revit saves it.
// README.md describes the format.
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public static class ModelText
    {
        public static Document Read(Application application, string path)
        {
            var doc = new Document(application, path);
            var opening = new Transaction(doc, "Open");
            opening.Start();
            int number = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                number++;
                string[] row = line.Split('\t');
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    Read(doc, row);
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException)
                {
                    throw new FormatException(path + ": line " + number + ": " + ex.Message, ex);
                }
            }
            opening.Commit();
            return doc;
        }

        /// <summary>Writes the model in the format that Read takes.</summary>
        public static void Write(Document doc, TextWriter writer)
        {
            writer.WriteLine(string.Join("\t", "document", doc.IsFamilyDocument ? "family" : "project", doc.centralPath).TrimEnd('\t'));
            foreach (Category c in doc.Settings.Categories)
                writer.WriteLine(string.Join("\t", "category", c.Id.IntegerValue, c.Name, c.CategoryType == CategoryType.Model ? "model" : "annotation", c.AllowsBoundParameters ? "yes" : "no"));
            foreach (var entry in doc.ParameterBindings.entries)
                writer.WriteLine(string.Join("\t", "parameter", entry.Key.Name, doc.GetElement(entry.Key.Id) is SharedParameterElement ? "shared" : "project",
                    entry.Value is TypeBinding ? "type" : "instance", string.Join(",", entry.Value.Categories.Select(c => c.Id.IntegerValue))));
            foreach (Element e in doc.elements.Where(e => !(e is ParameterElement)))
            {
                if (e is View)
                    writer.WriteLine((e.categoryId == (int)BuiltInCategory.OST_Views ? "view" : "schedule") + "\t" + e.Name);
                else
                    writer.WriteLine(string.Join("\t", new[] { e.isType ? "type" : "instance", e.categoryId.ToString(), e.Name }
                        .Concat(e.GetOrderedParameters().Where(p => p.AsString() != null).Select(p => p.Definition.Name + "=" + p.AsString()))));
            }
        }

        private static void Read(Document doc, string[] row)
        {
            switch (row[0])
            {
                case "document":
                    doc.IsFamilyDocument = row[1] == "family";
                    doc.centralPath = row.Length > 2 ? row[2] : string.Empty;
                    break;
                case "category":
                    doc.Settings.Categories.list.Add(new Category
                    {
                        Id = new ElementId(int.Parse(row[1])),
                        Name = row[2],
                        CategoryType = row[3] == "model" ? CategoryType.Model : CategoryType.Annotation,
                        AllowsBoundParameters = row[4] == "yes"
                    });
                    break;
                case "parameter":
                    var categories = new CategorySet();
                    foreach (string id in row[4].Split(','))
                        categories.Insert(doc.Settings.Categories.get_Item((BuiltInCategory)int.Parse(id)) ?? throw new FormatException("no category " + id));
                    ElementBinding binding = row[3] == "type" ? new TypeBinding(categories) : (ElementBinding)new InstanceBinding(categories);
                    var element = row[2] == "shared" ? new SharedParameterElement() : new ParameterElement();
                    if (doc.ParameterBindings.entries.Any(e => e.Key.Name == row[1]))
                        throw new FormatException("parameter " + row[1] + " is bound twice");
                    doc.ParameterBindings.Bind(row[1], element, binding);
                    break;
                case "type":
                case "instance":
                    int category = int.Parse(row[1]);
                    // Only a line of this category makes a ProjectInfo, so a model without one has
                    // no project information and ProjectInformation gives null, while a Revit
                    // project always has exactly one.
                    Element added = doc.Add(category == (int)BuiltInCategory.OST_ProjectInformation ? new ProjectInfo() : new Element());
                    added.Name = row[2];
                    added.categoryId = category;
                    added.isType = row[0] == "type";
                    foreach (string value in row.Skip(3))
                    {
                        string name = value.Substring(0, Math.Max(0, value.IndexOf('=')));
                        Parameter parameter = added.GetParameters(name).FirstOrDefault() ?? throw new FormatException(row[2] + " has no parameter \"" + name + "\"");
                        parameter.Set(value.Substring(name.Length + 1));
                    }
                    break;
                case "view":
                case "schedule":
                    doc.Add(new View
                    {
                        categoryId = (int)(row[0] == "view" ? BuiltInCategory.OST_Views : BuiltInCategory.OST_Schedules)
                    }).Name = row[1];
                    break;
                default:
                    throw new FormatException("unknown line \"" + row[0] + "\"");
            }
        }
    }
}
