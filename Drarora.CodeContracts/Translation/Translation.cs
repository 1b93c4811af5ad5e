/*
 * Holds the shared state of one translation run: settings, library, helper objects, the error
 * list, and maps from host model elements to their translated counterparts. Translated nodes
 * register themselves through the Map methods and find one another through the Find methods.
 * Errors are collected as strings instead of being thrown.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.TypesTable;
using HostOperation = Drarora.Model.OCL.Types.Operation;
using HostProperty = Drarora.Model.OCL.Types.Property;
using Operation = Drarora.CodeContracts.Translation.Model.Operation;
using Property = Drarora.CodeContracts.Translation.Model.Property;

namespace Drarora.CodeContracts.Translation
{
    internal class Translation
    {
        private readonly Dictionary<Classifier, IType> types = new Dictionary<Classifier, IType>();
        private readonly Dictionary<HostProperty, Property> properties = new Dictionary<HostProperty, Property>();
        private readonly Dictionary<HostOperation, Operation> operations = new Dictionary<HostOperation, Operation>();
        private readonly Dictionary<VariableDeclaration, IVariable> variables = new Dictionary<VariableDeclaration, IVariable>();

        public TranslationSettings Settings { get; private set; }

        public Implementation.Library Library { get; private set; }

        public TypeUtils TypeUtils { get; private set; }

        public ExpressionUtils ExpressionUtils { get; private set; }

        public List<string> Errors { get; private set; }

        public Translation(TypesTable table, TranslationSettings settings)
        {
            Settings = settings;
            Errors = new List<string>();
            // Library and TypeUtils receive this while construction is still in progress;
            // ExpressionUtils is assigned last.
            Library = new Implementation.Library(this, table.Library);
            TypeUtils = new TypeUtils(table.Library, this);
            ExpressionUtils = new ExpressionUtils(this);
        }

        public void AddError(string message)
        {
            Errors.Add(message);
        }

        public void AddErrorFormat(string format, params object[] args)
        {
            // string.Format throws FormatException when the format refers to more arguments than
            // are given.
            Errors.Add(string.Format(format, args));
        }

        public IType FindType(Classifier type)
        {
            // An unmapped classifier gives null, so callers must check the result.
            return types.GetValueOrDefault(type);
        }

        public void MapType(Classifier type, IType t)
        {
            // Mapping the same key again replaces the earlier entry without an error.
            types[type] = t;
        }

        public Property FindProperty(HostProperty p)
        {
            return properties.GetValueOrDefault(p);
        }

        public void MapProperty(HostProperty p, Property property)
        {
            properties[p] = property;
        }

        public Operation FindOperation(HostOperation o)
        {
            return operations.GetValueOrDefault(o);
        }

        public void MapOperation(HostOperation o, Operation operation)
        {
            operations[o] = operation;
        }

        public IVariable FindVariable(VariableDeclaration v)
        {
            return variables.GetValueOrDefault(v);
        }

        public void MapVariable(VariableDeclaration v, IVariable variable)
        {
            variables[v] = variable;
        }
    }
}
