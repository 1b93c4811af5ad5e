/*
 * Looks up the implementation for an OCL operation or iterator call. The constructor fills a
 * dictionary keyed "Type.name" with built-in entries, and settings choose catching or static
 * variants for and/or/implies and oclType. A lookup prefers an operation from the translated model
 * and rejects calls on type expressions. Otherwise it tries the source type's names from most to
 * least specific, so Integer falls back to Real and then to OclAny entries. When nothing matches,
 * an error is recorded and the shared error implementation is returned.
 */
using System.Collections.Generic;
using Drarora.CodeContracts.Code;
using Drarora.CodeContracts.Translation.Model;
using Drarora.Model.OCL;
using Drarora.Model.OCL.Types;

namespace Drarora.CodeContracts.Translation.Implementation
{
  class Library
  {
    /// <summary>
    /// Keys combine a type group and the OCL name, e.g. "Real.+" or "Collection.size".
    /// </summary>
    private readonly Dictionary<string, IOperationImplementation> operations = new Dictionary<string, IOperationImplementation>();
    private readonly ErrorImplementation error = new ErrorImplementation();
    private readonly Translation translation;

    public Drarora.Model.OCL.TypesTable.Library TypesLibrary { get; private set; }

    public Library(Translation translation, Drarora.Model.OCL.TypesTable.Library typesLibrary)
    {
      this.translation = translation;
      TypesLibrary = typesLibrary;
      var settings = translation.Settings;
      var ocl = new Identifier("Ocl");
      foreach (var name in new[] { "And", "Or", "Implies" })
        Add("Boolean", name.ToLowerInvariant(), settings.BooleanCatch ? new CatchingOperationImplementation(ocl, new Identifier(name)) : new StaticOperationImplementation(ocl, new Identifier(name)));
      Add("Boolean", "xor", new StaticOperationImplementation(ocl, new Identifier("Xor")));
      Add("Boolean", "not", new StaticOperationImplementation(ocl, new Identifier("Not")));
      Add("OclAny", "oclType", settings.TypeCatch ? new CatchingOperationImplementation(ocl, new Identifier("Type")) : new StaticOperationImplementation(ocl, new Identifier("Type")));
      Add("OclAny", "oclAsType", new AsTypeOperationImplementation(ocl, new Identifier("AsType")));
      Add("OclAny", "oclAsSet", new AsSetOperationImplementation(ocl, new Identifier("AsSet")));
      Simple("OclAny", "oclIsKindOf", "oclIsTypeOf", "oclIsUndefined", "oclIsInvalid");
      Add("OclAny", "toString", new SimpleOperationImplementation(new Identifier("ToOclString")));
      Binary("OclAny", "=", BinaryOperator.OperatorKind.Equal, "<>", BinaryOperator.OperatorKind.NotEqual);
      Binary("Real", "+", BinaryOperator.OperatorKind.Add, "-", BinaryOperator.OperatorKind.Subtract, "*", BinaryOperator.OperatorKind.Multiply,
             "/", BinaryOperator.OperatorKind.Divide, "<", BinaryOperator.OperatorKind.Less, ">", BinaryOperator.OperatorKind.Greater,
             "<=", BinaryOperator.OperatorKind.LessOrEqual, ">=", BinaryOperator.OperatorKind.GreaterOrEqual);
      // Registered as "unary-", which is the name GetOperationImplementation uses for "-" with no
      // arguments.
      Add("Real", "unary-", new UnaryOperatorImplementation(UnaryOperator.OperatorKind.Minus));
      // Simple entries call a method named by CSharpHelpers.UpperCaseName of the OCL name.
      Simple("Real", "abs", "floor", "round", "max", "min");
      Simple("Integer", "div", "mod");
      Binary("String", "+", BinaryOperator.OperatorKind.Add);
      Simple("String", "concat", "size", "substring", "toInteger", "toReal", "toBoolean", "indexOf", "at");
      foreach (var name in new[] { "toUpperCase", "toLowerCase", "equalsIgnoreCase" })
        Add("String", name, new LocalizedOperationImplementation(new Identifier(CSharpHelpers.UpperCaseName(name))));
      // String comparisons use localized implementations. TypeNames never yields "Real" for
      // String, so they do not collide with the numeric comparison operators.
      Add("String", "<", new LocalizedOperationImplementation(new Identifier("LessThan")));
      Add("String", ">", new LocalizedOperationImplementation(new Identifier("GreaterThan")));
      Add("String", "<=", new LocalizedOperationImplementation(new Identifier("LessThanOrEqual")));
      Add("String", ">=", new LocalizedOperationImplementation(new Identifier("GreaterThanOrEqual")));
      Simple("Collection", "size", "count", "includes", "excludes", "includesAll", "excludesAll", "isEmpty", "notEmpty",
             "asSet", "asOrderedSet", "asSequence", "asBag", "excluding", "intersection", "symmetricDifference", "indexOf",
             "subSequence", "subOrderedSet", "reverse");
      Add("Collection", "sum", new AggregateOperationImplementation(new Identifier("Sum"), "+"));
      Add("Collection", "max", new AggregateOperationImplementation(new Identifier("Max"), "max"));
      Add("Collection", "min", new AggregateOperationImplementation(new Identifier("Min"), "min"));
      Binary("Collection", "-", BinaryOperator.OperatorKind.Subtract);
      Add("Collection", "union", new UnionOperationImplementation());
      foreach (var name in new[] { "including", "append", "prepend" })
        Add("Collection", name, new CollectionAddOperationImplementation(CSharpHelpers.UpperCaseName(name), 0));
      Add("Collection", "insertAt", new CollectionAddOperationImplementation("InsertAt", 1));
      foreach (var name in new[] { "at", "first", "last" })
        Add("Collection", name, new ElementOperationImplementation(CSharpHelpers.UpperCaseName(name)));
      // flatten is keyed by concrete kind (e.g. "Set.flatten"), matching the first name TypeNames
      // yields for a collection. The target method is named after that kind.
      foreach (var kind in new[] { CollectionKind.Set, CollectionKind.OrderedSet, CollectionKind.Bag, CollectionKind.Sequence })
        Add(kind.ToString(), "flatten", new SimpleOperationImplementation(new Identifier("FlattenTo" + TypeUtils.GetCollectionKindString(kind))));
    }

