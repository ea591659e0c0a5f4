/*
 * Wraps a FileSystemRequestSender so a platform's file system can be browsed, have directories
 * created and have items deleted through awaitable tasks. Each method builds a request specifier
 * from the specifier's platform id and path, starts the request with a Begin call and an empty
 * callback, then awaits a StartNew task that blocks on the matching End call. Browse results are
 * filtered by item type and reduced to their paths.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.Platform;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Velledex.PlatformComm.LargeDataTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PlatformServiceManager.Dragon
{
   internal class FileSystemService : IFileSystemService
   {
      private readonly FileSystemRequestSender _fileSystemRequestSender;

      public FileSystemService(FileSystemRequestSender fileSystemRequestSender)
      {
         _fileSystemRequestSender = fileSystemRequestSender;
      }

      public async Task<IEnumerable<string>> BrowseFilesAsync(FileSystemSpecifier browseSpecifier)
      {
         RequestSpecifier<LdtItem> browseRequestSpecifier = FileSystemRequestSender.BuildBrowseSpecifier(browseSpecifier.PlatformId, browseSpecifier.Path, browseSpecifier.AdditionalParameter);
         // The empty callback means completion is observed only through the End call below, which
         // runs on a pool thread so the caller's thread is not blocked while it waits.
         IAsyncOperation asyncOp = _fileSystemRequestSender.BeginGetLdtItems(browseRequestSpecifier, (ao => { }));
         LdtItemsData ldtItemsData = await System.Threading.Tasks.Task<LdtItemsData>.Factory.StartNew(() =>
         {
            return _fileSystemRequestSender.EndRequest(asyncOp).TopicResultData.Data;
         });

         // Folder entries are dropped here, and the query is deferred, so the filter runs only
         // when the caller enumerates the result.
         return ldtItemsData.Items.Where(i => i.Type == LdtItemType.File)
                                  .Select(i => i.Path);
      }

      public async Task CreateDirectoryAsync(FileSystemSpecifier browseSpecifier)
      {
         RequestSpecifier<LdtItem> createItemSpecifier = FileSystemRequestSender.BuildCreateItemSpecifier(browseSpecifier.PlatformId, new LdtItem(LdtItemType.Folder, browseSpecifier.Path));
         IAsyncOperation asyncOp = _fileSystemRequestSender.BeginRequest(createItemSpecifier, ao => { });
         // The returned data is discarded; awaiting still surfaces any exception thrown by
         // EndRequest to the caller.
         await Task<LdtItemsData>.Factory.StartNew(() => _fileSystemRequestSender.EndRequest(asyncOp).TopicResultData.Data);
      }

      public async Task<IEnumerable<string>> BrowseDirectoryAsync(FileSystemSpecifier browseSpecifier)
      {
         RequestSpecifier<LdtItem> browseRequestSpecifier = FileSystemRequestSender.BuildBrowseSpecifier(browseSpecifier.PlatformId, browseSpecifier.Path, browseSpecifier.AdditionalParameter);
         IAsyncOperation asyncOp = _fileSystemRequestSender.BeginGetLdtItems(browseRequestSpecifier, (ao => { }));
         LdtItemsData ldtItemsData = await System.Threading.Tasks.Task<LdtItemsData>.Factory.StartNew(() => _fileSystemRequestSender.EndRequest(asyncOp).TopicResultData.Data);

         // Uses the same browse request as BrowseFilesAsync but keeps only folder entries.
         return ldtItemsData.Items.Where(i => i.Type == LdtItemType.Folder).Select(i => i.Path);
      }

      public async Task DeleteAsync(FileSystemSpecifier deleteSpecifier)
      {
         // The item is built with type File for whatever path is given.
         RequestSpecifier<LdtItem> deleteItemSpecifier = FileSystemRequestSender.BuildDeleteItemSpecifier(deleteSpecifier.PlatformId, new LdtItem(LdtItemType.File, deleteSpecifier.Path));
         IAsyncOperation asyncOp = _fileSystemRequestSender.BeginGetLdtItems(deleteItemSpecifier, (ao => { }));
         await System.Threading.Tasks.Task.Factory.StartNew(() => _fileSystemRequestSender.EndGetLdtItems(asyncOp));
      }
   }
}
