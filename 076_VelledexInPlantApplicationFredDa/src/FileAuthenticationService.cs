/*
 * Authenticates users against accounts loaded once, at construction, from XML files in the folder
 * named by the IpsValidUsersRoot application setting. Authentication compares the user name, then
 * the password, against that in-memory list. Account creation writes a new XML file into the same
 * folder without adding it to the list, so a created account is seen only by instances built
 * afterwards. Both working methods finish synchronously and return completed tasks, with any
 * exception carried in the task.
 */
using System;
using System.Collections.Generic;

using System.IO;

using System.Threading;

using System.Threading.Tasks;
using CommonLibraries.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Configurations;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class FileAuthenticationService : IAuthenticationService
    {
        private List<IUserAccount> _validUserAccounts;

        private string _rootPath;

        public FileAuthenticationService()
        {
            ISettings localSettings = new AppConfigSettings(Configuration.Application);

            _rootPath = localSettings.GetValue("IpsValidUsersRoot");
            _validUserAccounts = new List<IUserAccount>();
            // A missing folder makes construction itself fail, so no instance exists without a
            // loaded account list.
            if (!Directory.Exists(_rootPath))
                throw new DirectoryNotFoundException(_rootPath);

            // 1. Read through all the files in _rootPath
            // 2. Read the username and password and create user accounts
            var fileToolkit = new FileToolkit();
            var listOfValidUsers = fileToolkit.ListFilenamesInDirectory(_rootPath);

            // Every file the toolkit lists is taken to be a serialised FredUser account.
            foreach (var l in listOfValidUsers)
            {
                var xml = fileToolkit.ReadFileContents(l);
                var validUser = XmlToolkit.ConvertXmlToObject<FredUser>(xml);
                _validUserAccounts.Add(validUser);
            }


        }

        public Task<AuthenticationServiceResult> AuthenticateUserAsync(IUserAccount userAccount, CancellationToken token, IProgress<AuthenticationProgressResult> progress)
        {
            var tasker = new TaskCompletionSource<AuthenticationServiceResult>();

            try
            {
                var result = new AuthenticationServiceResult();

                // Accounts are checked in load order, and a non-matching name sets
                // FailedValidation, which a later name match overwrites before the loop breaks.
                // With accounts A and B and input B, the result is Successful or
                // FailedAuthentication depending on the password. With input C it stays
                // FailedValidation, and with no accounts loaded State keeps its default and
                // UserAccount stays unset.
                foreach (var validUser in _validUserAccounts)
                {
                    if (validUser.UserName == userAccount.UserName)
                    {
                        if(validUser.SecurePassword == userAccount.SecurePassword)
                        {
                            result.UserAccount = userAccount;
                            result.State = UserAuthenticationState.Successful;
                        }
                        else
                        {
                            result.UserAccount = userAccount;
                            result.State = UserAuthenticationState.FailedAuthentication;
                        }
                        // Breaking on the first name match means a duplicate user name resolves to
                        // whichever account was loaded first.
                        break;
                    }
                    else
                    {
                        result.UserAccount = userAccount;
                        result.State = UserAuthenticationState.FailedValidation;
                    }
                }

                tasker.SetResult(result);
            }
            catch (System.Exception ex)
            {
                tasker.SetException(ex);
            }

            return tasker.Task;
        }
        public Task<AuthenticationServiceResult> CreateUserAccount(IUserAccount userAccount, CancellationToken token, IProgress<AuthenticationProgressResult> progress)
        {
            var tasker = new TaskCompletionSource<AuthenticationServiceResult>();

            try
            {
                // The file is named after the user name, so it lands beside the files the
                // constructor loads and is picked up on the next construction.
                XmlToolkit.ConvertObjectToXmlAndSaveToFile(userAccount, _rootPath + "\\" + userAccount.UserName + ".xml");
                // State is the enum's default value, whichever member that is.
                var result = new AuthenticationServiceResult()
                {
                    UserAccount = userAccount,
                    State = default(UserAuthenticationState)
                };

                tasker.SetResult(result);
            }
            catch (System.Exception ex)
            {

                tasker.SetException(ex);
            }


            return tasker.Task;
        }

        public Task<AuthenticationServiceResult> UpdateUserAcount(IUserAccount userAccount, CancellationToken token, IProgress<AuthenticationProgressResult> progress)
        {
            throw new System.NotImplementedException();
        }
    }
}
