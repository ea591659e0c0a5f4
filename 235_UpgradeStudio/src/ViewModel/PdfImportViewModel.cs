using System;
using System.IO;
using GalaSoft.MvvmLight.Command;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Application.Fred.LanguageResources;
using Velledex.InPlant.Common.DataTransferObjects.Types;

namespace UpgradeStudio.ViewModel
{
    /// <summary>
    /// The PDF import (PdfImportView): packs a PDF document as a content package into the IPS
    /// content repository, where the units' content lists find it.
    /// </summary>
    public class PdfImportViewModel : ViewModelBase
    {
        private readonly IPackageBuilder _packageBuilder;
        private string _filePath;
        private string _name;
        private string _version = "1.0";
        private string _description;
        private string _message;

        public PdfImportViewModel(IPackageBuilder packageBuilder)
        {
            _packageBuilder = packageBuilder;
            ImportCommand = new RelayCommand(() => Import());
        }

        public RelayCommand ImportCommand { get; private set; }

        public string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(value))
                {
                    Name = Path.GetFileName(value);
                }

                RaisePropertyChanged("FilePath");
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; RaisePropertyChanged("Version"); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; RaisePropertyChanged("Description"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; RaisePropertyChanged("Message"); }
        }

        /// <summary>
        /// Builds the package; true when it was written.
        /// </summary>
        public bool Import()
        {
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
            {
                Message = MainResources.PdfImportSelectFile;
                return false;
            }

            var info = new PdfInfo
            {
                Id = Path.GetFileNameWithoutExtension(FilePath),
                Name = Name,
                Version = Version,
                Description = Description,
                Location = FilePath,
                OutputPath = ApplicationConstants.Repositories.IpsContentFolder
            };

            var result = _packageBuilder.CreatePackage(ContentType.PdfFiles, info);
            if (result.RequestState == ServiceRequestState.Success)
            {
                Message = MainResources.PdfImportComplete;
                return true;
            }

            Message = string.Format(MainResources.PdfImportFailed, result.ResultContainer);
            return false;
        }
    }
}
