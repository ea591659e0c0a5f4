// The PC package reader that FileInstallService imports; the mock reads packages through the CMS
// package support Reader (CmsSupportInstall), so it uses no type of this namespace.
namespace IsaCmsPackageReader.Pc
{
}
