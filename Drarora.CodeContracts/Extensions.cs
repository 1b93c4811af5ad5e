/*
 * Adds an item to a list only when the list does not already contain it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drarora.CodeContracts
{
  static class Extensions
  {
    public static void AddUnique<T>(this List<T> list, T item)
    {
      if (!list.Contains(item))
        list.Add(item);
    }
  }
}
