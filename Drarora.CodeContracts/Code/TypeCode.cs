/*
 * Writes C# source text for one type declaration into a StringBuilder. It emits each attribute in
 * brackets on its own line, then optional access and method-type modifiers, the type kind, the
 * name and an optional base list. Each member then generates its own text between braces. Callers
 * fill Bases, Members and Attributes, which start empty, before Generate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Drarora.CodeContracts.Code
{
  internal class Type : ICodeGenerator
  {
    public Identifier Name { get; set; }
    public Access Access { get; set; }
    public TypeType TypeType { get; set; }
    public MethodType MethodType { get; set; }
    public List<Identifier> Bases { get; private set; }
    public List<ICodeGenerator> Members { get; private set; }
    public List<Expression> Attributes { get; private set; }
    public Type()
    {
      Bases = new List<Identifier>();
      Members = new List<ICodeGenerator>();
      Attributes = new List<Expression>();
    }

    public void Generate(StringBuilder sb)
    {
      foreach (var e in Attributes)
      {
        sb.Append("[");
        e.Generate(sb);
        sb.AppendLine("]");
      }
      // Default enum values print nothing, and other values print as their lowercase enum name, so
      // Public gives "public ".
      if (Access != Access.Default)
      {
        sb.Append(Access.ToString().ToLowerInvariant());
        sb.Append(" ");
      }
      if (MethodType != MethodType.Default)
      {
        sb.Append(MethodType.ToString().ToLowerInvariant());
        sb.Append(" ");
      }
      sb.Append(TypeType.ToString().ToLowerInvariant());
      sb.Append(" ");
      Name.Generate(sb);
      // The colon precedes only the first base and later ones get ", ", so bases A and B give " :
      // A, B".
      bool first = true;
      foreach (var b in Bases)
      {
        if (first)
        {
          sb.Append(" : ");
          first = false;
        }
        else
          sb.Append(", ");
        b.Generate(sb);
      }
      sb.AppendLine(" {");
      foreach (var m in Members)
      {
        m.Generate(sb);
      }
      sb.AppendLine("}");
    }
  }
}
