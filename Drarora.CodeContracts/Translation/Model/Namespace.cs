/*
 * Hands out unique identifiers within a scope and its ancestors. Names are registered with AddName
 * while the model is built, and Assign then resolves them in registration order. A suggested name
 * is kept when it is free. Otherwise it gets the next free numeric suffix: if "value" is taken,
 * the next "value" becomes "value1" and the one after that "value2".
 */
using System.Collections.Generic;

namespace Drarora.CodeContracts.Translation.Model
{
    internal class Namespace
    {
        private readonly Namespace parent;

        /// <summary>
        /// Remembers the last suffix used for each suggested name, so later duplicates resume from
        /// it instead of retrying from 1.
        /// </summary>
        private readonly Dictionary<string, int> counters = new Dictionary<string, int>();

        private readonly List<Name> names = new List<Name>();

        /// <summary>
        /// Holds only names already assigned by this instance; registered but unassigned names
        /// reserve nothing.
        /// </summary>
        private readonly HashSet<string> usedNames = new HashSet<string>();

        public Namespace(Namespace parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Registration only; the name receives its identifier when Assign runs.
        /// </summary>
        public void AddName(Name name)
        {
            names.Add(name);
        }

        private bool IsUsed(string name)
        {
            if (usedNames.Contains(name))
                return true;
                
            // Checking the ancestors keeps a child scope from reusing a name assigned in any
            // enclosing scope, but this only covers ancestors that have already run Assign.
            if (parent != null)
                return parent.IsUsed(name);

            return false;
        }

        public void Assign(Translation translation)
        {
            foreach (Name name in names)
            {
                string suggested = name.Suggested;
                if (IsUsed(suggested))
                {
                    int count;
                    // When the name has no entry, TryGetValue leaves count at 0, so the first
                    // candidate is suggested + "1".
                    counters.TryGetValue(suggested, out count);
                    string next;
                    do
                    {
                        count++;
                        next = suggested + count;
                    }
                    while (IsUsed(next));

                    counters[suggested] = count;
                    name.Set(next);
                    usedNames.Add(next);
                }
                else
                {
                    name.Set(suggested);
                    usedNames.Add(suggested);
                }
            }
        }
    }
}
