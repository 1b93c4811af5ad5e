/*
 * Turns a PIM schema and its OCL scripts into C# source files by running a fixed sequence of
 * phases. First every script is compiled and its errors collected. Then a translated type is
 * created and registered for each supported bridge classifier, and all of them name their contract
 * classes and then create members. The OCL definitions are resolved in one pass, before the
 * constraints are attached in later passes. The last phases assign names, solve attributes, build
 * code and emit one file per type. Compiler and translator errors are returned through the out
 * list, and files are produced even when errors exist.
 */
using System.Collections.Generic;
using System.Linq;
using Drarora.CodeContracts.Translation;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Bridge;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.TypesTable;
using Drarora.Model.PIM;
using Operation = Drarora.CodeContracts.Translation.Model.Operation;
using Property = Drarora.CodeContracts.Translation.Model.Property;
using Translator = Drarora.CodeContracts.Translation.Translation;

namespace Drarora.CodeContracts
{
    public static class CodeContractsPlugin
    {
        public static List<SourceFile> Translate(PIMSchema schema, TranslationSettings settings, out List<string> errors)
        {
            errors = new List<string>();
            var table = new TypesTable();
            var bridge = new PIMBridge(schema, table);
            var compiler = new OclCompiler(table, bridge);
            var scripts = new List<OclScriptResult>();
            foreach (var text in schema.OclScripts)
            {
                var script = compiler.CompileScript(text);
                errors.AddRange(script.Errors);
                scripts.Add(script);
            }

            // Null settings fall back to a default TranslationSettings.
            var t = new Translator(table, settings ?? new TranslationSettings());
            var global = new Namespace(null);
            var types = new List<ITranslatedType>();
            foreach (var classifier in bridge.Classifiers)
            {
                ITranslatedType type = CreateType(t, classifier, global);
                // A classifier outside the four handled bridge kinds gets no translated type and
                // no mapping.
                if (type == null)
                    continue;
                t.MapType(classifier, type);
                types.Add(type);
            }
            // Every type is mapped before any of them names its contract class. All types name
            // their contract classes before any of them creates members.
            types.ForEach(type => type.NameContractClass(global));
            types.ForEach(type => type.CreateMembers());

            // This pass only makes sure each defined operation and property exists in its owner
            // type, adding it if needed. The attaching passes below then find a member for every
            // definition in every script.
            foreach (var script in scripts)
            {
                script.OperationDefinitions.ForEach(c => FindOperation(t, c.Operation));
                script.PropertyDefinitions.ForEach(c => FindProperty(t, c.Property));
            }
            foreach (var script in scripts)
            {
                script.OperationDefinitions.ForEach(c => FindOperation(t, c.Operation).AddConstraint(c));
                script.PropertyDefinitions.ForEach(c => FindProperty(t, c.Property).AddConstraint(c));
            }
            foreach (var script in scripts)
            {
                foreach (var invariant in script.Invariants)
                {
                    // An invariant whose context does not map to a translated type is dropped
                    // without an error.
                    var type = t.FindType(invariant.Context) as ITranslatedType;
                    if (type != null)
                        type.AddInvariant(invariant);
                }
                script.Preconditions.ForEach(c => FindOperation(t, c.Operation).AddConstraint(c));
                script.Postconditions.ForEach(c => FindOperation(t, c.Operation).AddConstraint(c));
                script.Bodies.ForEach(c => FindOperation(t, c.Operation).AddConstraint(c));
                script.InitialValues.ForEach(c => FindProperty(t, c.Property).AddConstraint(c));
                script.DerivedValues.ForEach(c => FindProperty(t, c.Property).AddConstraint(c));
            }

            // The global namespace assigns its names before each type assigns its own.
            global.Assign(t);
            types.ForEach(type => type.AssignNames());
            types.ForEach(type => type.SolveTypeAttributes());
            types.ForEach(type => type.CreateCode());
            // One source file per translated type, in classifier order.
            var files = types.Select(type => type.CreateSourceFile()).ToList();
            errors.AddRange(t.Errors);
            return files;
        }

        private static ITranslatedType CreateType(Translator t, Classifier classifier, Namespace global)
        {
            if (classifier is PIMBridgeClass)
                return new Class(t, (PIMBridgeClass)classifier, global);
            if (classifier is PIMBridgeInterface)
                return new Interface(t, (PIMBridgeInterface)classifier, global);
            if (classifier is PIMBridgeEnumeration)
                return new Enumeration(t, (PIMBridgeEnumeration)classifier, global);
            if (classifier is PIMBridgeDataType)
                return new DataType(t, (PIMBridgeDataType)classifier, global);
            return null;
        }

        /// <summary>
        /// Returns the already translated operation, or adds it to the owner type. This relies on
        /// the owner having been mapped to an ITranslatedType above.
        /// </summary>
        private static Operation FindOperation(Translator t, Drarora.Model.OCL.Types.Operation operation)
        {
            return t.FindOperation(operation) ?? ((ITranslatedType)t.FindType(operation.Owner)).AddOperation(operation);
        }

        private static Property FindProperty(Translator t, Drarora.Model.OCL.Types.Property property)
        {
            return t.FindProperty(property) ?? ((ITranslatedType)t.FindType(property.Owner)).AddProperty(property);
        }
    }
}
