// Stand-in for the Drarora modelling tool's model library (host): OCL types (classifiers, collections, tuples, features) with lookup and conformance.
using System.Collections.Generic;
using System.Linq;
using Drarora.Model.OCL.Types.SystemTypes;

namespace Drarora.Model.OCL.Types
{
    public interface IModelElement
    {
    }

    public interface IHasCardinality
    {
        int Lower { get; }
        int Upper { get; }
    }

    public enum PropertyType
    {
        Unset,
        ObjectAttribute,
        TypeAttribute
    }

    public enum ParameterDirection
    {
        In,
        Out,
        InOut
    }

    public class Classifier : IModelElement
    {
        internal readonly Dictionary<string, Operation> StdCache = new Dictionary<string, Operation>();

        public Classifier(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Classifier SuperClassifier { get; set; }
        public List<Property> Properties { get; } = new List<Property>();
        public List<Operation> Operations { get; } = new List<Operation>();
        internal TypesTable.TypesTable Table { get; set; }
        internal string StdKey { get; set; }

        internal virtual IEnumerable<Classifier> Interfaces() => Enumerable.Empty<Classifier>();

        internal List<Classifier> Ancestry()
        {
            var list = new List<Classifier>();
            Chain(list, this);
            for (int i = 0; i < list.Count; i++)
            {
                foreach (var x in list[i].Interfaces())
                {
                    Chain(list, x);
                }
            }
            if (Table != null)
            {
                list.Add(Table.Library.Any);
            }
            return list;
        }

        private static void Chain(List<Classifier> list, Classifier c)
        {
            for (; c != null && c.StdKey != "OclAny" && !list.Contains(c); c = c.SuperClassifier)
            {
                list.Add(c);
            }
        }

        public virtual Property LookupProperty(string name) => Ancestry().SelectMany(c => c.Properties).FirstOrDefault(p => p.Name == name);

        public virtual Operation LookupOperation(string name, IEnumerable<Classifier> argumentTypes)
        {
            var args = argumentTypes.ToList();
            foreach (var c in Ancestry())
            {
                var op = c.Operations.FirstOrDefault(o => o.Name == name && o.Accepts(args));
                if (op == null && c.StdKey != null)
                {
                    op = StandardLibrary.Lookup(this, c, name, args);
                }
                if (op != null)
                {
                    return op;
                }
            }
            return null;
        }

        public virtual bool ConformsTo(Classifier other)
        {
            return other != null && (other == this || StdKey == "OclInvalid" || other.StdKey == "OclAny" || Ancestry().Contains(other));
        }

        public Classifier CommonSuperType(Classifier other)
        {
            if (other == null || other.ConformsTo(this))
            {
                return this;
            }
            if (ConformsTo(other))
            {
                return other;
            }
            if (this is CollectionType a && other is CollectionType b)
            {
                var kind = a.CollectionKind == b.CollectionKind ? a.CollectionKind : CollectionKind.Collection;
                return Table.GetCollectionType(kind, a.ElementType.CommonSuperType(b.ElementType));
            }
            if (this is TupleType s && other is TupleType t && s.TupleParts.Count == t.TupleParts.Count && s.TupleParts.Keys.All(t.TupleParts.ContainsKey))
            {
                return Table.GetTupleType(s.TupleParts.Select(p => new KeyValuePair<string, Classifier>(p.Key, p.Value.Type.CommonSuperType(t.TupleParts[p.Key].Type))));
            }
            return Ancestry().FirstOrDefault(other.ConformsTo) ?? Table.Library.Any;
        }

        public override string ToString() => Name;
    }

    public class VoidType : Classifier
    {
        internal VoidType(string name)
            : base(name)
        {
        }

        public override bool ConformsTo(Classifier other) => other != null && other.StdKey != "OclInvalid";
    }

    public class CollectionType : Classifier
    {
        internal CollectionType(CollectionKind kind, Classifier element, TypesTable.TypesTable table)
            : base(kind + "(" + element.Name + ")")
        {
            CollectionKind = kind;
            ElementType = element;
            Table = table;
            StdKey = kind.ToString();
            SuperClassifier = kind == CollectionKind.Collection ? table.Library.Any : table.GetCollectionType(CollectionKind.Collection, element);
        }

        public Classifier ElementType { get; }
        public CollectionKind CollectionKind { get; }

        public IteratorOperation LookupIteratorOperation(string name) => StandardLibrary.Iterators.FirstOrDefault(i => i.Name == name);

        public override bool ConformsTo(Classifier other) => other is CollectionType o ? (o.CollectionKind == CollectionKind.Collection || o.CollectionKind == CollectionKind) && ElementType.ConformsTo(o.ElementType) : base.ConformsTo(other);
    }

