using System;
using System.Xml.Serialization;

namespace Velledex.SelvoNex.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content
{
  /// <summary>
  /// Represents a group of items based on the item type.
  /// </summary>
  public class ContentTypeDetail
  {
    #region Constructors
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create the object when reading
    /// XML.
    /// </summary>
    public ContentTypeDetail()
    {
    }

    /// <summary>
    /// Items stays null, so serializing writes no Item elements.
    /// </summary>
    public ContentTypeDetail(ContentType contentType)
      : this(contentType, null)
    {
    }

    public ContentTypeDetail(ContentType contentType, Data[] items)
    {
      this._contentType = contentType;
      // The array is kept by reference, so later changes by the caller show up in Items.
      this._items = items;
    }
    #endregion

    #region member fields
    // holds resource content type
    private ContentType _contentType;

    // holds resource entries; optional in derived types
    private Data[] _items;
    #endregion

    #region properties
    /// <summary>
    /// Array of resource items. This is optional in derived classes. Support for
    /// derived class serialization.
    /// </summary>
    [XmlElement("Item")]
    public virtual Data[] Items
    {
      get { return this._items; }
      set { this._items = value; }
    }

    /// <summary>
    /// The <see cref="ContentType"/> which defines the
    /// type of the items in this group.
    /// </summary>
    [XmlAttribute("Type")]
    public virtual ContentType ContentType
    {
      get { return this._contentType; }
      set { this._contentType = value; }
    }
    #endregion
  }
}
