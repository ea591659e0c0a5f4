namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using System.Threading.Tasks;

  using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
  using Velledex.InPlant.InformationModel.Platform;
  using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
  using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
  using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
  using Velledex.InPlant.Services.IPS.DORDANOR.Messages;

  using Unity;

  /// <summary>
  /// This task handles the get contents and license request
  /// </summary>
  public class GetContentsAndLicense : Interfaces.Tasks.IGetContents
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
    /// Initializes a new instance of the <see cref="GetContentsAndLicense"/> class.
    /// </summary>
    /// <param name="logger">
    /// The logger object.
    /// </param>
    public GetContentsAndLicense(IDordanorLogger logger)
    {
      this._logger = logger;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GetContentsAndLicense"/> class.
    /// </summary>
    /// <param name="container">
    /// The unity container
    /// </param>
    public GetContentsAndLicense(IUnityContainer container)
    {
      this._logger = container.Resolve<IDordanorLogger>();
    }

    /// <summary>
    /// Process the get contents and license request task
    /// </summary>
    /// <param name="requestSpecifier">
    /// The get contents and license request task specifier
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
    /// A task with the get contents and license response.
    /// </returns>
    public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
    {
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
        // The serial number is replaced with the parent's before validation and repository access.
        // The response then carries the parent serial number, not the one requested.
        requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(
          requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

        // If validation fails it throws, and the catch turns that into a failed response before
        // any content is moved.
        Helper.ValidateSerialNumber(
          requestSpecifier.Payload.InstallBase.PlatformInformation,
          true);

        var contentList = requestSpecifier.Payload.InstallBase.Contents;
        var licensedContents = new List<Content>();

        //// load contents from the local repo
        var db = new DordanorContentRepo();
        // The repository is scoped to the resolved parent serial number, so contents are looked up
        // under the parent platform.
        db.PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
        // A null content list throws here, before the loop, and ends as a failed response.
        this._logger.LogInfo(this._infoId, $"Getting {contentList.Count} contents from Local DORDANOR repository");

        // Contents are moved one by one in request order. If one fails, the earlier moves stay
        // done, but the response carries no payload.
        foreach (var c in contentList)
        {
          licensedContents.Add(
            await
              db.MoveContentsToIPSRepo(
                c,
                c.ContentTypeDetail.ContentType == ContentType.SOFTWARE));
        }

        // The response lists what the move returned for each content, in request order, not the
        // request's own content objects.
        responseSpecifier.Payload = new DordanorGetContentResponsePayload
        {
          InstallBase = new RegistrationInformation
          {
            Contents = licensedContents,
            PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
            SystemId = requestSpecifier.Payload.InstallBase.SystemId,
          },
        };

        responseSpecifier.Status = DordanorResponseMessages.SuccessfulMessageData();
      }
      catch (Exception exc)
      {
        responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(exc);
        this._logger.LogInfo(this._infoId, exc.Message);
      }

      responseSpecifier.Header.IsComplete = true;
      return responseSpecifier;
    }
  }
}
