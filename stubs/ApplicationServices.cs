// Stand-in for the Revit API (Autodesk.Revit.ApplicationServices and Autodesk.Revit.Creation): the
// session that opens models and shared-parameter files, and the factory for category sets and bindings.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string SharedParametersFilename { get; set; } = string.Empty;

        public string VersionNumber => "2024";

        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>Reads the file that SharedParametersFilename names; null when it can't.</summary>
        public DefinitionFile OpenSharedParameterFile() => DefinitionFile.Open(SharedParametersFilename);

        /// <summary>Opens a model file in the text format of ModelText.</summary>
        public Document OpenDocumentFile(string path) => ModelText.Read(this, path);
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();

        public InstanceBinding NewInstanceBinding(CategorySet categories) => new InstanceBinding(categories);

        public TypeBinding NewTypeBinding(CategorySet categories) => new TypeBinding(categories);
    }
}
