// Stand-in for the Drarora modelling tool's model library (host): the types table, the OCL library types and the standard operations and iterators.
using System;
using System.Collections.Generic;
using System.Linq;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.OCL.TypesTable;
using static Drarora.Model.OCL.CollectionKind;

namespace Drarora.Model.OCL.TypesTable
{
    public class TypesTable
    {
        private readonly Dictionary<(CollectionKind, Classifier), CollectionType> collections = new Dictionary<(CollectionKind, Classifier), CollectionType>();
        private readonly List<TupleType> tuples = new List<TupleType>();

        public TypesTable()
        {
            Library = new Library(this);
        }

        public Library Library { get; }

        public CollectionType GetCollectionType(CollectionKind kind, Classifier element)
        {
            CollectionType type;
            if (!collections.TryGetValue((kind, element), out type))
            {
                switch (kind)
                {
                    case Set:
                        type = new SetType(element, this);
                        break;
                    case OrderedSet:
                        type = new OrderedSetType(element, this);
                        break;
                    case Bag:
                        type = new BagType(element, this);
                        break;
                    case Sequence:
                        type = new SequenceType(element, this);
                        break;
                    default:
                        type = new CollectionType(kind, element, this);
                        break;
                }
                collections[(kind, element)] = type;
            }
            return type;
        }

        public TupleType GetTupleType(IEnumerable<KeyValuePair<string, Classifier>> parts)
        {
            var list = parts.ToList();
            var found = tuples.FirstOrDefault(t => t.Properties.Count == list.Count && t.Properties.Select((p, i) => p.Name == list[i].Key && p.Type == list[i].Value).All(b => b));
            if (found == null)
            {
                found = new TupleType(list, this);
                tuples.Add(found);
            }
            return found;
        }
    }

    public class Library
    {
        internal Library(TypesTable table)
        {
            TypeTable = table;
            Any = Make("OclAny", null);
            Real = Make("Real", Any);
            Integer = Make("Integer", Real);
            UnlimitedNatural = Make("UnlimitedNatural", Integer);
            Boolean = Make("Boolean", Any);
            String = Make("String", Any);
            Invalid = Make("OclInvalid", Any);
            Type = Make("OclType", Any);
            Void = new VoidType("OclVoid") { Table = table, StdKey = "OclVoid", SuperClassifier = Any };
        }

        public Classifier Boolean { get; }
        public Classifier Integer { get; }
        public Classifier Real { get; }
        public Classifier String { get; }
        public Classifier UnlimitedNatural { get; }
        public Classifier Any { get; }
        public Classifier Void { get; }
        public Classifier Invalid { get; }
        public Classifier Type { get; }
        public TypesTable TypeTable { get; }

        internal Classifier ByName(string name) => new[] { Boolean, Integer, Real, String, UnlimitedNatural, Any, Void, Invalid, Type }.FirstOrDefault(c => c.Name == name);

        private Classifier Make(string name, Classifier super) => new Classifier(name) { Table = TypeTable, StdKey = name, SuperClassifier = super };
    }
}

namespace Drarora.Model.OCL.Types.SystemTypes
{
    internal static class StandardLibrary
    {
        internal class Entry
        {
            public string Owner;
            public string Name;
            public string[] Parameters;
            public Func<Call, Classifier> Result;
        }

        internal class Call
        {
            public Classifier Source;
            public List<Classifier> Args;
            public OclExpression SourceExp;
            public List<OclExpression> ArgExps;
            public TypesTable.TypesTable Table;

            public Library L => Table.Library;

            public Classifier T => Elem(Source);

            public Classifier Same(Classifier element) => Table.GetCollectionType(((CollectionType)Source).CollectionKind, element);

            public Classifier Coll(CollectionKind kind, Classifier element) => Table.GetCollectionType(kind, element);

            public Classifier Common(int i) => T.CommonSuperType(Args[i]);

            public Classifier CommonElem(int i) => T.CommonSuperType(Elem(Args[i]));

            public Classifier Referred(OclExpression e) => e is TypeExp t ? t.ReferredType : L.Any;
        }

        private static readonly List<Entry> Entries = new List<Entry>();
        internal static readonly List<IteratorOperation> Iterators = new List<IteratorOperation>();

