namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;

    using Dragon.Utility.Log;
    using Common;

    /// <summary>
    /// Hands each content to the repository of its kind. License and activation contents are
    /// common contents.
    /// </summary>
    public class ContentRepository : IContentRepository
    {
        private readonly ILog _log;
        private readonly IApplicationContentRepository _applicationContentRepository;
        private readonly ICommonContentRepository _commonContentRepository;
        private readonly IOsContentRepository _osContentRepository;

        public ContentRepository(IApplicationContentRepository applicationContentRepository,
                                 ICommonContentRepository commonContentRepository,
                                 IOsContentRepository osContentRepository)
        {
            _log = LogManager.Logger;

            if (applicationContentRepository == null)
            {
                throw new ArgumentNullException("applicationContentRepository");
            }

            if (commonContentRepository == null)
            {
                throw new ArgumentNullException("commonContentRepository");
            }

            if (osContentRepository == null)
            {
                throw new ArgumentNullException("osContentRepository");
            }

            _applicationContentRepository = applicationContentRepository;
            _commonContentRepository = commonContentRepository;
            _osContentRepository = osContentRepository;
        }

        /// <exception cref="NotSupportedException">No repository of this edition takes the content's kind.</exception>
        public void Install(Content content, string sourceDirectory)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (content is ApplicationContent)
            {
                _applicationContentRepository.Install((ApplicationContent)content, sourceDirectory);
            }
            else if (content is CommonContent)
            {
                _commonContentRepository.Install((CommonContent)content, sourceDirectory);
            }
            else if (content is OsContent)
            {
                _osContentRepository.Install((OsContent)content, sourceDirectory);
            }
            else
            {
                throw NotSupported(content);
            }
        }

        /// <exception cref="NotSupportedException">No repository of this edition removes the content's kind.</exception>
        public void Uninstall(Content content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (content is ApplicationContent)
            {
                _applicationContentRepository.Uninstall((ApplicationContent)content);
            }
            else if (content is CommonContent)
            {
                _commonContentRepository.Uninstall((CommonContent)content);
            }
            else
            {
                throw NotSupported(content);
            }
        }

        private Exception NotSupported(Content content)
        {
            _log.Error("The content kind is not supported: {0}", content);
            return new NotSupportedException(string.Format("The content kind is not supported: {0}", content));
        }
    }
}
