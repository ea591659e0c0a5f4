namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System;
    using System.ComponentModel;
    using Common.Interfaces;
    using Common.Interfaces.Types;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Content = Common.Interfaces.Types.Content;

    /// <summary>
    ///     The Dragon content.
    /// </summary>
    public class DragonContent : INotifyPropertyChanged, IContent
    {
        #region Property names

        /// <summary>
        ///     The Id property name
        /// </summary>
        private const string IdPropertyName = "Id";

        /// <summary>
        ///     The Part Number property name
        /// </summary>
        private const string PartNumberPropertyName = "PartNumber";

        /// <summary>
        ///     The Name property name
        /// </summary>
        private const string NamePropertyName = "Name";

        /// <summary>
        ///     The ContentType property name
        /// </summary>
        private const string ContentTypePropertyName = "ContentType";

        /// <summary>
        ///     The Manufacturer property name
        /// </summary>
        private const string ManufacturerPropertyName = "Manufacturer";

        /// <summary>
        ///     The Model property name
        /// </summary>
        private const string ModelPropertyName = "Model";

        /// <summary>
        ///     The Version property name
        /// </summary>
        private const string VersionPropertyName = "Version";

        /// <summary>
        ///     The Protocol property name
        /// </summary>
        private const string ProtocolPropertyName = "Protocol";

        /// <summary>
        ///     The Details property name
        /// </summary>
        private const string DetailsPropertyName = "Details";

        /// <summary>
        ///     The Size property name
        /// </summary>
        private const string SizePropertyName = "Size";

        /// <summary>
        ///     The human readable file size property name
        /// </summary>
        private const string HumanReadableFileSizePropertyName = "HumanReadableFileSize";

        /// <summary>
        ///     The Location property name
        /// </summary>
        private const string LocationPropertyName = "Location";

        /// <summary>
        ///     The IsAnUpdate property name
        /// </summary>
        private const string IsAnUpdatePropertyName = "IsAnUpdate";

        /// <summary>
        ///     The DeleteAfterOperation property name
        /// </summary>
        private const string DeleteAfterOperationPropertyName = "DeleteAfterOperation";

        /// <summary>
        ///     The TargetPlatform property name
        /// </summary>
        private const string TargetPlatformPropertyName = "TargetPlatform";

        /// <summary>
        ///     The Last Update Date property name
        /// </summary>
        private const string LastUpdateDatePropertyName = "LastUpdateDate";

        /// <summary>
        ///     The Date Installed property name
        /// </summary>
        private const string InstalledDatePropertyName = "InstalledDate";

        /// <summary>
        ///     The Expiry Date property name
        /// </summary>
        private const string ExpirationDatePropertyName = "ExpirationDate";

        /// <summary>
        ///     The Creation Date property name
        /// </summary>
        private const string CreationDatePropertyName = "CreationDate";

        /// <summary>
        ///     The Source Object property name
        /// </summary>
        private const string SourceObjectPropertyName = "SourceObject";

        /// <summary>
        ///     The Dd Details property name
        /// </summary>
        private const string DdDetailsPropertyName = "DdDetails";

        /// <summary>
        ///     The IsSelected property name
        /// </summary>
        private const string IsSelectedPropertyName = "IsSelected";

        /// <summary>
        ///     The IsCriticalUpdate property name
        /// </summary>
        private const string IsCriticalUpdatePropertyName = "IsCriticalUpdate";

        #endregion

        #region Private member fields

        /// <summary>
        ///     The _Id property name
        /// </summary>
        private string _id = string.Empty;

        /// <summary>
        ///     The part number property name
        /// </summary>
        private string _partNumber = string.Empty;

        /// <summary>
        ///     The name property name
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        ///     The Content Type property name
        /// </summary>
        private Content _contentType = Content.NONE;

        /// <summary>
        ///     The _Manufacturer property name
        /// </summary>
        private string _manufacturer = string.Empty;

        /// <summary>
        ///     The Model property name
        /// </summary>
        private string _model = string.Empty;

        /// <summary>
        ///     The Version property name
        /// </summary>
        private string _version = string.Empty;

        /// <summary>
        ///     The Protocol property name
        /// </summary>
        private CommunicationProtocol _protocol = CommunicationProtocol.None;

        /// <summary>
        ///     The Details property name
        /// </summary>
        private string _details = string.Empty;

        /// <summary>
        ///     The Size property name
        /// </summary>
        private double _size = 0;

        /// <summary>
        ///     The human readable file property name
        /// </summary>
        private string _humanReadableFileSize = string.Empty;

        /// <summary>
        ///     The _Location property name
        /// </summary>
        private string _location = string.Empty;

        /// <summary>
        ///     The Is An Update property name
        /// </summary>
        private bool _isAnUpdate = false;

        /// <summary>
        ///     The Delete After Operation property name
        /// </summary>
        private bool _deleteAfterOperation = false;

        /// <summary>
        ///     The Target Platform property name
        /// </summary>
        private string _targetPlatform = string.Empty;

        /// <summary>
        ///     The Last Update Date property name
        /// </summary>
        private string _lastUpdateDate = string.Empty;

        /// <summary>
        ///     The Date Installed property name
        /// </summary>
        private string _installedDate = string.Empty;

        /// <summary>
        ///     The Expiry Date property name
        /// </summary>
        private string _expirationDate = string.Empty;

        /// <summary>
        ///     The Creation Date property name
        /// </summary>
        private DateTime _creationDate;

        /// <summary>
        ///     The Object that is Source the content.
        /// </summary>
        private object _sourceObject = string.Empty;

        /// <summary>
        ///     The IsSelected property name
        /// </summary>
        private bool _isSelected = false;

        /// <summary>
        ///     The IsCriticalUpdate property name
        /// </summary>
        private bool _isCriticalUpdate = false;

        /// <summary>
        ///     The Dd Details property name
        /// </summary>
        private IDdDetails _ddDetails = new DdDetails();

        #endregion

        #region public Interface Prop

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>
        /// Id Of the device. Recommended to be the serial number.
        /// </value>
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                // Every setter in this class returns early when the new value equals the old one,
                // so PropertyChanged fires only on a real change. This also stops a handler that
                // writes the same value back from starting an endless chain of notifications.
                if (_id == value)
                {
                    return;
                }

                // String fields start as empty, not null. A null value is still accepted and
                // stored, and it raises a change. String equality is ordinal and case-sensitive,
                // so changing "abc" to "ABC" notifies.
                _id = value;
                // The name passed must match the property's name exactly, since listeners match on
                // this text. Each property has its own constant in the region above, so renaming a
                // property means renaming its constant's value too.
                RaiseNotifyPropertyChanged(IdPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the PartNumber.
        /// </summary>
        /// <value>
        /// PartNumber to identify the type of Delta 7.
        /// </value>
        public string PartNumber
        {
            get
            {
                return _partNumber;
            }

            set
            {
                if (_partNumber == value)
                {
                    return;
                }

                _partNumber = value;
                RaiseNotifyPropertyChanged(PartNumberPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                RaiseNotifyPropertyChanged(NamePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public Content ContentType
        {
            get
            {
                return _contentType;
            }

            set
            {
                // Enum values compare by number. Content starts as Content.NONE and Protocol
                // starts as CommunicationProtocol.None until they are set.
                if (_contentType == value)
                {
                    return;
                }

                _contentType = value;
                RaiseNotifyPropertyChanged(ContentTypePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the manufacturer.
        /// </summary>
        /// <value>
        ///     The _manufacturer.
        /// </value>
        public string Manufacturer
        {
            get
            {
                return _manufacturer;
            }

            set
            {
                if (_manufacturer == value)
                {
                    return;
                }

                _manufacturer = value;
                RaiseNotifyPropertyChanged(ManufacturerPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the model.
        /// </summary>
        /// <value>
        ///     The model.
        /// </value>
        public string Model
        {
            get
            {
                return _model;
            }

            set
            {
                if (_model == value)
                {
                    return;
                }

                _model = value;
                RaiseNotifyPropertyChanged(ModelPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the version.
        /// </summary>
        /// <value>
        ///     The version.
        /// </value>
        public string Version
        {
            get
            {
                return _version;
            }

            set
            {
                if (_version == value)
                {
                    return;
                }

                _version = value;
                RaiseNotifyPropertyChanged(VersionPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the protocol.
        /// </summary>
        /// <value>
        ///     The protocol.
        /// </value>
        public CommunicationProtocol Protocol
        {
            get
            {
                return _protocol;
            }

            set
            {
                if (_protocol == value)
                {
                    return;
                }

                _protocol = value;
                RaiseNotifyPropertyChanged(ProtocolPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the details.
        /// </summary>
        /// <value>
        ///     The details.
        /// </value>
        public string Details
        {
            get
            {
                return _details;
            }

            set
            {
                if (_details == value)
                {
                    return;
                }

                _details = value;
                RaiseNotifyPropertyChanged(DetailsPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the size.
        /// </summary>
        /// <value>
        ///     The Size.
        /// </value>
        public double Size
        {
            get
            {
                return _size;
            }

            set
            {
                // Unlike the other setters, Size has no equality check, so setting 2.5 twice
                // raises PropertyChanged twice. HumanReadableFileSize is set on its own and is
                // never worked out from Size here, so the two can disagree unless the caller
                // updates both.
                _size = value;
                RaiseNotifyPropertyChanged(SizePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the Human Readable File Size.
        /// </summary>
        /// <value>
        ///     The Human Readable File Size.
        /// </value>
        public string HumanReadableFileSize
        {
            get
            {
                return _humanReadableFileSize;
            }

            set
            {
                if (_humanReadableFileSize == value)
                {
                    return;
                }

                _humanReadableFileSize = value;
                RaiseNotifyPropertyChanged(HumanReadableFileSizePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the location.
        /// </summary>
        /// <value>
        ///     The location.
        /// </value>
        public string Location
        {
            get
            {
                return _location;
            }

            set
            {
                if (_location == value)
                {
                    return;
                }

                _location = value;
                RaiseNotifyPropertyChanged(LocationPropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [is an update].
        /// </summary>
        /// <value>
        ///    if set to <c>true</c> [is an update].
        /// </value>
        public bool IsAnUpdate
        {
            get
            {
                return _isAnUpdate;
            }

            set
            {
                if (_isAnUpdate == value)
                {
                    return;
                }

                _isAnUpdate = value;
                RaiseNotifyPropertyChanged(IsAnUpdatePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether [delete after operation].
        /// </summary>
        /// <value>
        ///    if set to <c>true</c> [delete after operation].
        /// </value>
        public bool DeleteAfterOperation
        {
            get
            {
                return _deleteAfterOperation;
            }

            set
            {
                if (_deleteAfterOperation == value)
                {
                    return;
                }

                _deleteAfterOperation = value;
                RaiseNotifyPropertyChanged(DeleteAfterOperationPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is certified.
        /// </summary>
        public bool IsCertified { get; set; }

        /// <summary>
        ///     Gets or sets the target platform.
        /// </summary>
        /// <value>
        ///     The Target Platform.
        /// </value>
        public string TargetPlatform
        {
            get
            {
                return _targetPlatform;
            }

            set
            {
                if (_targetPlatform == value)
                {
                    return;
                }

                _targetPlatform = value;
                RaiseNotifyPropertyChanged(TargetPlatformPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the last updated date of the File in the local MyProducts DB.
        /// </summary>
        /// <value>
        /// The last updated date.
        /// </value>
        public string LastUpdateDate
        {
            get
            {
                return _lastUpdateDate;
            }

            set
            {
                if (_lastUpdateDate == value)
                {
                    return;
                }

                // LastUpdateDate, InstalledDate and ExpirationDate are kept as text and compared
                // as text. Two different spellings of the same day count as a change, and no
                // parsing or format check is made.
                _lastUpdateDate = value;
                RaiseNotifyPropertyChanged(LastUpdateDatePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the Date the file was installed.
        /// </summary>
        /// <value>
        ///     The installed date.
        /// </value>
        public string InstalledDate
        {
            get
            {
                return _installedDate;
            }

            set
            {
                if (_installedDate == value)
                {
                    return;
                }

                _installedDate = value;
                RaiseNotifyPropertyChanged(InstalledDatePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the Expiration date of the content
        /// </summary>
        /// <value>
        /// The Expiration Date.
        /// </value>
        public string ExpirationDate
        {
            get
            {
                return _expirationDate;
            }

            set
            {
                if (_expirationDate == value)
                {
                    return;
                }

                _expirationDate = value;
                RaiseNotifyPropertyChanged(ExpirationDatePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the Date of creation of this dragon content.
        /// </summary>
        /// <value>
        ///     The Creation Date.
        /// </value>
        public DateTime CreationDate
        {
            get
            {
                return _creationDate;
            }

            set
            {
                // DateTime equality compares ticks only and ignores Kind. Changing only the Kind,
                // for example from Local to Utc with the same ticks, raises nothing. Until it is
                // set, this value is DateTime.MinValue.
                if (_creationDate == value)
                {
                    return;
                }

                _creationDate = value;
                RaiseNotifyPropertyChanged(CreationDatePropertyName);
            }
        }

        /// <summary>
        ///     Gets or sets the Source Object. The object that the deriving class sees as the source of it. e.g. Files
        /// </summary>
        /// <value>
        ///     The Source Object.
        /// </value>
        public object SourceObject
        {
            get
            {
                return _sourceObject;
            }

            set
            {
                // On object, == is reference equality. Two separately boxed ints that both hold 5
                // count as different, so the setter notifies. The starting value is string.Empty,
                // not null.
                if (_sourceObject == value)
                {
                    return;
                }

                _sourceObject = value;
                RaiseNotifyPropertyChanged(SourceObjectPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets the install type.
        /// </summary>
        /// <value>
        /// The install type.
        /// </value>
        public InstallType InstallType
        { get; set;  }
        
        /// <summary>
        /// Gets or sets the Content status.
        /// </summary>
        /// <value>
        /// The content status.
        /// </value>
        public ContentStatus ContentStatus
        {
            // Like InstallType and IsCertified, this is an auto-property that never raises
            // PropertyChanged. A view bound to it does not refresh when code changes it.
            get; set;
        }

        /// <summary>
        ///     Gets or sets the DD Details.
        /// </summary>
        /// <value>
        ///     The Dd Details.
        /// </value>
        public IDdDetails DdDetails
        {
            get
            {
                return _ddDetails;
            }

            set
            {
                // This is a reference comparison. Changing Protocol or DdRevision on the existing
                // DdDetails object raises nothing here, because DdDetails has plain
                // auto-properties. Only assigning a different object notifies. The field starts as
                // a new DdDetails, so it is null only if null is assigned.
                if (_ddDetails == value)
                {
                    return;
                }

                _ddDetails = value;
                RaiseNotifyPropertyChanged(DdDetailsPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DragonContent"/> is selected.
        /// </summary>
        /// <value>
        ///    if set to <c>true</c> [is selected].
        /// </value>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                // While IsCriticalUpdate is true, every write to IsSelected is ignored without
                // notification, and this check comes before the equality test. Order of assignment
                // matters. Setting IsSelected = true and then IsCriticalUpdate = true leaves the
                // item selected. The reverse order leaves it at its default of false.
                if (_isCriticalUpdate)
                {
                    return;
                }

                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                RaiseNotifyPropertyChanged(IsSelectedPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DragonContent"/> is critical update.
        /// </summary>
        /// <value>
        /// if set to <c>true</c> [is critical update].
        /// </value>
        public bool IsCriticalUpdate
        {
            get
            {
                return _isCriticalUpdate;
            }

            set
            {
                if (_isCriticalUpdate == value)
                {
                    return;
                }

                // Setting this flag does not change _isSelected. It freezes whatever selection
                // state the item already has, and clearing the flag makes IsSelected writable
                // again.
                _isCriticalUpdate = value;
                RaiseNotifyPropertyChanged(IsCriticalUpdatePropertyName);
            }
        }

        #endregion

        #region public Event

        /// <summary>
        ///     Fires when each of the property of this type changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Raise event

        /// <summary>
        /// Raises the notify property changed.
        /// </summary>
        /// <param name="property">The property.</param>
        protected void RaiseNotifyPropertyChanged(string property)
        {
            // The handler is copied to a local first, so a subscriber that detaches on another
            // thread between the null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler localPropertyChanged = PropertyChanged;
            if (localPropertyChanged != null)
            {
                // Handlers run synchronously on the thread that called the setter, before the
                // setter returns, with this instance as sender.
                localPropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}
