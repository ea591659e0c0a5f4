/*
 * Combines a Type with a StreamingContext and gives them value equality, so the pair can serve as
 * a hash key.
 */
using System;

namespace TalraZo.System.Runtime.Serialization
{
    internal sealed class TypeContextHolder
    {
        private Type type;
        private StreamingContext context;

        internal TypeContextHolder(Type type, StreamingContext context)
        {
            this.type = type;
            this.context = context;
        }
        public override bool Equals(Object obj)
        {
            TypeContextHolder tch = obj as TypeContextHolder;

            if (tch != null)
                if ((tch.type == type) && tch.context.State == context.State)
                    return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Uses only the type; holders that are equal share a type, so their hashes match.
            return type.GetHashCode();
        }
    }
}