        static StandardLibrary()
        {
            Func<Call, Classifier> b = c => c.L.Boolean, i = c => c.L.Integer, r = c => c.L.Real, s = c => c.L.String, t = c => c.T;
            const string kinds = "Set OrderedSet Bag Sequence";
            Add("OclAny", "= <>", "A", b);
            Add("OclAny", "oclIsUndefined oclIsInvalid oclIsNew", "", b);
            Add("OclAny", "oclAsType", "Y", c => c.ArgExps == null ? c.L.Any : c.Referred(c.ArgExps[0]));
            Add("OclAny", "oclIsTypeOf oclIsKindOf", "Y", b);
            Add("OclAny", "oclType", "", c => c.L.Type);
            Add("OclAny", "toString", "", s);
            Add("OclAny", "oclAsSet", "", c => c.Coll(Set, c.Source));
            Add("OclType", "allInstances", "", c => c.Coll(Set, c.SourceExp == null ? c.L.Any : c.Referred(c.SourceExp)));
            Add("Boolean", "and or xor implies", "B", b);
            Add("Boolean", "not", "", b);
            Add("Real", "+ - * / max min", "R", r);
            Add("Real", "- abs", "", r);
            Add("Real", "floor round", "", i);
            Add("Real", "< > <= >=", "R", b);
            Add("Integer", "+ - * div mod max min", "I", i);
            Add("Integer", "/", "I", r);
            Add("Integer", "- abs", "", i);
            Add("UnlimitedNatural", "max min", "U", c => c.L.UnlimitedNatural);
            Add("UnlimitedNatural", "toInteger", "", i);
            Add("String", "+ concat", "S", s);
            Add("String", "size", "", i);
            Add("String", "substring", "I I", s);
            Add("String", "toInteger", "", i);
            Add("String", "toReal", "", r);
            Add("String", "toBoolean", "", b);
            Add("String", "toUpperCase toLowerCase", "", s);
            Add("String", "indexOf", "S", i);
            Add("String", "equalsIgnoreCase", "S", b);
            Add("String", "at", "I", s);
            Add("String", "characters", "", c => c.Coll(Sequence, c.L.String));
            Add("String", "< > <= >=", "S", b);
            Add("Collection", "size", "", i);
            Add("Collection", "includes excludes", "A", b);
            Add("Collection", "count", "A", i);
            Add("Collection", "includesAll excludesAll", "C", b);
            Add("Collection", "isEmpty notEmpty", "", b);
            Add("Collection", "sum max min", "", t);
            Add("Collection", "product", "C", c => c.Coll(Set, c.Table.GetTupleType(new[] { new KeyValuePair<string, Classifier>("first", c.T), new KeyValuePair<string, Classifier>("second", Elem(c.Args[0])) })));
            foreach (var k in new[] { Set, OrderedSet, Bag, Sequence })
            {
                Add("Collection", "as" + k, "", c => c.Coll(k, c.T));
            }
            Add("Collection", "flatten", "", c => c.Same(Flat(c.T)));
            Add(kinds, "including", "A", c => c.Same(c.Common(0)));
            Add(kinds, "excluding", "A", c => c.Same(c.T));
            Add(kinds, "union", "K", c => c.Same(c.CommonElem(0)));
            Add("Set", "union", "Bag", c => c.Coll(Bag, c.CommonElem(0)));
            Add("Bag", "union", "Set", c => c.Coll(Bag, c.CommonElem(0)));
            Add("Set OrderedSet Bag", "intersection", "K", c => c.Same(c.T));
            Add("Set", "intersection", "Bag", c => c.Same(c.T));
            Add("Bag", "intersection", "Set", c => c.Coll(Set, c.T));
            Add("Set OrderedSet", "-", "K", c => c.Same(c.T));
            Add("Set OrderedSet", "symmetricDifference", "K", c => c.Same(c.CommonElem(0)));
            Add("OrderedSet Sequence", "append prepend", "A", c => c.Same(c.Common(0)));
            Add("OrderedSet Sequence", "insertAt", "I A", c => c.Same(c.Common(1)));
            Add("OrderedSet", "subOrderedSet", "I I", c => c.Same(c.T));
            Add("Sequence", "subSequence", "I I", c => c.Same(c.T));
            Add("OrderedSet Sequence", "at", "I", t);
            Add("OrderedSet Sequence", "indexOf", "A", i);
            Add("OrderedSet Sequence", "first last", "", t);
            Add("OrderedSet Sequence", "reverse", "", c => c.Same(c.T));
            Iter("exists forAll one", true, (src, body, tt) => tt.Library.Boolean);
            Iter("isUnique", false, (src, body, tt) => tt.Library.Boolean);
            Iter("any", true, (src, body, tt) => src.ElementType);
            Iter("select reject", true, (src, body, tt) => tt.GetCollectionType(src.CollectionKind, src.ElementType));
            Iter("collect", false, (src, body, tt) => tt.GetCollectionType(Ordered(src) ? Sequence : Bag, Flat(body)));
            Iter("collectNested", false, (src, body, tt) => tt.GetCollectionType(Ordered(src) ? Sequence : Bag, body));
            Iter("sortedBy", false, (src, body, tt) => tt.GetCollectionType(Unique(src) ? OrderedSet : Sequence, src.ElementType));
            Iter("closure", false, (src, body, tt) => tt.GetCollectionType(Ordered(src) ? OrderedSet : Set, src.ElementType.CommonSuperType(Flat(body))));
        }