    public class SetType : CollectionType
    {
        internal SetType(Classifier element, TypesTable.TypesTable table)
            : base(CollectionKind.Set, element, table)
        {
        }
    }

    public class OrderedSetType : CollectionType
    {
        internal OrderedSetType(Classifier element, TypesTable.TypesTable table)
            : base(CollectionKind.OrderedSet, element, table)
        {
        }
    }

    public class BagType : CollectionType
    {
        internal BagType(Classifier element, TypesTable.TypesTable table)
            : base(CollectionKind.Bag, element, table)
        {
        }
    }

    public class SequenceType : CollectionType
    {
        internal SequenceType(Classifier element, TypesTable.TypesTable table)
            : base(CollectionKind.Sequence, element, table)
        {
        }
    }

    public class TupleType : Classifier
    {
        internal TupleType(IEnumerable<KeyValuePair<string, Classifier>> parts, TypesTable.TypesTable table)
            : base(null)
        {
            Table = table;
            SuperClassifier = table.Library.Any;
            foreach (var p in parts)
            {
                var property = new Property { Name = p.Key, Type = p.Value, Owner = this, Lower = 1, Upper = 1 };
                TupleParts[p.Key] = property;
                Properties.Add(property);
            }
            Name = "Tuple(" + string.Join(", ", Properties.Select(p => p.Name + " : " + p.Type.Name)) + ")";
        }

        public Dictionary<string, Property> TupleParts { get; } = new Dictionary<string, Property>();

        public override bool ConformsTo(Classifier other) => other is TupleType o ? o.TupleParts.Count == TupleParts.Count && TupleParts.All(p => o.TupleParts.ContainsKey(p.Key) && p.Value.Type.ConformsTo(o.TupleParts[p.Key].Type)) : base.ConformsTo(other);
    }

    public class EnumerationLiteral : IModelElement
    {
        public string Name { get; set; }
        public Classifier Enumeration { get; set; }
    }

    public class Property : IModelElement, IHasCardinality
    {
        public string Name { get; set; }
        public Classifier Type { get; set; }
        public PropertyType PropertyType { get; set; }
        public Classifier Owner { get; set; }
        public bool IsStatic { get; set; }
        public bool IsAbstract { get; set; }
        public int Lower { get; set; }
        public int Upper { get; set; }
        internal bool Defined { get; set; }
    }

    public class Parameter : IModelElement
    {
        public string Name { get; set; }
        public Classifier Type { get; set; }
        public ParameterDirection Direction { get; set; }
        public PropertyType PropertyType { get; set; }
        public AST.VariableDeclaration Declaration { get; set; }
    }

    public class Operation : IModelElement
    {
        private Classifier returnType;

        public string Name { get; set; }
        public Classifier Owner { get; set; }
        public List<Parameter> Parameters { get; } = new List<Parameter>();
        public Classifier DeclaredReturnType { get; set; }
        public PropertyType PropertyType { get; set; }
        public bool IsStatic { get; set; }
        public bool IsAbstract { get; set; }
        public bool IsQuery { get; set; }
        internal StandardLibrary.Entry Std { get; set; }
        internal bool Defined { get; set; }
        internal AST.VariableDeclaration Result { get; set; }

        public Classifier GetReturnType()
        {
            var outs = Parameters.Where(p => p.Direction != ParameterDirection.In).ToList();
            if (outs.Count == 0)
            {
                return DeclaredReturnType;
            }
            if (returnType == null)
            {
                var parts = outs.Select(p => new KeyValuePair<string, Classifier>(p.Name, p.Type)).ToList();
                if (DeclaredReturnType != null && !(DeclaredReturnType is VoidType))
                {
                    parts.Insert(0, new KeyValuePair<string, Classifier>("result", DeclaredReturnType));
                }
                returnType = Owner.Table.GetTupleType(parts);
            }
            return returnType;
        }

        internal bool Accepts(List<Classifier> args)
        {
            var ins = Parameters.Where(p => p.Direction != ParameterDirection.Out).ToList();
            return ins.Count == args.Count && ins.Select((p, i) => args[i].ConformsTo(p.Type)).All(b => b);
        }
    }

    public class IteratorOperation
    {
        private readonly bool booleanBody;
        private readonly System.Func<CollectionType, Classifier, TypesTable.TypesTable, Classifier> result;

        internal IteratorOperation(string name, bool booleanBody, System.Func<CollectionType, Classifier, TypesTable.TypesTable, Classifier> result)
        {
            Name = name;
            this.booleanBody = booleanBody;
            this.result = result;
        }

        public string Name { get; }

        public Classifier BodyType(CollectionType source, Classifier bodyType, TypesTable.TypesTable table) => booleanBody ? table.Library.Boolean : bodyType;

        public Classifier ResultType(CollectionType source, Classifier bodyType, TypesTable.TypesTable table) => result(source, bodyType, table);
    }
}
