// Stand-in for the Drarora modelling tool's model library (host): the bridge from the PIM schema to OCL classifiers.
using System.Collections.Generic;
using System.Linq;
using Drarora.Model.OCL.AST;
using Drarora.Model.OCL.Types;
using Drarora.Model.PIM;

namespace Drarora.Model.OCL.Bridge
{
    public class PIMBridge
    {
        private readonly Dictionary<PIMType, Classifier> map = new Dictionary<PIMType, Classifier>();
        private readonly TypesTable.TypesTable table;

        public PIMBridge(PIMSchema schema, TypesTable.TypesTable table)
        {
            this.table = table;
            foreach (var e in schema.Enumerations)
            {
                var be = Add(e, new PIMBridgeEnumeration(e.Name));
                be.PIMBridgeLiterals.AddRange(e.Literals.Select(l => new PIMBridgeEnumerationLiteral { Name = l.Name, Enumeration = be }));
            }
            foreach (var d in schema.DataTypes)
            {
                Add(d, new PIMBridgeDataType(d));
            }
            foreach (var i in schema.Interfaces)
            {
                Add(i, new PIMBridgeInterface(i));
            }
            foreach (var c in schema.Classes)
            {
                Add(c, new PIMBridgeClass(c));
            }
            foreach (var pair in map.ToList())
            {
                var pc = pair.Key as PIMClassifier;
                var bc = pair.Value;
                bc.SuperClassifier = Find(pc != null ? pc.General : null) ?? table.Library.Any;
                if (pc == null)
                {
                    continue;
                }
                var attributes = pc.Attributes.ToList();
                var pimClass = pc as PIMClass;
                if (pimClass != null)
                {
                    attributes.AddRange(pimClass.AssociationEnds);
                    ((PIMBridgeClass)bc).ImplementedInterfaces.AddRange(pimClass.ImplementedInterfaces.Select(x => (PIMBridgeInterface)Find(x)));
                }
                foreach (var a in attributes)
                {
                    bc.Properties.Add(new Property
                    {
                        Name = a.Name, Owner = bc, Type = Typed(a.Type, a.Upper, a.IsOrdered, a.IsUnique), PropertyType = Kind(a.Lower, a.Upper),
                        IsStatic = a.IsStatic, IsAbstract = a.IsAbstract, Lower = a.Lower, Upper = a.Upper
                    });
                }
                foreach (var o in pc.Operations)
                {
                    var op = new Operation
                    {
                        Name = o.Name, Owner = bc, IsStatic = o.IsStatic, IsAbstract = o.IsAbstract, IsQuery = o.IsQuery,
                        DeclaredReturnType = o.ReturnType == null ? table.Library.Void : Typed(o.ReturnType, o.Upper, false, true),
                        PropertyType = Kind(o.Lower, o.Upper)
                    };
                    foreach (var p in o.Parameters)
                    {
                        var type = Typed(p.Type, p.Upper, false, true);
                        op.Parameters.Add(new Parameter
                        {
                            Name = p.Name, Type = type, Direction = (ParameterDirection)p.Direction, PropertyType = Kind(p.Lower, p.Upper),
                            Declaration = new VariableDeclaration(p.Name, type, null, VariableKind.Parameter)
                        });
                    }
                    bc.Operations.Add(op);
                }
            }
        }

        public List<Classifier> Classifiers { get; } = new List<Classifier>();

        public Classifier Find(PIMType type)
        {
            Classifier c;
            if (type != null && map.TryGetValue(type, out c))
            {
                return c;
            }
            return type is PIMPrimitiveType ? table.Library.ByName(type.Name) : null;
        }

        internal Classifier Find(string name) => Classifiers.FirstOrDefault(c => c.Name == name);

        private T Add<T>(PIMType type, T classifier) where T : Classifier
        {
            classifier.Table = table;
            map[type] = classifier;
            Classifiers.Add(classifier);
            return classifier;
        }

        private Classifier Typed(PIMType type, int upper, bool ordered, bool unique)
        {
            var c = Find(type) ?? table.Library.Any;
            if (upper <= 1)
            {
                return c;
            }
            var kind = ordered ? (unique ? CollectionKind.OrderedSet : CollectionKind.Sequence) : (unique ? CollectionKind.Set : CollectionKind.Bag);
            return table.GetCollectionType(kind, c);
        }

        private static PropertyType Kind(int lower, int upper) => lower == 0 && upper == 1 ? PropertyType.ObjectAttribute : PropertyType.TypeAttribute;
    }

    public class PIMBridgeClass : Classifier
    {
        internal PIMBridgeClass(PIMClass c)
            : base(c.Name)
        {
            PIMClass = c;
        }

        public PIMClass PIMClass { get; }
        public List<PIMBridgeInterface> ImplementedInterfaces { get; } = new List<PIMBridgeInterface>();

        public bool IsAbstract => PIMClass.IsAbstract;

        public bool IsFinalSpecialization => PIMClass.IsFinal;

        internal override IEnumerable<Classifier> Interfaces() => ImplementedInterfaces;
    }

    public class PIMBridgeInterface : Classifier
    {
        internal PIMBridgeInterface(PIMInterface i)
            : base(i.Name)
        {
            PIMInterface = i;
        }

        public PIMInterface PIMInterface { get; }
    }

    public class PIMBridgeDataType : Classifier
    {
        internal PIMBridgeDataType(PIMDataType d)
            : base(d.Name)
        {
            PIMDataType = d;
        }

        public PIMDataType PIMDataType { get; }

        public bool IsAbstract => PIMDataType.IsAbstract;
    }

    public class PIMBridgeEnumeration : Classifier
    {
        internal PIMBridgeEnumeration(string name)
            : base(name)
        {
        }

        public List<PIMBridgeEnumerationLiteral> PIMBridgeLiterals { get; } = new List<PIMBridgeEnumerationLiteral>();
    }

    public class PIMBridgeEnumerationLiteral : EnumerationLiteral
    {
    }
}