        private static void Add(string owners, string names, string parameters, Func<Call, Classifier> result)
        {
            foreach (var owner in owners.Split(' '))
            {
                foreach (var name in names.Split(' '))
                {
                    Entries.Add(new Entry { Owner = owner, Name = name, Parameters = parameters.Split(' ', StringSplitOptions.RemoveEmptyEntries), Result = result });
                }
            }
        }

        private static void Iter(string names, bool booleanBody, Func<CollectionType, Classifier, TypesTable.TypesTable, Classifier> result)
        {
            foreach (var name in names.Split(' '))
            {
                Iterators.Add(new IteratorOperation(name, booleanBody, result));
            }
        }

        internal static Classifier Elem(Classifier type) => type is CollectionType c ? c.ElementType : type;

        internal static Classifier Flat(Classifier type) => type is CollectionType c ? Flat(c.ElementType) : type;

        private static bool Ordered(CollectionType c) => c.CollectionKind == Sequence || c.CollectionKind == OrderedSet;

        private static bool Unique(CollectionType c) => c.CollectionKind == Set || c.CollectionKind == OrderedSet;

        private static Classifier ParameterType(string code, Classifier source, TypesTable.TypesTable table)
        {
            var l = table.Library;
            switch (code)
            {
                case "A": return l.Any;
                case "B": return l.Boolean;
                case "I": return l.Integer;
                case "R": return l.Real;
                case "S": return l.String;
                case "U": return l.UnlimitedNatural;
                case "Y": return l.Type;
                case "C": return table.GetCollectionType(Collection, l.Any);
                case "K": return table.GetCollectionType(((CollectionType)source).CollectionKind, l.Any);
                default: return table.GetCollectionType(Enum.Parse<CollectionKind>(code), l.Any);
            }
        }

        internal static Operation Lookup(Classifier source, Classifier owner, string name, List<Classifier> args)
        {
            var table = owner.Table;
            foreach (var e in Entries.Where(x => x.Owner == owner.StdKey && x.Name == name && x.Parameters.Length == args.Count))
            {
                var parameters = e.Parameters.Select(p => ParameterType(p, source, table)).ToList();
                if (!args.Select((a, k) => a.ConformsTo(parameters[k])).All(ok => ok))
                {
                    continue;
                }
                var key = owner.Name + "." + name + "(" + string.Join(", ", args.Select(a => a.Name)) + ")";
                Operation op;
                if (!source.StdCache.TryGetValue(key, out op))
                {
                    op = new Operation { Name = name, Owner = owner, IsQuery = true, Std = e };
                    op.Parameters.AddRange(parameters.Select((p, k) => new Parameter { Name = "arg" + (k + 1), Type = p }));
                    op.DeclaredReturnType = e.Result(new Call { Source = source, Args = args, Table = table });
                    source.StdCache[key] = op;
                }
                return op;
            }
            return null;
        }

        internal static Classifier ResultType(Operation op, OclExpression source, List<OclExpression> args)
        {
            if (op.Std == null)
            {
                return op.GetReturnType();
            }
            var call = new Call { Source = source.Type, SourceExp = source, Args = args.Select(a => a.Type).ToList(), ArgExps = args, Table = op.Owner.Table };
            return op.Std.Result(call);
        }
    }
}
