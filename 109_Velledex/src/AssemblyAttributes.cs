#pragma warning disable
#region Using Statements
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#endregion


////////////////////////////////////////////////////////////////////////
// COMMON ASSEMBLY INFORMATION
////////////////////////////////////////////////////////////////////////
// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly - all values will automatically be set by
// our customized Microsoft Build Engine task.

[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyDescription("InPlantBusinessLogic")]
[assembly: AssemblyTitle("Dragon_EnrollmentService.PlatComm_Release")]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components. If you need to access a type in this assembly from
//  COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// Guid for assembly, used by the registration wizard to register this assembly.
[assembly: Guid("e0c3d057-a4e7-4a70-ab6f-eca12016266e")]

// Strong name key file name
////////////////////////////////////////////////////////////////////////
// COMMON VERSIONING INFORMATION
////////////////////////////////////////////////////////////////////////
// An acceptable .NET version consists of up to five parts: major.minor.build.revision.qfe
// Build and revision are completely optional and defaults values don't need to be specified.
// QFE is not understood by .NET versioning and will be ignored.
//
// Version instructions:
// - SNAPSHOT builds (SNAPSHOT=true)  use version 1.0.* for versionInfo and key files will not be updated.
// - Continuous builds (IsPeriodicBuild=false) use version 1.0.* for versionInfo and key files will be updated.
// - Periodic builds (IsPeriodicBuild=true) use full version info extracted from FullBuildNumber: major.minor.build.revision
//   - Builds are tagged with the revision number only: ".\scm-tool.exe" revlabel BUILD_NUMBER
//   - Dragon user branches periodic builds will follow the pattern: Major.Minor.Build.sourceControlRev.hex(BUILD_NUMBER)-userBranch
// - Developer local builds will use version 1.0.* for versionInfo and key files will not be updated.
// - Release (RELEASE=true) builds (versionInfo and keyfiles) use values provided in FullBuildNumber param

[assembly: AssemblyVersion("1.0.0.0")]

// Assembly FileVersion is used to uniquely tag official builds.
// Continuous builds (IsPeriodicBuild=false) will use Major.Minor.Build.Revision.hex(BUILD_NUMBER) for the fileVersion.
// SNAPSHOT builds (SNAPSHOT=true) will use this fileVersion value but will not update the key files or versionInfo.cs.
//
// Official builds (IsPeriodicBuild=true) will use this value along with AssemblyVersion.
// FileVersion can be anything upto 15 characters long.
[assembly: AssemblyFileVersion("1.10.20177.1")]

// Note this value contains the version details for BuildArtifacts. You will not be able to do a filegroup override if you update this value.
[assembly: AssemblyInformationalVersion("Dragon_InPlantBusinessLogic_Release_1.10.20177.1")]
#pragma warning restore
