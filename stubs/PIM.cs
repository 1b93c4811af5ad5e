// Stand-in for the Drarora modelling tool's model library (host): the PIM schema (types, features and OCL scripts).
using System.Collections.Generic;

namespace Drarora.Model.PIM
{
    public abstract class PIMType
    {
        public string Name { get; set; }
    }

    public class PIMPrimitiveType : PIMType
    {
    }

    public abstract class PIMClassifier : PIMType
    {
        public List<PIMAttribute> Attributes { get; } = new List<PIMAttribute>();
        public List<PIMOperation> Operations { get; } = new List<PIMOperation>();
        public PIMClassifier General { get; set; }
        public bool IsAbstract { get; set; }
    }

    public class PIMClass : PIMClassifier
    {
        public bool IsFinal { get; set; }
        public List<PIMInterface> ImplementedInterfaces { get; } = new List<PIMInterface>();
        public List<PIMAssociationEnd> AssociationEnds { get; } = new List<PIMAssociationEnd>();
    }

    public class PIMInterface : PIMClassifier
    {
    }

    public class PIMDataType : PIMClassifier
    {
    }

    public class PIMEnumeration : PIMType
    {
        public List<PIMEnumerationLiteral> Literals { get; } = new List<PIMEnumerationLiteral>();
    }

    public class PIMEnumerationLiteral
    {
        public string Name { get; set; }
    }

    public class PIMAttribute
    {
        public string Name { get; set; }
        public PIMType Type { get; set; }
        public int Lower { get; set; } = 1;
        public int Upper { get; set; } = 1;
        public bool IsStatic { get; set; }
        public bool IsAbstract { get; set; }
        public bool IsOrdered { get; set; }
        public bool IsUnique { get; set; } = true;
    }

    public class PIMAssociationEnd : PIMAttribute
    {
    }

    public enum PIMParameterDirection
    {
        In,
        Out,
        InOut
    }

    public class PIMParameter
    {
        public string Name { get; set; }
        public PIMType Type { get; set; }
        public PIMParameterDirection Direction { get; set; }
        public int Lower { get; set; } = 1;
        public int Upper { get; set; } = 1;
    }

    public class PIMOperation
    {
        public string Name { get; set; }
        public PIMType ReturnType { get; set; }
        public int Lower { get; set; } = 1;
        public int Upper { get; set; } = 1;
        public bool IsStatic { get; set; }
        public bool IsAbstract { get; set; }
        public bool IsQuery { get; set; }
        public List<PIMParameter> Parameters { get; } = new List<PIMParameter>();
    }

    public class PIMSchema
    {
        public const int Unlimited = int.MaxValue;

        public PIMPrimitiveType Boolean { get; } = new PIMPrimitiveType { Name = "Boolean" };
        public PIMPrimitiveType Integer { get; } = new PIMPrimitiveType { Name = "Integer" };
        public PIMPrimitiveType Real { get; } = new PIMPrimitiveType { Name = "Real" };
        public PIMPrimitiveType String { get; } = new PIMPrimitiveType { Name = "String" };
        public PIMPrimitiveType UnlimitedNatural { get; } = new PIMPrimitiveType { Name = "UnlimitedNatural" };
        public List<PIMClass> Classes { get; } = new List<PIMClass>();
        public List<PIMInterface> Interfaces { get; } = new List<PIMInterface>();
        public List<PIMDataType> DataTypes { get; } = new List<PIMDataType>();
        public List<PIMEnumeration> Enumerations { get; } = new List<PIMEnumeration>();
        public List<string> OclScripts { get; } = new List<string>();

        public PIMClass AddClass(string name) => Add(Classes, new PIMClass { Name = name });

        public PIMInterface AddInterface(string name) => Add(Interfaces, new PIMInterface { Name = name });

        public PIMDataType AddDataType(string name) => Add(DataTypes, new PIMDataType { Name = name });

        public PIMEnumeration AddEnumeration(string name) => Add(Enumerations, new PIMEnumeration { Name = name });

        public PIMEnumerationLiteral AddEnumerationLiteral(PIMEnumeration e, string name) => Add(e.Literals, new PIMEnumerationLiteral { Name = name });

        public PIMAttribute AddAttribute(PIMClassifier owner, string name, PIMType type, int lower = 1, int upper = 1) => Add(owner.Attributes, new PIMAttribute { Name = name, Type = type, Lower = lower, Upper = upper });

        public PIMOperation AddOperation(PIMClassifier owner, string name, PIMType returnType = null, int lower = 1, int upper = 1) => Add(owner.Operations, new PIMOperation { Name = name, ReturnType = returnType, Lower = lower, Upper = upper });

        public PIMParameter AddParameter(PIMOperation op, string name, PIMType type, PIMParameterDirection direction = PIMParameterDirection.In, int lower = 1, int upper = 1) => Add(op.Parameters, new PIMParameter { Name = name, Type = type, Direction = direction, Lower = lower, Upper = upper });

        public void AddAssociation(PIMClass a, PIMClass b, string aEnd, string bEnd, int aLower = 0, int aUpper = 1, int bLower = 0, int bUpper = 1)
        {
            b.AssociationEnds.Add(new PIMAssociationEnd { Name = aEnd, Type = a, Lower = aLower, Upper = aUpper });
            a.AssociationEnds.Add(new PIMAssociationEnd { Name = bEnd, Type = b, Lower = bLower, Upper = bUpper });
        }

        public void AddGeneralization(PIMClassifier general, PIMClassifier specific)
        {
            specific.General = general;
        }

        public void AddRealization(PIMClass c, PIMInterface i)
        {
            c.ImplementedInterfaces.Add(i);
        }

        private static T Add<T>(List<T> list, T item)
        {
            list.Add(item);
            return item;
        }
    }
}
