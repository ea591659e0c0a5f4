/*
 * Declares asynchronous file-system operations, each addressed by a FileSystemSpecifier; the
 * browse calls return entries as strings, while create and delete report only completion.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface
{
    public interface IFileSystemService
    {


        Task<IEnumerable<String>> BrowseFilesAsync(FileSystemSpecifier specifier);

        Task CreateDirectoryAsync(FileSystemSpecifier specifier);

        Task<IEnumerable<String>> BrowseDirectoryAsync(FileSystemSpecifier specifier);

        Task DeleteAsync(FileSystemSpecifier specifier);

    }
}
