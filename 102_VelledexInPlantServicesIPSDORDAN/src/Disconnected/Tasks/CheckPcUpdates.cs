namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
  using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
  using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
  using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
  using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
  using Velledex.InPlant.InformationModel.Platform;

  using Unity;

  /// <summary>
  /// This task class supports checking PC updates
  /// </summary>
  public class CheckPcUpdates : Interfaces.Tasks.ICheckUpdates
  {
    /// <summary>
    /// This is the request handler logger object stored for later use
    /// </summary>
    private IDordanorLogger _logger;

    /// <summary>
    /// This is the info Id
    /// </summary>
    private string _infoId = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckPcUpdates"/> class.
    /// </summary>
    /// <param name="logger">
    /// The logger object.
    /// </param>
    public CheckPcUpdates(IDordanorLogger logger)
    {
      this._logger = logger;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CheckPcUpdates"/> class.
    /// </summary>
    /// <param name="container">
    /// The unity container
    /// </param>
    public CheckPcUpdates(IUnityContainer container)
    {
      this._logger = container.Resolve<IDordanorLogger>();
    }

    /// <summary>
    /// Process the PC check updates request task
    /// </summary>
    /// <param name="requestSpecifier">
    /// The check updates request task specifier
    /// </param>
    /// <param name="userContext">
    /// The user context
    /// </param>
    /// <param name="cancellationToken">
    /// The cancellation token.
    /// </param>
    /// <param name="progress">
    /// The progress payload
    /// </param>
    /// <returns>
    /// A task with Dordanor process results
    /// </returns>
    public async Task<DordanorResponse> ProcessTask(
      DordanorCheckUpdatesRequestSpecifier requestSpecifier,
      DordanorUserContext userContext,
      CancellationToken cancellationToken,
      IProgress<DordanorRequestProgress> progress)
    {
      // The log id is stored on the instance, so concurrent calls on one object overwrite each
      // other's id.
      this._infoId = requestSpecifier.Header.LogId;
      var responseSpecifier = new DordanorResponse();
      responseSpecifier.Header = new DordanorResponseHeader
      {
        ResponseId = Guid.NewGuid(),
        RequestId = requestSpecifier.Header.RequestId,
        IsComplete = false,
      };

      try
      {
        // The request is changed in place: the platform type is forced to "PC", and this same
        // install base object is returned in the response when the repository has contents.
        requestSpecifier.Payload.InstallBase.PlatformInformation.PlatformType = "PC";
        var serialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;

        this._logger.LogInfo(this._infoId, $"Getting contents for {serialNumber}");

        // A null result skips both branches, so the response gets success status with no payload.
        var contents = await new IpsContentRepo().GetAll(serialNumber, cancellationToken, progress);

        if (contents != null)
        {
          if (contents.Any())
          {
            var list = new List<Content>();
            var declaredContents = requestSpecifier.Payload.InstallBase.Contents;

            // When the request declares no contents, every repository content is reported.
            foreach (var c in contents.ToList())
            {
              if (declaredContents != null)
              {
                // SingleOrDefault throws if two declared contents share an id; the catch then
                // turns that into a failed response.
                var declared = declaredContents.SingleOrDefault(x => x.Id == c.Id);
                if (declared != null)
                {
                  var de = declared.Version.GetVersion();
                  var cv = c.Version.GetVersion();

                  // A content is reported only if the declared version is lower than the
                  // repository's. Equal or newer declared versions are left out, e.g. a declared
                  // 1.2 against a repository 1.3 is reported, but 1.3 against 1.3 is not.
                  if (de.CompareTo(cv) < 0)
                  {
                    list.Add(c);
                  }
                }
                else
                {
                  // A repository content that the PC does not declare counts as missing and is
                  // reported.
                  list.Add(c);
                }
              }
              else
              {
                list.Add(c);
              }
            }

            requestSpecifier.Payload.InstallBase.Contents = list;
            responseSpecifier.Payload = new DordanorCheckUpdatesResponsePayload
            {
              InstallBase = requestSpecifier.Payload.InstallBase,
            };
          }
          else
          {
            // If the repository holds no contents, a fresh install base is returned with only the
            // serial number and an empty list, and the request's other fields are dropped.
            responseSpecifier.Payload = new DordanorCheckUpdatesResponsePayload()
            {
              InstallBase = new RegistrationInformation()
              {
                PlatformInformation = new PlatformInformation()
                {
                  SerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber
                },

                Contents = new List<Content>(),
              },
            };
          }
        }

        responseSpecifier.Status = DordanorResponseMessages.SuccessfulMessageData();
      }
      catch (Exception exc)
      {
        // Any failure, including a cancellation, becomes a failed status in the response rather
        // than an exception, and the caller still gets a completed response.
        responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(exc);
        this._logger.LogInfo(this._infoId, exc.Message);
      }

      responseSpecifier.Header.IsComplete = true;
      return responseSpecifier;
    }
  }
}