    private void Add(string type, string name, IOperationImplementation implementation)
    {
      // Adding the same key again replaces the earlier entry.
      operations[type + "." + name] = implementation;
    }

    private void Simple(string type, params string[] names)
    {
      foreach (var name in names)
        Add(type, name, new SimpleOperationImplementation(new Identifier(CSharpHelpers.UpperCaseName(name))));
    }

    /// <summary>
    /// The arguments must alternate name and OperatorKind. An odd count or a wrong element type
    /// throws.
    /// </summary>
    private void Binary(string type, params object[] pairs)
    {
      for (int i = 0; i < pairs.Length; i += 2)
        Add(type, (string)pairs[i], new BinaryOperatorImplementation((BinaryOperator.OperatorKind)pairs[i + 1]));
    }

    /// <summary>
    /// Yields names from most to least specific and always ends with OclAny. Integer yields
    /// Integer, Real, OclAny; UnlimitedNatural yields the same three; Real yields Real, OclAny; a
    /// Sequence yields Sequence, Collection, OclAny.
    /// </summary>
    private IEnumerable<string> TypeNames(Classifier type)
    {
      if (type is CollectionType)
      {
        yield return ((CollectionType)type).CollectionKind.ToString();
        yield return "Collection";
      }
      else if (type == TypesLibrary.Boolean)
        yield return "Boolean";
      else if (type == TypesLibrary.String)
        yield return "String";
      else if (type == TypesLibrary.UnlimitedNatural || type == TypesLibrary.Integer || type == TypesLibrary.Real)
      {
        if (type != TypesLibrary.Real)
          yield return "Integer";
        yield return "Real";
      }
      yield return "OclAny";
    }

    public IOperationImplementation GetOperationImplementation(Drarora.Model.OCL.AST.OperationCallExp node)
    {
      // An operation from the translated model wins over any library entry with the same name.
      var modelOperation = translation.FindOperation(node.ReferredOperation);
      if (modelOperation != null)
        return new ModelOperationImplementation(modelOperation);
      if (node.Source is Drarora.Model.OCL.AST.TypeExp)
      {
        translation.AddError(Errors.ClassLiteralsNotSupported);
        return error;
      }
      var name = node.ReferredOperation.Name;
      // In OCL, "-" with no arguments is negation and with one argument is subtraction.
      if (name == "-" && node.Arguments.Count == 0)
        name = "unary-";
      IOperationImplementation implementation;
      foreach (var type in TypeNames(node.Source.Type))
      {
        if (operations.TryGetValue(type + "." + name, out implementation))
          return implementation;
      }
      // The error kind depends on whether the source is a collection.
      translation.AddError(node.Source.Type is CollectionType ? Errors.CollectionOperationNotImplemented : Errors.OperationNotImplemented);
      return error;
    }

    public IIteratorImplementation GetIteratorImplementation(string iteratorName, CollectionType sourceType)
    {
      switch (iteratorName)
      {
        case "select":
        case "reject":
          // select and reject append the source collection kind to "SelectTo"/"RejectTo". forAll
          // and exists pass int.MaxValue as the second argument, where the other multi-iterator
          // entries pass 1.
          return new MultiIteratorImplementation(CSharpHelpers.UpperCaseName(iteratorName) + "To" + TypeUtils.GetCollectionKindString(sourceType.CollectionKind), 1);
        case "forAll":
        case "exists":
          return new MultiIteratorImplementation(CSharpHelpers.UpperCaseName(iteratorName), int.MaxValue);
        case "any":
        case "one":
          return new MultiIteratorImplementation(CSharpHelpers.UpperCaseName(iteratorName), 1);
        case "collect":
        case "closure":
          // collect and closure pass the element type and add the kind suffix. collectNested also
          // adds the body type. sortedBy adds the body type and the suffix but no element
          // argument. isUnique adds only the body type.
          return new TypedIteratorImplementation(CSharpHelpers.UpperCaseName(iteratorName) + "To", false, true, true);
        case "collectNested":
          return new TypedIteratorImplementation("CollectNestedTo", true, true, true);
        case "sortedBy":
          return new TypedIteratorImplementation("SortedByTo", true, false, true);
        case "isUnique":
          return new TypedIteratorImplementation("IsUnique", true, false, false);
      }
      translation.AddError(Errors.IteratorNotImplemented);
      return error;
    }
  }
}
