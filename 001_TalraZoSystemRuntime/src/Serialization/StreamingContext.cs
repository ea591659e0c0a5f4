/*
 * Pairs a StreamingContextStates value with an optional context object. Two instances are equal
 * when their states match and both refer to the same context object.
 */
using System;
namespace TalraZo.System.Runtime.Serialization
{
    public struct StreamingContext
    {
        internal StreamingContextStates state;
        internal Object additionalContext;

        public StreamingContext(StreamingContextStates state)
            : this(state, null)
        {
        }

        public StreamingContext(StreamingContextStates state, Object additional)
        {
            this.state = state;
            this.additionalContext = additional;
        }

        public Object Context
        {
            get { return additionalContext; }
        }

        public override bool Equals(Object obj)
        {
            // The context comparison uses reference equality on object, so two distinct but
            // equivalent context objects are unequal.
            if (obj is StreamingContext)
                if ((((StreamingContext)obj).additionalContext == additionalContext)
                        && (((StreamingContext)obj).state == state))
                    return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes on state alone, which stays consistent with Equals because equal instances
            // share a state.
            return (int)state;
        }

        public StreamingContextStates State
        {
            get
            {
                return state;
            }
        }
    }
}
