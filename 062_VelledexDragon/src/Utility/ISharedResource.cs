/*
 * Declares the initialization and synchronization calls a shared resource offers; methods of the
 * same names are called through Sync in the collection and composite classes, where
 * FinishInitialization ends construction and EnsureInitialized comes before disposal.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Velledex.Dragon.Utility
{
    [SuppressMessage("Microsoft.Design", "CA1005:AvoidExcessiveParametersOnGenericTypes", Justification = "Nothing to do here due to architecture.")]
    public interface ISharedResource
    {
        void FinishInitialization();

        void EnsureInitialized();

        /// <summary>
        /// Each execute method has an Action form and a Func&lt;TResult&gt; form that hands back
        /// the delegate's result.
        /// </summary>
        void ExecuteSynchronized(Action action);

        [SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "T", Justification = "Standard generic type.")]
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "False positive.")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Just a way to describe generic type.")]
        TResult ExecuteSynchronized<TResult>(Func<TResult> func);

        /// <summary>
        /// The collection routes every member through this pair, for example returning Count or the
        /// result of Contains.
        /// </summary>
        void ExecuteEnsuringNotDisposed(Action action);

        [SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "T", Justification = "Standard generic type.")]
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "False positive.")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Nothing to do here.")]
        TResult ExecuteEnsuringNotDisposed<TResult>(Func<TResult> func);

        void RequestDisposing();
    }
}
