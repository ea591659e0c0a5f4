using System;
using System.Reflection;
using System.Threading;
using OpenNETCF.Threading;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// One system-wide mutex per resource name. Create blocks until the lock is owned. TryCreate
    /// never waits and succeeds only when it creates the mutex. Dispose must run on the thread that
    /// acquired the lock, because a mutex is released only by its owning thread.
    /// </summary>
    public class NamedLock : IDisposable
    {
        /// <summary>
        /// Names go into the Global namespace, so "db" becomes "Global\NamedLock_db".
        /// </summary>
        private const String MutexNamePrefix = "Global\\NamedLock_{0}";
        private const int MutexRightsReadPermissions = 0x00020000;
        private const int MutexRightsFullControlPermissions = 0x001F0001;
        private const int AccessControlTypeAllow = 0x0;
        private const int WellKnownSidTypeWorldSid = 1;

        private static readonly ConstructorInfo MutexConstructorInfoBoolStringOutBool;
        private static readonly MethodInfo OpenExistingMethodInfo;
        private static readonly MethodInfo GetAccessControlMethodInfo;
        private static readonly MethodInfo SetAccessControlMethodInfo;
        private static readonly MethodInfo AddAcessRuleMethodInfo;

        private static readonly object MutexAccessRule;
        private static readonly object EveryoneIdentifier;
        private static readonly ConstructorInfo MutexAccessRuleConstructorInfo;

        private readonly WaitHandle _mutex;

        #region Ctors
        /// <summary>
        /// On WinCE every static reflection field stays null, so the non-WinCE paths that use them
        /// must never run there.
        /// </summary>
        static NamedLock()
        {
            // this check would be nice to do at runtime because of CE and desktop, but it may not be possible on desktop
            // if the named-mutex does not use the "Global\" prefix, as the named mutex names MUST be unique from session
            // to session, thus "Global\" prefix
            //    so you may not be able to use the below check in the case of NETCF when it runs on CE because 
            //    we don't have the correct methods to call the the non-CE version
            if (Environment.OSVersion.Platform != PlatformID.WinCE)
            {
                var mutexType = typeof(Mutex);
                // This is the (initiallyOwned, name, out createdNew) constructor. After Invoke,
                // the out value is read back from the parameters array.
                MutexConstructorInfoBoolStringOutBool =
                      mutexType.GetConstructor(new[] { typeof(bool), typeof(string), typeof(bool).MakeByRefType() });

                GetAccessControlMethodInfo = mutexType.GetMethod("GetAccessControl");
                SetAccessControlMethodInfo = mutexType.GetMethod("SetAccessControl");

                var mutexRightsType = Type.GetType("System.Security.AccessControl.MutexRights");
                OpenExistingMethodInfo = mutexType.GetMethod("OpenExisting",
                                                             BindingFlags.Public | BindingFlags.Static, null, new[]
                                                                                                                   {
                                                                                                                       typeof
                                                                                                                           (string
                                                                                                                           ),
                                                                                                                       mutexRightsType
                                                                                                                   }, null);

                var mutexSecurityType = Type.GetType("System.Security.AccessControl.MutexSecurity");
                AddAcessRuleMethodInfo = mutexSecurityType.GetMethod("AddAccessRule");

                var sidType = Type.GetType("System.Security.Principal.SecurityIdentifier");
                var wellKnownSidType = Type.GetType("System.Security.Principal.WellKnownSidType");
                var sidTypeConstructorInfo = sidType.GetConstructor(new[] { wellKnownSidType, sidType });

                var mutexAccessRuleType = Type.GetType("System.Security.AccessControl.MutexAccessRule");
                var identityReferenceType = Type.GetType("System.Security.Principal.IdentityReference");
                var accessControlType = Type.GetType("System.Security.AccessControl.AccessControlType");
                MutexAccessRuleConstructorInfo = mutexAccessRuleType.GetConstructor(new[]
                                                                                        {
                                                                                            identityReferenceType,
                                                                                            mutexRightsType,
                                                                                            accessControlType
                                                                                        });

                // The world SID. The null domain argument is accepted for this well-known type.
                EveryoneIdentifier = sidTypeConstructorInfo.Invoke(new[] { (Object)WellKnownSidTypeWorldSid, null });
                // Default rule granting Everyone full control, so processes under other accounts
                // or sessions can open and wait on the mutex.
                MutexAccessRule = MutexAccessRuleConstructorInfo.Invoke(new[]
                                                                            {
                                                                                EveryoneIdentifier,
                                                                                MutexRightsFullControlPermissions,
                                                                                AccessControlTypeAllow
                                                                            });
            }
        }

        private NamedLock(String resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ArgumentException("The resource name cannot be empty", "resourceName");

            var mutexName = string.Format(MutexNamePrefix, resourceName);
            // If Compact Framework, use OpenNETCF NamedMutex (doesn't bother setting access control)
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Not initially owned. Ownership is taken by WaitForMutex below.
                _mutex = new NamedMutex(false, mutexName);
            }
            else
            {
                // We need to reflection-invoke the mutex cause of CompactFramework compatibility.
                // We're invoking a constructor that does not exist in CompactFramework, but rest
                // assured we don't execute anything constructing CFx Mutexes here.
                object[] parameters = new object[] { false, mutexName, false };
                // Created without ownership even if it already exists, so the wait below is what
                // acquires it.
                _mutex = (WaitHandle)MutexConstructorInfoBoolStringOutBool.Invoke(parameters);

                // BTW: We can't actually use the is keyword for NamedMutex because it doesn't exist
                // in CompactFramework.  We use the base class instead.
                Boolean alreadyExists = (Boolean)parameters[2];
                // parameters[2] holds the constructor's createdNew result, so the ACL is updated
                // only by the call that created the mutex.
                if (alreadyExists)
                {
                    UpdateMutexSecurity(_mutex);
                }
            }

            // Blocks with no timeout until the mutex is acquired.
            WaitForMutex(_mutex);
        }

        private NamedLock(String resourceName, out Boolean createdNew)
        {
            if (string.IsNullOrEmpty(resourceName))
                throw new ArgumentException("The resource name cannot be empty", "resourceName");

            var mutexName = string.Format(MutexNamePrefix, resourceName);
            // If Compact Framework, use OpenNETCF NamedMutex (doesn't bother setting access control)
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Asks for initial ownership. It is granted only if this call creates the mutex,
                // which createdNew reports.
                _mutex = new NamedMutex(true, mutexName, out createdNew);
            }
            else
            {
                // We need to reflection-invoke the mutex cause of CompactFramework compatibility.
                // We're invoking a constructor that does not exist in CompactFramework, but rest
                // assured we don't execute anything constructing CFx Mutexes here.
                object[] parameters = new object[] { true, mutexName, false };
                _mutex = (WaitHandle)MutexConstructorInfoBoolStringOutBool.Invoke(parameters);

                // BTW: We can't actually use the is keyword for NamedMutex because it doesn't exist
                // in CompactFramework.  We use the base class instead.
                createdNew = (Boolean)parameters[2];
                // Only the creator, which is also the owner, sets the ACL.
                if (createdNew)
                {
                    UpdateMutexSecurity(_mutex);
                }
            }
        }
        #endregion

        /// <summary>
        /// The method creates a system-wide lock for the resource name.
        /// </summary>
        /// <param name="resourceName">The name of the resource if it would be used by multiple applications.</param>
        /// <returns>The lock object.</returns>
        public static IDisposable Create(String resourceName)
        {
            return new NamedLock(resourceName);
        }

        /// <summary>
        /// The method tries to create a system-wide lock for the resource name.
        /// </summary>
        /// <param name="resourceName">The name of the resource if it would be used by multiple applications.</param>
        /// <param name="namedLock">The lock object. If the lock is not created, the value is set to null.</param>
        /// <returns>True if the lock was created successfully. False otherwise.</returns>
        public static Boolean TryCreate(String resourceName, out IDisposable namedLock)
        {
            var status = false;
            // Stays null unless this call created, and therefore owns, the mutex.
            namedLock = null;

            NamedLock @lock = null;
            try
            {
                @lock = new NamedLock(resourceName, out status);
                if (status)
                {
                    namedLock = @lock;
                }
            }
            finally
            {
                if (!status && @lock != null)
                {
                    // Not owned here, so the mutex is closed without ReleaseMutex, which throws
                    // for a mutex the thread does not own.
                    @lock.DisposeInternal(false);
                }
            }

            return status;
        }

        /// <summary>
        /// The method checks whether the specified resource name is locked by another application instance.
        /// </summary>
        /// <param name="resourceName">The name of the resource if it would be used by multiple applications.</param>
        /// <returns>True if the resource name is locked. False otherwise.</returns>
        public static Boolean IsLocked(String resourceName)
        {
            // Empty names are allowed here, unlike in Create and TryCreate.
            if (resourceName == null) throw new ArgumentNullException("resourceName");

            var status = false;

            var mutexName = string.Format(MutexNamePrefix, resourceName);
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    using (NamedMutex.OpenExisting(mutexName))
                    {
                        
                    }
                }
                else
                {
                    // Opens with read permissions only, which is enough to show the mutex exists.
                    // The handle is closed at once and never waited on.
                    using((IDisposable)OpenExistingMethodInfo.Invoke(null, new object[] { mutexName, MutexRightsReadPermissions }))
                    {

                    }
                }

                // Only existence is checked. The result is true while any handle keeps the mutex
                // alive, including one held by this process.
                status = true;
            }
            catch (OpenNETCF.Threading.WaitHandleCannotBeOpenedException)
            {
            }
            catch (TargetInvocationException ex)
            {
                // When WaitHandleCannotBeOpenedException thrown by MethodInfo is not accessible at runtime, so we check by the exception name
                if (ex.InnerException == null ||
                    ex.InnerException.GetType().Name.Cmp(typeof (OpenNETCF.Threading.WaitHandleCannotBeOpenedException).Name) == false)
                {
                    // Any other failure, such as denied access, propagates.
                    throw;
                }
            }

            return status;
        }

        
        #region Implement IDisposable

        /// <summary>
        /// The method releases the system-wide lock after one has acquired it.
        /// </summary>
        public void Dispose()
        {
            // Releases before closing. Call it once, from the owning thread.
            DisposeInternal(true);
        }

        private void DisposeInternal(Boolean releaseBeforeDispose)
        {
            if(releaseBeforeDispose)
            {
                if (Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    ((NamedMutex) _mutex).ReleaseMutex();
                }
                else
                {
                    ((Mutex) _mutex).ReleaseMutex();
                }
            }

            // Explicit dispose is preferred to calling Close() directly
            _mutex.Dispose();
        }

        #endregion
        #region Static helper methods
        private static void WaitForMutex(WaitHandle mutex)
        {
            // If another instance crashes or otherwise doesn't release us,
            // we pretend that we've acquired ownership because the kernel
            // has marked us as the owner of the abandoned mutex.
            // You can test this by attempting to connect while another synced application has crashed...
            // We left things as throw instead of return so we can detect memory allocation problems
            // like OutOfMemory or AppDomainUnloaded or ThreadAbort.
            try
            {
                // No timeout, so this blocks until the mutex is owned.
                mutex.WaitOne();

            }
            catch (Exception ex)
            {
                // Matched by type name. An abandoned mutex counts as acquired, and every other
                // exception is rethrown.
                if (ex.GetType().Name.Contains("AbandonedMutexException") == false)
                {
                    throw;
                }
            }
        }

        private static void UpdateMutexSecurity(object mutex)
        {
            // Mutex access rules are Windows's; elsewhere the framework has none to set.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return;

            // The rule is added to the current ACL and written back, so existing entries are kept.
            var currentAccessControl = GetAccessControlMethodInfo.Invoke(mutex, null);
            AddAcessRuleMethodInfo.Invoke(currentAccessControl, new[] { MutexAccessRule });
            try
            {
                SetAccessControlMethodInfo.Invoke(mutex, new[] { currentAccessControl });
            }
            catch (Exception)
            {
                /*		Some documented Win32 API errors we can ignore:

                        5: ERROR_ACCESS_DENIED
                            User doesn't have permission to modify the ACL.
                            Typically, and for our purposes, this would be a
                            non-admin user running a Terminal Services session
                            that has a named mutex associated with it
                            in the Global namespace.
                        1306: ERROR_CANT_OPEN_ANONYMOUS
                            Anonymous users (NULL hToken in Impersonation,
                            or NULL pSid in GetTokenInformation) can't do this.
                        1350: ERROR_CANT_EMULATE_EVERYONE
                            This check determines whether original calling IDs had an Everyone
                            group. This is not supported late in the product cycle, during the
                            service pack in which SE_GROUP_ENABLED_SID is introduced. Since Everyone
                            is presumed to be a well-known group, there are other ways
                            for downlevel code to determine whether an impersonated client has
                            an Everyone SID.
                */

                // If that fails, try creating a MutexAccessRule that is just ReadPermissions
                // instead of all rights like the FullControl policy above.
                var syncAccessRule = MutexAccessRuleConstructorInfo.Invoke(new[]
                                                                               {
                                                                                   EveryoneIdentifier,
                                                                                   MutexRightsReadPermissions,
                                                                                   AccessControlTypeAllow
                                                                               });
                // The ACL is read again, so the full-control rule that failed to apply is not
                // written a second time.
                currentAccessControl = GetAccessControlMethodInfo.Invoke(mutex, null);
                AddAcessRuleMethodInfo.Invoke(currentAccessControl, new[] { syncAccessRule });
                // A failure here is not caught and propagates to the constructor.
                SetAccessControlMethodInfo.Invoke(mutex, new[] { currentAccessControl });
            }
        }
        #endregion
    }
}
