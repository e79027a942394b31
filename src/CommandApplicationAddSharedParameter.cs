/*
 * Adds a fixed set of shared parameters to the open Revit project and binds a chosen subset of
 * them to element categories. The ribbon command Execute wraps AddSharedParameters in a
 * transaction and passes the option "min". AddSharedParameters points the application at a
 * shared-parameter file that it writes from a resource embedded in DrateNor.dll. It then gets or
 * creates one group and each definition in it through the two helper methods, and inserts type,
 * instance or project-information bindings chosen by the option string. A last pass over the
 * document's bindings lets instance parameters vary between model group instances, and the user's
 * own file path is set back afterwards.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ApplicationServices = Autodesk.Revit.ApplicationServices;
using System;
using System.IO;
using System.Reflection;

namespace DrateNor
{
	/// <summary>
	/// Manual transaction mode: the binding inserts and SetAllowVaryBetweenGroups below change the
	/// model, so AddSharedParameters needs the caller's open transaction. The ribbon command starts
	/// one around it.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class CommandApplicationAddSharedParameter : IExternalCommand
	{
		/// <summary>
		/// Name of the single group in the shared-parameter file that holds every definition below;
		/// GetOrCreateSharedParamsGroup looks it up by this exact name or creates it.
		/// </summary>
		private const string kSharedParamsGroupAPI = "QUAVOVEX Nordic Parameters";
		/// <summary>
		/// Each name below is both the key looked up in the group and the parameter name seen in
		/// the document, and the binding block compares the option string against these names with
		/// ==.
		/// </summary>
		private const string kSharedParamsDefDocumentLink = "QUAVOVEX Doc Link";
		private const string kSharedParamsDefDocumentName = "QUAVOVEX Doc Name";
		private const string kSharedParamsDefManualDocumentLink = "QUAVOVEX Manual Doc Link";
		private const string kSharedParamsDefTag = "QUAVOVEX Tag";
		private const string kSharedParamsDefManualTag = "QUAVOVEX Manual Tag";
		private const string kSharedParamsDefComponentId = "QUAVOVEX Component Type Id";
		private const string kSharedParamsDefClassificationcode = "QUAVOVEX Classificationcode";
		private const string kSharedParamsDefMeasurement = "QUAVOVEX Measurement";
		private const string kSharedParamsDefTender = "QUAVOVEX Tender";
		private const string kSharedParamsDefComponentName = "QUAVOVEX Component Name";
		private const string kSharedParamsDefDate = "QUAVOVEX Date";
		private const string kSharedParamsDefStructure = "QUAVOVEX Structure";
		private const string kSharedParamsDefDiscipline = "QUAVOVEX Discipline";
		private const string kSharedParamsDefContract = "QUAVOVEX Contract";
		private const string kSharedParamsDefGWP = "QUAVOVEX GWP";
		private const string kSharedParamsDefProjectId = "QUAVOVEX Project Id";
		private const string kSharedParamsDefOverride = "QUAVOVEX Override";
		/// <summary>
		/// Names from here to the Custom ones contain the instance marker text that the final pass
		/// tests with Contains, so renaming one without that text stops it from varying between
		/// groups.
		/// </summary>
		private const string kSharedParamsDefInstanceMeasurement = "QUAVOVEX Instance Measurement";
		private const string kSharedParamsDefInstanceTag = "QUAVOVEX Instance Tag";
		private const string kSharedParamsDefInstanceManualTag = "QUAVOVEX Instance Manual Tag";
		private const string kSharedParamsDefInstanceDiscipline = "QUAVOVEX Instance Discipline";
		private const string kSharedParamsDefInstanceTender = "QUAVOVEX Instance Tender";
		private const string kSharedParamsDefInstanceClassificationcode = "QUAVOVEX Instance Classificationcode";
		private const string kSharedParamsDefInstanceDocumentName = "QUAVOVEX Instance Doc Name";
		private const string kSharedParamsDefInstanceDocumentLink = "QUAVOVEX Instance Doc Link";
		private const string kSharedParamsDefInstanceManualDocumentLink = "QUAVOVEX Instance Manual Doc Link";
		private const string kSharedParamsDefInstanceComponentName = "QUAVOVEX Instance Component Name";
		private const string kSharedParamsDefInstanceDate = "QUAVOVEX Instance Date";
		private const string kSharedParamsDefInstanceStructure = "QUAVOVEX Instance Structure";
		/// <summary>
		/// Here the word Instance comes after Component, so this name lacks the instance marker
		/// text and the final pass needs a separate Contains check to include it.
		/// </summary>
		private const string kSharedParamsDefComponentInstanceId = "QUAVOVEX Component Instance Id";
		private const string kSharedParamsDefInstanceContract = "QUAVOVEX Instance Contract";
		private const string kSharedParamsDefInstanceGWP = "QUAVOVEX Instance GWP";
		/// <summary>
		/// The three Custom definitions are bound only by the "custom" option or by their own exact
		/// name; the "all" option does not bind them.
		/// </summary>
		private const string kSharedParamsDefInstanceCustomLength = "QUAVOVEX Instance Custom Length";
		private const string kSharedParamsDefInstanceCustomArea = "QUAVOVEX Instance Custom Area";
		private const string kSharedParamsDefInstanceCustomVolume = "QUAVOVEX Instance Custom Volume";
		/// <summary>
		/// Serves twice: as the suffix of the embedded resource name and as the file name written
		/// under the Resources folder.
		/// </summary>
		private const string _shared_parameters_filename = "DraveRioSharedParameters.txt";

		/// <summary>
		/// Ribbon entry point that binds only the "min" subset; other options can be passed only by
		/// calling AddSharedParameters directly.
		/// </summary>
		public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
		{
			UIDocument uidoc = commandData.Application.ActiveUIDocument;
			ApplicationServices.Application app = commandData.Application.Application;
			Document doc = uidoc.Document;
			// The using block disposes the transaction even when AddSharedParameters throws.
			using (Transaction transaction = new Transaction(doc, "Add shared parameters"))
			{
				transaction.Start();
				Result result = AddSharedParameters(ref message, app, doc, "min");
				// Commit runs whatever Result came back, so bindings inserted before a caught
				// failure stay in the model.
				transaction.Commit();
				return result;
			}
		}

		/// <summary>
		/// The option decides which definitions get bound: "all", "min", "manual" and "custom" are
		/// keywords compared ignoring case, and any other value binds only the definition whose
		/// name equals it exactly, case-sensitive. Every definition is fetched or created whatever
		/// the option is, and only the binding step filters. A caller must have a transaction open
		/// on doc.
		/// </summary>
		public static Result AddSharedParameters(ref string message, Autodesk.Revit.ApplicationServices.Application app, Autodesk.Revit.DB.Document doc, string option)
		{
			string shared_param_path;
			// The user's current shared-parameter file path, restored by the finally at the end
			// and also right after the bindings are inserted.
			string shared_params_file_name = app.SharedParametersFilename;
			shared_param_path = Path.GetDirectoryName(Utilities.AppPath) + "\\Resources\\" + _shared_parameters_filename;
			// This must be set before OpenSharedParameterFile below, which opens the file named by
			// SharedParametersFilename.
			app.SharedParametersFilename = shared_param_path;
			// Every return and exception from here on passes the finally at the end, which puts the
			// user's path back.
			try
			{
			Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			string codeBase = assembly.CodeBase;
			UriBuilder uri = new UriBuilder(codeBase);
			// CodeBase is a file URI whose path has percent escapes; UnescapeDataString turns
			// sequences such as %20 back into spaces before the directory part is taken.
			string path = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
			string fileName = string.Format("{0}\\{1}", path, "DrateNor.dll");
			UriBuilder urib = new UriBuilder(fileName);
			string strdllLocation = Uri.UnescapeDataString(urib.Path);   
			// The DLL is read as bytes and loaded from memory, so the embedded resource is taken
			// from the DrateNor.dll that sits next to the executing assembly.
			var bytes = System.IO.File.ReadAllBytes(strdllLocation);
			Assembly assemblyData = Assembly.Load(bytes);
			string content;
			// If no resource has this name, the stream is null and the StreamReader constructor
			// throws ArgumentNullException; that exception is outside the inner catch, so it
			// leaves the method after the finally restores the user's path.
			using (var stream = assemblyData.GetManifestResourceStream("DrateNor.Resources." + _shared_parameters_filename))
			using (var reader = new StreamReader(stream))
				content = reader.ReadToEnd();

			// CreateText creates the file or empties an existing one; the block body is empty, so
			// the file is closed at once.
			using (StreamWriter sw = File.CreateText(shared_param_path))
			{
			}

			// The embedded text replaces the file contents on every run, so edits made to this
			// file on disk are overwritten before it is opened.
			File.WriteAllText(shared_param_path, content);
			// A null result from either the file or the group lookup surfaces here as a null
			// group.
			var sharedParameterDefinitionGroup = GetOrCreateSharedParamsGroup(app.OpenSharedParameterFile(), kSharedParamsGroupAPI);
			if (sharedParameterDefinitionGroup == null)
			{
				message = "Error getting the shared params group.";
				return Result.Failed;
			}
			// Type and instance bindings below are both built on this one category set.
			var categories = Utilities.GetBSCategorySet(doc, app);
			// A second set holding only the Project Information category; only Project Id and
			// Override are bound to it.
			var projectInfoCategories = doc.Application.Create.NewCategorySet();
			var cat = doc.Settings.Categories.get_Item(BuiltInCategory.OST_ProjectInformation);
			projectInfoCategories.Insert(cat);

			// From here each definition is fetched or created in turn, and the first null stops
			// the run with a message naming it, before any binding has been inserted. Text
			// definitions are created with UserModifiable false and URL definitions with true.
			Definition docNameDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefDocumentName, false);
			if (docNameDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Doc Name\".";
				return Result.Failed;
			}

			// URL parameter type with UserModifiable true, unlike the plain text definitions
			// around it.
			Definition docLinkDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.URL, kSharedParamsDefDocumentLink, true);
			if (docLinkDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Doc Link\".";
				return Result.Failed;
			}

			Definition manDocLinkDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.URL, kSharedParamsDefManualDocumentLink, true);
			if (manDocLinkDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Manual Doc Link\".";
				return Result.Failed;
			}

			Definition tagDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefTag, false);
			if (tagDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Tag\".";
				return Result.Failed;
			}

			Definition manTagDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefManualTag, false);
			if (manTagDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Manual Tag\".";
				return Result.Failed;
			}

			Definition typeIdDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefComponentId, false);
			if (typeIdDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Component Type Id\".";
				return Result.Failed;
			}

			Definition classificationCodeDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefClassificationcode, false);
			if (classificationCodeDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Classificationcode\".";
				return Result.Failed;
			}

			Definition measurementDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefMeasurement, false);
			if (measurementDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Measurement\".";
				return Result.Failed;
			}

			Definition tenderDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefTender, false);
			if (tenderDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Tender\".";
				return Result.Failed;
			}

			Definition componentNameDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefComponentName, false);
			if (componentNameDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Component Name\".";
				return Result.Failed;
			}

			// Project Id and Override are later bound to Project Information instead of the
			// element categories.
			Definition projectIdDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefProjectId, false);
			if (projectIdDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Project Id\".";
				return Result.Failed;
			}

			Definition overrideDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefOverride, false);
			if (overrideDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Override\".";
				return Result.Failed;
			}

			Definition contractDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefContract, false);
			if (contractDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Contract\".";
				return Result.Failed;
			}

			Definition dateDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefDate, false);
			if (dateDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Date\".";
				return Result.Failed;
			}

			Definition structureDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefStructure, false);
			if (structureDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Structure\".";
				return Result.Failed;
			}

			Definition disciplineDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefDiscipline, false);
			if (disciplineDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Discipline\".";
				return Result.Failed;
			}

			Definition gwpDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefGWP, false);
			if (gwpDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX GWP\".";
				return Result.Failed;
			}

			// The Instance definitions from here on are later bound with the instance binding
			// instead of the type binding.
			Definition measurementInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceMeasurement, false);
			if (measurementInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Measurement\".";
				return Result.Failed;
			}

			Definition tagInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceTag, false);
			if (tagInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Tag\".";
				return Result.Failed;
			}

			Definition manTagInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceManualTag, false);
			if (manTagInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Manual Tag\".";
				return Result.Failed;
			}
			Definition disciplineInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceDiscipline, false);
			if (disciplineInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Discipline\".";
				return Result.Failed;
			}

			Definition tenderInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceTender, false);
			if (tenderInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Tender\".";
				return Result.Failed;
			}

			Definition classificationCodeInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceClassificationcode, false);
			if (classificationCodeInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Classificationcode\".";
				return Result.Failed;
			}

			Definition docNameInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceDocumentName, false);
			if (docNameInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Doc Name\".";
				return Result.Failed;
			}

			Definition docLinkInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.URL, kSharedParamsDefInstanceDocumentLink, true);
			if (docLinkInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Doc Link\".";
				return Result.Failed;
			}

			Definition manDocLinkInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.URL, kSharedParamsDefInstanceManualDocumentLink, true);
			if (manDocLinkInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Manual Instance Doc Link\".";
				return Result.Failed;
			}

			Definition componentNameInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceComponentName, false);
			if (componentNameInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Component Name\".";
				return Result.Failed;
			}

			Definition dateInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceDate, false);
			if (dateInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Date\".";
				return Result.Failed;
			}

			Definition structureInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceStructure, false);
			if (structureInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Structure\".";
				return Result.Failed;
			}

			Definition componentInstanceIdDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefComponentInstanceId, false);
			if (componentInstanceIdDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Component Instance Id\".";
				return Result.Failed;
			}

			Definition contractInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceContract, false);
			if (contractInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Contract\".";
				return Result.Failed;
			}
			Definition gwpInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Text, kSharedParamsDefInstanceGWP, false);
			if (gwpInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance GWP\".";
				return Result.Failed;
			}
			// Length, Area and Volume use measured parameter types rather than text and are
			// created user-modifiable.
			Definition lengthInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Length, kSharedParamsDefInstanceCustomLength, true);
			if (lengthInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Custom Length\".";
				return Result.Failed;
			}
			Definition areaInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Area, kSharedParamsDefInstanceCustomArea, true);
			if (areaInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Custom Area\".";
				return Result.Failed;
			}
			Definition volumeInstanceDefinition = GetOrCreateSharedParamsDefinition(sharedParameterDefinitionGroup, ParameterType.Volume, kSharedParamsDefInstanceCustomVolume, true);
			if (volumeInstanceDefinition == null)
			{
				message = "Error in creating shared parameter \"QUAVOVEX Instance Custom Volume\".";
				return Result.Failed;
			}

			// Exceptions from creating or inserting bindings land in the catch below, which
			// returns Failed with the exception text; any Insert that ran before the throw has
			// already changed the document.
			try
			{
				// The type and instance bindings share the same category set, so a definition's
				// binding kind alone decides whether it appears on types or on instances.
				InstanceBinding newInstanceBinding = app.Create.NewInstanceBinding(categories);
				TypeBinding newTypeBinding = app.Create.NewTypeBinding(categories);
				InstanceBinding projectInfoBinding = app.Create.NewInstanceBinding(projectInfoCategories);
				// These four flags use CurrentCultureIgnoreCase, so "MIN" or "Min" selects the
				// same subset as "min".
				bool isAll = string.Equals(option, "all", StringComparison.CurrentCultureIgnoreCase);
				bool isMin = string.Equals(option, "min", StringComparison.CurrentCultureIgnoreCase);
				bool isManual = string.Equals(option, "manual", StringComparison.CurrentCultureIgnoreCase);
				bool isCustom = string.Equals(option, "custom", StringComparison.CurrentCultureIgnoreCase);
				// With "min", ten definitions are bound: Project Id and Override on Project
				// Information; Doc Link, Component Type Id, Classificationcode and Date as type
				// parameters; and Instance Classificationcode, Instance Doc Link, Instance Date
				// and Component Instance Id as instance parameters.
				if (isAll || isMin || option == projectIdDefinition.Name)
				{
					// The bool that Insert returns is not read, so whether the definition was
					// newly bound makes no difference to the result.
					doc.ParameterBindings.Insert(projectIdDefinition, projectInfoBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == overrideDefinition.Name)
				{
					doc.ParameterBindings.Insert(overrideDefinition, projectInfoBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// Doc Name is bound only by "all" or by its exact name; "min" leaves it out.
				if (isAll || option == docNameDefinition.Name)
				{
					doc.ParameterBindings.Insert(docNameDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == docLinkDefinition.Name)
				{
					doc.ParameterBindings.Insert(docLinkDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// With "manual", four definitions are bound: Manual Doc Link and Manual Tag as
				// type parameters, and Instance Manual Tag and Instance Manual Doc Link as
				// instance parameters.
				if (isAll || isManual || option == manDocLinkDefinition.Name)
				{
					doc.ParameterBindings.Insert(manDocLinkDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == tagDefinition.Name)
				{
					doc.ParameterBindings.Insert(tagDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isManual || option == manTagDefinition.Name)
				{
					doc.ParameterBindings.Insert(manTagDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == typeIdDefinition.Name)
				{
					doc.ParameterBindings.Insert(typeIdDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == classificationCodeDefinition.Name)
				{
					doc.ParameterBindings.Insert(classificationCodeDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == measurementDefinition.Name)
				{
					doc.ParameterBindings.Insert(measurementDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == tenderDefinition.Name)
				{
					doc.ParameterBindings.Insert(tenderDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == gwpDefinition.Name)
				{
					doc.ParameterBindings.Insert(gwpDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}

				if (isAll || option == componentNameDefinition.Name)
				{
					doc.ParameterBindings.Insert(componentNameDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == dateDefinition.Name)
				{
					doc.ParameterBindings.Insert(dateDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == structureDefinition.Name)
				{
					doc.ParameterBindings.Insert(structureDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == disciplineDefinition.Name)
				{
					doc.ParameterBindings.Insert(disciplineDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == contractDefinition.Name)
				{
					doc.ParameterBindings.Insert(contractDefinition, newTypeBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// Instance-level bindings start here, and each is grouped under Identity Data like
				// the type bindings above.
				if (isAll || option == measurementInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(measurementInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == tagInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(tagInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isManual || option == manTagInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(manTagInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == disciplineInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(disciplineInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == tenderInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(tenderInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == gwpInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(gwpInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// Of the instance definitions, only Classificationcode, Doc Link, Date and
				// Component Instance Id are part of the "min" subset.
				if (isAll || isMin || option == classificationCodeInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(classificationCodeInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == docNameInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(docNameInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == docLinkInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(docLinkInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isManual || option == manDocLinkInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(manDocLinkInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == componentNameInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(componentNameInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == dateInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(dateInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == structureInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(structureInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || isMin || option == componentInstanceIdDefinition.Name)
				{
					doc.ParameterBindings.Insert(componentInstanceIdDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isAll || option == contractInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(contractInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// The Custom measures are bound only with "custom" or their own name, so a run
				// with "all" leaves them unbound.
				if (isCustom || option == lengthInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(lengthInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isCustom || option == areaInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(areaInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				if (isCustom || option == volumeInstanceDefinition.Name)
				{
					doc.ParameterBindings.Insert(volumeInstanceDefinition, newInstanceBinding, BuiltInParameterGroup.PG_IDENTITY_DATA);
				}
				// The user's original shared-parameter file path is restored once the bindings are
				// inserted. If an Insert throws, control jumps to the outer catch and the finally
				// below restores it.
				app.SharedParametersFilename = shared_params_file_name;
				// Second pass over every bound definition in the document, not only those bound in
				// this run. Any existing parameter whose name contains "QUAVOVEX Instance" is
				// included too.
				Definition boundDef = null;
				// Any exception in this pass is caught and ignored, which ends the loop early
				// while the method still returns Succeeded.
				try
				{
					BindingMap map = doc.ParameterBindings;
					DefinitionBindingMapIterator iterator = map.ForwardIterator();
					// Reset puts the iterator before the first entry, so the first MoveNext lands
					// on the first binding.
					iterator.Reset();
					while (iterator.MoveNext())
					{
						// The key is the definition, and its name is what decides whether it
						// qualifies.
						boundDef = iterator.Key;
						// Both the Component Instance Id parameter and every "QUAVOVEX Instance
						// ..." name qualify. This lets their values differ between group instances
						// of the same model group.
						if (boundDef.Name.Contains(kSharedParamsDefComponentInstanceId) || boundDef.Name.Contains("QUAVOVEX Instance"))
						{
							// Entries whose key is not an InternalDefinition are skipped, because
							// SetAllowVaryBetweenGroups is called on that type.
							InternalDefinition internalDefinition = boundDef as InternalDefinition;
							if (internalDefinition != null)
							{
								// Definitions that already vary are left alone, and Custom Length
								// is excluded by exact name. For example, Instance Custom Area
								// qualifies and is switched on, while Instance Custom Length keeps
								// its current setting.
								if (!internalDefinition.VariesAcrossGroups && boundDef.Name != kSharedParamsDefInstanceCustomLength)
									internalDefinition.SetAllowVaryBetweenGroups(doc, true);
							}
						}
					}
				}
				catch (Exception) { }
			}
			catch (Exception ex)
			{
				// Only the exception text is passed back; Execute still commits whatever bindings
				// were inserted before the throw.
				message = ex.Message;
				return Result.Failed;
			}
			// Reached after all selected bindings are inserted, whether or not the
			// vary-between-groups pass finished.
			return Result.Succeeded;
			}
			finally
			{
				// This also runs on the early Failed returns above, which happen before the inner
				// restore is reached.
				app.SharedParametersFilename = shared_params_file_name;
			}
		}

		/// <summary>
		/// Retrieves the specified shared params group by name from the specified shared params file.  If one does not exist, a new
		/// shared params group is created.
		/// </summary>
		/// <param name="sharedParametersFile">The shared params file to check for a group within.</param>
		/// <param name="groupName">The name of the shared params group to look for and create if not found in file.</param>
		/// <returns>The shared params group requested/created</returns>
		public static DefinitionGroup GetOrCreateSharedParamsGroup(DefinitionFile sharedParametersFile, string groupName)
		{
			// A null file or a null Groups gives null here without throwing, so the call below
			// then throws NullReferenceException, which the catch turns into a null result.
			var g = sharedParametersFile?.Groups?.get_Item(groupName);
			if (g == null)
			{
				// Any failure to create the group is reported to the caller as null instead of an
				// exception.
				try { g = sharedParametersFile.Groups.Create(groupName); }
				catch (Exception) { g = null; }
			}
			return g;
		}

		/// <summary>
		/// Retrieves the specified shared params definition by name from the specified shared params group.  If one does not exist, 
		/// a new shared params definition is created.
		/// </summary>
		public static Definition GetOrCreateSharedParamsDefinition(DefinitionGroup defGroup, ParameterType defType, string defName, bool usermodifiable)
		{
			// defGroup must not be null, because this lookup sits outside the try. An existing
			// definition is returned as it is, even if its type or UserModifiable flag differs
			// from the arguments.
			var d = defGroup.Definitions.get_Item(defName);
			if (d == null)
			{
				try
				{
					// New definitions are visible, have an empty description, and are editable by
					// users only when usermodifiable is true.
					ExternalDefinitionCreationOptions defOptions = new ExternalDefinitionCreationOptions(defName, defType)
					{
						Visible = true,
						UserModifiable = usermodifiable,
						Description = string.Empty,
					};
					// A failed Create is turned into null, which the caller reports with a message
					// naming the parameter.
					d = defGroup.Definitions.Create(defOptions);
				}
				catch (Exception) { d = null; }
			}
			return d;
		}
	}
}
