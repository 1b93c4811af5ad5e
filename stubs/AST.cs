// Stand-in for the Drarora modelling tool's model library (host): the OCL AST nodes, environments and constraints.
using System.Collections.Generic;
using Drarora.Model.OCL.Types;

namespace Drarora.Model.OCL.AST
{
    public enum VariableKind
    {
        Self,
        Result,
        Parameter,
        Let,
        Iterator,
        Accumulator
    }

    public class Environment
    {
        private readonly Dictionary<string, IModelElement> names = new Dictionary<string, IModelElement>();

        public Environment()
        {
        }

        internal Environment(Environment parent)
        {
            Parent = parent;
        }

        internal Environment Parent { get; }
        internal VariableDeclaration Implicit { get; set; }

        public IModelElement Lookup(string name)
        {
            IModelElement element;
            if (names.TryGetValue(name, out element))
            {
                return element;
            }
            return Parent != null ? Parent.Lookup(name) : null;
        }

        internal Environment Add(string name, IModelElement element)
        {
            names[name] = element;
            return this;
        }
    }

    public class VariableDeclaration : IModelElement
    {
        public VariableDeclaration(string name, Classifier type, OclExpression value, VariableKind kind)
        {
            Name = name;
            PropertyType = type;
            Value = value;
            Kind = kind;
        }

        public string Name { get; }
        public Classifier PropertyType { get; }
        public OclExpression Value { get; }
        public VariableKind Kind { get; }
    }

    public abstract class OclExpression
    {
        public Classifier Type { get; internal set; }
    }

    public class BooleanLiteralExp : OclExpression
    {
        public bool Value { get; internal set; }
    }

    public class IntegerLiteralExp : OclExpression
    {
        public long Value { get; internal set; }
    }

    public class RealLiteralExp : OclExpression
    {
        public double Value { get; internal set; }
    }

    public class StringLiteralExp : OclExpression
    {
        public string Value { get; internal set; }
    }

    public class UnlimitedNaturalLiteralExp : OclExpression
    {
    }

    public class NullLiteralExp : OclExpression
    {
    }

    public class InvalidLiteralExp : OclExpression
    {
    }

    public class EnumLiteralExp : OclExpression
    {
        public EnumerationLiteral ReferredEnumLiteral { get; internal set; }
    }

    public class CollectionLiteralExp : OclExpression
    {
        public CollectionKind Kind { get; internal set; }
        public List<CollectionLiteralPart> Parts { get; } = new List<CollectionLiteralPart>();
    }

    public abstract class CollectionLiteralPart
    {
        public Classifier Type { get; internal set; }
    }

    public class CollectionItem : CollectionLiteralPart
    {
        public OclExpression Item { get; internal set; }
    }

    public class CollectionRange : CollectionLiteralPart
    {
        public OclExpression First { get; internal set; }
        public OclExpression Last { get; internal set; }
    }

    public class TupleLiteralExp : OclExpression
    {
        public Dictionary<string, TupleLiteralPart> Parts { get; } = new Dictionary<string, TupleLiteralPart>();
    }

    public class TupleLiteralPart
    {
        public OclExpression Value { get; internal set; }
        public Classifier Type { get; internal set; }
        public Property Attribute { get; internal set; }
    }

    public class VariableExp : OclExpression
    {
        public VariableExp(VariableDeclaration v)
        {
            ReferredVariable = v;
            Type = v.PropertyType;
        }

        public VariableDeclaration ReferredVariable { get; }
    }

    public class TypeExp : OclExpression
    {
        public Classifier ReferredType { get; internal set; }
    }

    public class IfExp : OclExpression
    {
        public OclExpression Condition { get; internal set; }
        public OclExpression ThenExpression { get; internal set; }
        public OclExpression ElseExpression { get; internal set; }
    }

    public class LetExp : OclExpression
    {
        public VariableDeclaration Variable { get; internal set; }
        public OclExpression InExpression { get; internal set; }
    }

    public class IteratorExp : OclExpression
    {
        public OclExpression Source { get; internal set; }
        public List<VariableDeclaration> Iterator { get; internal set; }
        public OclExpression Body { get; internal set; }
        public string IteratorName { get; internal set; }
    }

    public class IterateExp : OclExpression
    {
        public OclExpression Source { get; internal set; }
        public List<VariableDeclaration> Iterator { get; internal set; }
        public VariableDeclaration Result { get; internal set; }
        public OclExpression Body { get; internal set; }
    }

    public class OperationCallExp : OclExpression
    {
        public OperationCallExp(OclExpression source, bool isPre, Operation op, List<OclExpression> arguments)
        {
            Source = source;
            IsPre = isPre;
            ReferredOperation = op;
            Arguments = arguments;
            Environment = new Environment();
            Type = op != null ? op.GetReturnType() : null;
        }

        public OclExpression Source { get; }
        public List<OclExpression> Arguments { get; }
        public Operation ReferredOperation { get; }
        public bool IsPre { get; }
        public Environment Environment { get; internal set; }
    }

    public class PropertyCallExp : OclExpression
    {
        public OclExpression Source { get; internal set; }
        public Property ReferredProperty { get; internal set; }
        public bool IsPre { get; internal set; }
    }

    public class InvariantWithMessage
    {
        public Classifier Context { get; internal set; }
        public string Name { get; internal set; }
        public OclExpression Constraint { get; internal set; }
        public OclExpression Message { get; internal set; }
    }

    public class OperationPrecondition
    {
        public Operation Operation { get; internal set; }
        public string Name { get; internal set; }
        public OclExpression PreconditionExpression { get; internal set; }
    }

    public class OperationPostcondition
    {
        public Operation Operation { get; internal set; }
        public string Name { get; internal set; }
        public OclExpression PostconditionExpression { get; internal set; }
    }

    public class OperationBody
    {
        public Operation Operation { get; internal set; }
        public OclExpression BodyExpression { get; internal set; }
    }

    public class PropertyInitialValue
    {
        public Property Property { get; internal set; }
        public OclExpression InitialValueExpression { get; internal set; }
    }

    public class PropertyDerivedValue
    {
        public Property Property { get; internal set; }
        public OclExpression DerivedValueExpression { get; internal set; }
    }

    public class OperationDefinition
    {
        public Operation Operation { get; internal set; }
        public OclExpression Definition { get; internal set; }
    }

    public class PropertyDefinition
    {
        public Property Property { get; internal set; }
        public OclExpression Definition { get; internal set; }
    }
}
