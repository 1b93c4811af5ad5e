using System.Collections.Generic;
using System.Text;

namespace Drarora.CodeContracts.Code
{
  internal enum Access { Default, Public, Private, Internal }

  internal enum TypeType { Class, Interface, Struct }

  internal enum MethodType { Default, Abstract, Sealed, Static, Virtual, Override }

  /// <summary>
  /// Shared writers for declaration headers and bodies. Every attribute goes on its own line in
  /// brackets, then the lower-cased access and method modifiers follow, each with a trailing space.
  /// </summary>
  internal static class DeclarationWriter
  {
    public static void Header(StringBuilder sb, List<Expression> attributes, Access access, MethodType methodType)
    {
      if (attributes != null)
      {
        foreach (var a in attributes)
        {
          sb.Append("[");
          a.Generate(sb);
          sb.AppendLine("]");
        }
      }
      // The enum name lower-cased is the C# keyword, so Access.Internal writes "internal ".
      // Default writes nothing, leaving C#'s own default access.
      if (access != Access.Default)
        sb.Append(access.ToString().ToLowerInvariant()).Append(" ");
      if (methodType != MethodType.Default)
        sb.Append(methodType.ToString().ToLowerInvariant()).Append(" ");
    }

    /// <summary>
    /// The opening brace starts with a space so it follows a signature on the same line. The
    /// closing brace gets no newline, so the caller decides what comes after it.
    /// </summary>
    public static void Body(StringBuilder sb, List<ICodeGenerator> statements)
    {
      sb.AppendLine(" {");
      foreach (var s in statements)
        s.Generate(sb);
      sb.Append("}");
    }
  }

  internal class Enum : ICodeGenerator
  {
    public Access Access { get; set; }
    public Identifier Name { get; set; }
    public List<Identifier> Members { get; private set; }
    public Enum()
    {
      Members = new List<Identifier>();
    }

    public void Generate(StringBuilder sb)
    {
      DeclarationWriter.Header(sb, null, Access, MethodType.Default);
      sb.Append("enum ");
      Name.Generate(sb);
      sb.AppendLine(" {");
      // Every member gets a trailing comma, the last one included, which C# accepts in enum
      // declarations.
      foreach (var m in Members)
      {
        m.Generate(sb);
        sb.AppendLine(",");
      }
      sb.AppendLine("}");
    }
  }

  internal class FieldDeclaration : ICodeGenerator
  {
    public Access Access { get; set; }
    public bool IsStatic { get; set; }
    public bool IsReadOnly { get; set; }
    public Expression Type { get; set; }
    public Identifier Name { get; set; }
    public Expression Initializer { get; set; }

    public void Generate(StringBuilder sb)
    {
      // IsStatic reuses MethodType.Static to write "static ", so "readonly" always comes after it.
      DeclarationWriter.Header(sb, null, Access, IsStatic ? MethodType.Static : MethodType.Default);
      if (IsReadOnly)
        sb.Append("readonly ");
      Type.Generate(sb);
      sb.Append(" ");
      Name.Generate(sb);
      if (Initializer != null)
      {
        sb.Append(" = ");
        Initializer.Generate(sb);
      }
      sb.AppendLine(";");
    }
  }

  internal class PropertyDeclaration : ICodeGenerator
  {
    public List<Expression> Attributes { get; private set; }
    public Access Access { get; set; }
    public MethodType MethodType { get; set; }
    public Expression Type { get; set; }
    public Identifier Name { get; set; }
    public bool HasGetter { get; set; }
    public bool HasSetter { get; set; }
    public Access SetterAccess { get; set; }
    public List<ICodeGenerator> Getter { get; set; }
    public List<ICodeGenerator> Setter { get; set; }
    public PropertyDeclaration()
    {
      Attributes = new List<Expression>();
    }

    public void Generate(StringBuilder sb)
    {
      DeclarationWriter.Header(sb, Attributes, Access, MethodType);
      Type.Generate(sb);
      sb.Append(" ");
      Name.Generate(sb);
      sb.Append(" {");
      // An accessor is written when it is flagged or has a body. A flag without a body gives an
      // auto accessor such as "get;".
      if (HasGetter || Getter != null)
        Accessor(sb, Access.Default, "get", Getter);
      if (HasSetter || Setter != null)
        Accessor(sb, SetterAccess, "set", Setter);
      sb.AppendLine(" }");
    }

    private static void Accessor(StringBuilder sb, Access access, string keyword, List<ICodeGenerator> body)
    {
      sb.Append(" ");
      DeclarationWriter.Header(sb, null, access, MethodType.Default);
      sb.Append(keyword);
      if (body == null)
        sb.Append(";");
      else
        DeclarationWriter.Body(sb, body);
    }
  }

  internal class MethodDeclaration : ICodeGenerator
  {
    public List<Expression> Attributes { get; private set; }
    public Access Access { get; set; }
    public MethodType MethodType { get; set; }
    public Expression ReturnType { get; set; }
    public Identifier Name { get; set; }
    public List<Expression> Parameters { get; private set; }
    public Expression Initializer { get; set; }
    public List<ICodeGenerator> Body { get; set; }
    public MethodDeclaration()
    {
      Attributes = new List<Expression>();
      Parameters = new List<Expression>();
    }

    public void Generate(StringBuilder sb)
    {
      DeclarationWriter.Header(sb, Attributes, Access, MethodType);
      // A null ReturnType writes the name with no type before it, which is the form a constructor
      // declaration takes.
      if (ReturnType != null)
      {
        ReturnType.Generate(sb);
        sb.Append(" ");
      }
      Name.Generate(sb);
      sb.Append("(");
      for (int i = 0; i < Parameters.Count; i++)
      {
        if (i > 0)
          sb.Append(", ");
        Parameters[i].Generate(sb);
      }
      sb.Append(")");
      // Writes a chained call after the parameter list, as in "Name(...) : base(...)".
      if (Initializer != null)
      {
        sb.Append(" : ");
        Initializer.Generate(sb);
      }
      // A null Body ends the declaration with ";", which is the form abstract and interface
      // members need.
      if (Body == null)
        sb.Append(";");
      else
        DeclarationWriter.Body(sb, Body);
      // Body leaves the line open after "}", so the newline is written here.
      sb.AppendLine();
    }
  }

  internal class ExpressionStatement : ICodeGenerator
  {
    public Expression Expression { get; private set; }
    public ExpressionStatement(Expression expression)
    {
      Expression = expression;
    }

    public void Generate(StringBuilder sb)
    {
      Expression.Generate(sb);
      sb.AppendLine(";");
    }
  }

  internal class ReturnStatement : ICodeGenerator
  {
    public Expression Expression { get; private set; }
    public ReturnStatement(Expression expression = null)
    {
      Expression = expression;
    }

    public void Generate(StringBuilder sb)
    {
      // A null expression gives a bare "return;".
      sb.Append("return");
      if (Expression != null)
      {
        sb.Append(" ");
        Expression.Generate(sb);
      }
      sb.AppendLine(";");
    }
  }

  internal class ThrowStatement : ICodeGenerator
  {
    public Expression Expression { get; private set; }
    public ThrowStatement(Expression expression)
    {
      Expression = expression;
    }

    public void Generate(StringBuilder sb)
    {
      sb.Append("throw ");
      Expression.Generate(sb);
      sb.AppendLine(";");
    }
  }
}
