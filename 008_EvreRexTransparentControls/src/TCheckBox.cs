using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using EvreRex.Common;

namespace EvreRex.TransparentControls
{
  /// <summary>
  /// Transparent auto-checking button for CF (or CE).
  /// </summary>
  public class TCheckBox : TButtonBase
  {
    /// <summary>
    /// Occurs when the check box is checked or unchecked. You can use the Click event if you want to do something when the button is pressed.
    /// </summary>
    public event EventHandler CheckStateChanged;

    /// <summary>
    /// Fires the OnCheckStateChanged event
    /// </summary>
    private void OnCheckStateChanged()
    {
      // Null when nobody has subscribed. The check avoids a NullReferenceException.
      if (CheckStateChanged != null)
      {
        CheckStateChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Assembly which will be used for methods which load resources without specifying the assembly. Normally, the active assembly is used - if you use resources from another assembly,
    /// please set this static member. This is different to other controls (where the property is instance-specific), it needs to be like this because of the static images magic
    /// </summary>
    public static Assembly StaticAssemblyForResources = null;

    /// <summary>
    /// These six PNGs are static, so they are shared by every TCheckBox in the process. Setting a
    /// static picture on one control changes the fallback picture of all of them, but only the
    /// calling control's cached bitmap is reset. Other controls keep their old bitmap until their
    /// own cache is cleared.
    /// </summary>
    static PngImage m_StaticImageChecked = null;
    static PngImage m_StaticImageUnchecked = null;
    static PngImage m_StaticImageCheckedFocused = null;
    static PngImage m_StaticImageUncheckedFocused = null;
    static PngImage m_StaticImageCheckedDisabled = null;
    static PngImage m_StaticImageUncheckedDisabled = null;

    /// <summary>
    /// Loaded image from ImageUnchecked property or ImageFileUnchecked property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageUnchecked = null;
    /// <summary>
    /// Loaded image from ImageUncheckedFocused property or ImageFileUncheckedFocused property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageUncheckedFocused = null;
    /// <summary>
    /// Loaded image from ImageChecked property or ImageFileChecked property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageChecked = null;
    /// <summary>
    /// Loaded image from ImageCheckedFocused property or ImageFileCheckedFocused property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageCheckedFocused = null;
    /// <summary>
    /// Loaded image from ImageCheckedDisabled property or ImageFileCheckedDisabled property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageCheckedDisabled = null;
    /// <summary>
    /// Loaded image from ImageUncheckedDisabled property or ImageFileUncheckedDisabled property (automatically from constructor).
    /// </summary>
    private PngImage m_PngImageUncheckedDisabled = null;

    /// <summary>
    /// Default image when checked and no image was set.
    /// </summary>
    protected PngImage m_DefaultPngChecked = null;
    /// <summary>
    /// Default image when unchecked and no image was set.
    /// </summary>
    protected PngImage m_DefaultPngUnchecked = null;

    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileChecked
    {
      get { return GetPngImageFromFileString(m_StaticImageChecked); }
      // The cached bitmap m_ImagePressed is passed along so the setter can replace the rendered
      // picture. Otherwise the old bitmap would keep being drawn, because the lookups return the
      // cache first.
      set { SetPngImageFromFileString(ref m_StaticImageChecked, ref m_ImagePressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileChecked()
    {
      return !String.IsNullOrEmpty(StaticImageFileChecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileChecked()
    {
      StaticImageFileChecked = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxChecked
    {
      get { return GetPngImageFromResxString(m_StaticImageChecked); }
      set
      {
        // The static assembly is read only at set time. Changing StaticAssemblyForResources
        // afterwards does not reload pictures that are already set.
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageChecked, ref m_ImagePressed, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageChecked, ref m_ImagePressed, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxChecked()
    {
      return !String.IsNullOrEmpty(StaticImageResxChecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxChecked()
    {
      StaticImageResxChecked = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileUnchecked
    {
      get { return GetPngImageFromFileString(m_StaticImageUnchecked); }
      // The static unchecked picture shares the m_Image cache with ImageFileUnchecked and
      // ImageResxUnchecked. Whichever setter runs last resets the cache, but the instance PNG
      // still wins the lookup.
      set { SetPngImageFromFileString(ref m_StaticImageUnchecked, ref m_Image, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileUnchecked()
    {
      return !String.IsNullOrEmpty(StaticImageFileUnchecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileUnchecked()
    {
      StaticImageFileUnchecked = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxUnchecked
    {
      get { return GetPngImageFromResxString(m_StaticImageUnchecked); }
      set
      {
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageUnchecked, ref m_Image, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageUnchecked, ref m_Image, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxUnchecked()
    {
      return !String.IsNullOrEmpty(StaticImageResxUnchecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxUnchecked()
    {
      StaticImageResxUnchecked = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileCheckedFocused
    {
      get { return GetPngImageFromFileString(m_StaticImageCheckedFocused); }
      set { SetPngImageFromFileString(ref m_StaticImageCheckedFocused, ref m_ImageFocusedPressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileCheckedFocused()
    {
      return !String.IsNullOrEmpty(StaticImageFileCheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileCheckedFocused()
    {
      StaticImageFileCheckedFocused = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxCheckedFocused
    {
      get { return GetPngImageFromResxString(m_StaticImageCheckedFocused); }
      set
      {
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageCheckedFocused, ref m_ImageFocusedPressed, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageCheckedFocused, ref m_ImageFocusedPressed, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxCheckedFocused()
    {
      return !String.IsNullOrEmpty(StaticImageResxCheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxCheckedFocused()
    {
      StaticImageResxCheckedFocused = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileUncheckedFocused
    {
      get { return GetPngImageFromFileString(m_StaticImageUncheckedFocused); }
      set { SetPngImageFromFileString(ref m_StaticImageUncheckedFocused, ref m_ImageFocused, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileUncheckedFocused()
    {
      return !String.IsNullOrEmpty(StaticImageFileUncheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileUncheckedFocused()
    {
      StaticImageFileUncheckedFocused = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxUncheckedFocused
    {
      get { return GetPngImageFromResxString(m_StaticImageUncheckedFocused); }
      set
      {
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageUncheckedFocused, ref m_ImageFocused, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageUncheckedFocused, ref m_ImageFocused, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxUncheckedFocused()
    {
      return !String.IsNullOrEmpty(StaticImageResxUncheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxUncheckedFocused()
    {
      StaticImageResxUncheckedFocused = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileCheckedDisabled
    {
      get { return GetPngImageFromFileString(m_StaticImageCheckedDisabled); }
      set { SetPngImageFromFileString(ref m_StaticImageCheckedDisabled, ref m_ImageDisabledPressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileCheckedDisabled()
    {
      return !String.IsNullOrEmpty(StaticImageFileCheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileCheckedDisabled()
    {
      StaticImageFileCheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxCheckedDisabled
    {
      get { return GetPngImageFromResxString(m_StaticImageCheckedDisabled); }
      set
      {
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageCheckedDisabled, ref m_ImageDisabledPressed, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageCheckedDisabled, ref m_ImageDisabledPressed, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxCheckedDisabled()
    {
      return !String.IsNullOrEmpty(StaticImageResxCheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxCheckedDisabled()
    {
      StaticImageResxCheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageFileUncheckedDisabled
    {
      get { return GetPngImageFromFileString(m_StaticImageUncheckedDisabled); }
      set { SetPngImageFromFileString(ref m_StaticImageUncheckedDisabled, ref m_ImageDisabled, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageFileUncheckedDisabled()
    {
      return !String.IsNullOrEmpty(StaticImageFileUncheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageFileUncheckedDisabled()
    {
      StaticImageFileUncheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Default image which will the control use if no other image is defined.
    /// Please set the StaticAssemblyForResources property. This is not the same what other controls do, it is like this because of the static images magic.
    /// </summary>
    public string StaticImageResxUncheckedDisabled
    {
      get { return GetPngImageFromResxString(m_StaticImageUncheckedDisabled); }
      set
      {
        Assembly assemblyForResources = StaticAssemblyForResources;
        if (assemblyForResources != null)
          SetPngImageFromResxString(ref m_StaticImageUncheckedDisabled, ref m_ImageDisabled, value, assemblyForResources);
        else
          SetPngImageFromResxString(ref m_StaticImageUncheckedDisabled, ref m_ImageDisabled, value, Assembly.GetCallingAssembly());
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeStaticImageResxUncheckedDisabled()
    {
      return !String.IsNullOrEmpty(StaticImageResxUncheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetStaticImageResxUncheckedDisabled()
    {
      StaticImageResxUncheckedDisabled = String.Empty;
    }

    /// <summary>
    /// Gets or sets if the checkbox is checked.
    /// </summary>
    public bool Checked
    {
      // The checked state is kept in the base class's pressed flag. So "checked" and "pressed" are
      // the same state for every base-class drawing path.
      get { return m_Pressed; }
      set
      {
        // Setting the same value again is a no-op: there is no redraw and no CheckStateChanged
        // event. That means repeated assignments, including designer resets, do not fire the
        // event.
        if (m_Pressed != value)
        {
          m_Pressed = value;
          // m_Hover mirrors the check state so the base class draws checked as pressed. Leaving it
          // stale would show the wrong state after a programmatic change.
          m_Hover = m_Pressed;
          RedrawBackground();

          // Raised after the redraw, so handlers that read Checked or look at the screen already
          // see the new state.
          OnCheckStateChanged();
        }
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeChecked()
    {
      // The default is false, so only a checked control is written to designer code.
      return Checked; // The default is Checked = false
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetChecked()
    {
      Checked = false;
    }

    /// <summary>
    /// Overload base resolution
    /// </summary>
    protected override string ControlText
    {
      get { return "TCheckBox"; }
    }
    #region Constructor
    /// <summary>
    /// Creates a new instance
    /// </summary>
    public TCheckBox()
    {
      // The default size is 120 by 30. A Size written to designer code overrides it, because that
      // code runs after the constructor.
      this.Size = new Size(120, 30);

      this.TextAlignment = EvreRex.Common.Layout.Alignment.MiddleCenter;
      this.ImageAlignment = EvreRex.Common.Layout.Alignment.MiddleLeft;
    }
    #endregion
    #region Properties

    #region Image
    /// <summary>
    /// Image which will be drawn on button if unchecked. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileUnchecked
    {
      get { return GetPngImageFromFileString(m_PngImageUnchecked); }
      set { SetPngImageFromFileString(ref m_PngImageUnchecked, ref m_Image, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileUnchecked()
    {
      return !String.IsNullOrEmpty(ImageFileUnchecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileUnchecked()
    {
      ImageFileUnchecked = String.Empty;
    }

    /// <summary>
    /// Image which will be drawn on button when unchecked and focused. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileUncheckedFocused
    {
      get { return GetPngImageFromFileString(m_PngImageUncheckedFocused); }
      set { SetPngImageFromFileString(ref m_PngImageUncheckedFocused, ref m_ImageFocused, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileUncheckedFocused()
    {
      return !String.IsNullOrEmpty(ImageFileUncheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileUncheckedFocused()
    {
      ImageFileUncheckedFocused = String.Empty;
    }

    /// <summary>
    /// Image which will be drawn on button if checked. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileChecked
    {
      get { return GetPngImageFromFileString(m_PngImageChecked); }
      set { SetPngImageFromFileString(ref m_PngImageChecked, ref m_ImagePressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileChecked()
    {
      return !String.IsNullOrEmpty(ImageFileChecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileChecked()
    {
      ImageFileChecked = String.Empty;
    }

    /// <summary>
    /// Image which will be drawn on button when checked and focused. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileCheckedFocused
    {
      get { return GetPngImageFromFileString(m_PngImageCheckedFocused); }
      set { SetPngImageFromFileString(ref m_PngImageCheckedFocused, ref m_ImageFocusedPressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileCheckedFocused()
    {
      return !String.IsNullOrEmpty(ImageFileCheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileCheckedFocused()
    {
      ImageFileCheckedFocused = String.Empty;
    }

    /// <summary>
    /// Image which will be drawn on button when checked and disabled. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileCheckedDisabled
    {
      get { return GetPngImageFromFileString(m_PngImageCheckedDisabled); }
      set { SetPngImageFromFileString(ref m_PngImageCheckedDisabled, ref m_ImageDisabledPressed, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileCheckedDisabled()
    {
      return !String.IsNullOrEmpty(ImageFileCheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileCheckedDisabled()
    {
      ImageFileCheckedDisabled = String.Empty;
    }

    /// <summary>
    /// Image which will be drawn on button when unchecked and disabled. You can't use this property in designer, use one of the ImageFile properties or perform the operations on your own.
    /// </summary>
    public string ImageFileUncheckedDisabled
    {
      get { return GetPngImageFromFileString(m_PngImageUncheckedDisabled); }
      set { SetPngImageFromFileString(ref m_PngImageUncheckedDisabled, ref m_ImageDisabled, value); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageFileUncheckedDisabled()
    {
      return !String.IsNullOrEmpty(ImageFileUncheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageFileUncheckedDisabled()
    {
      ImageFileUncheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Image which will be drawn on button if unchecked. You can't use this property in designer, use one of the ImageResx properties or perform the operations on your own.
    /// </summary>
    public string ImageResxUnchecked
    {
      get { return GetPngImageFromResxString(m_PngImageUnchecked); }
      // GetCallingAssembly is taken inside the setter, so the resource is looked up in the
      // assembly that set the property, not in this library. If the call goes through another
      // library, the lookup lands in that library.
      set { SetPngImageFromResxString(ref m_PngImageUnchecked, ref m_Image, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxUnchecked()
    {
      return !String.IsNullOrEmpty(ImageResxUnchecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageResxUnchecked()
    {
      ImageResxUnchecked = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button if unchecked (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxUncheckedFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button if unchecked (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // The cached bitmap is disposed before loading. Otherwise the old rendering would still be
      // drawn, because the lookups return the cache first.
      DisposeObject(ref m_Image);
      LoadPngImageResxFromAssembly(ref m_PngImageUnchecked, sourceAssembly, resourceName);
      // Passing false lets several pictures be loaded with a single redraw at the end.
      if (redrawRequired)
        RedrawBackground();
    }
    /// <summary>
    /// Image which will be drawn on button when unchecked and focused. You can't use this property in designer, use one of the ImageResx properties or perform the operations on your own.
    /// </summary>
    public string ImageResxUncheckedFocused
    {
      get { return GetPngImageFromResxString(m_PngImageUncheckedFocused); }
      set { SetPngImageFromResxString(ref m_PngImageUncheckedFocused, ref m_ImageFocused, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxUncheckedFocused()
    {
      return !String.IsNullOrEmpty(ImageResxUncheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageResxUncheckedFocused()
    {
      ImageResxUncheckedFocused = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button when unchecked and focused (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedFocusedFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxUncheckedFocusedFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button when unchecked and focused (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedFocusedFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // Clears the focused unchecked cache so the new PNG is rendered on the next paint.
      DisposeObject(ref m_ImageFocused);
      LoadPngImageResxFromAssembly(ref m_PngImageUncheckedFocused, sourceAssembly, resourceName);
      if (redrawRequired)
        RedrawBackground();
    }
    /// <summary>
    /// Image which will be drawn on button if checked. You can't use this property in designer, use one of the ImageResx properties or perform the operations on your own.
    /// </summary>
    public string ImageResxChecked
    {
      get { return GetPngImageFromResxString(m_PngImageChecked); }
      set { SetPngImageFromResxString(ref m_PngImageChecked, ref m_ImagePressed, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxChecked()
    {
      return !String.IsNullOrEmpty(ImageResxChecked);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageResxChecked()
    {
      ImageResxChecked = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button if checked (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxCheckedFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button if checked (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // Clears the checked cache so the new PNG takes effect.
      DisposeObject(ref m_ImagePressed);
      LoadPngImageResxFromAssembly(ref m_PngImageChecked, sourceAssembly, resourceName);
      if (redrawRequired)
        RedrawBackground();
    }
    /// <summary>
    /// Image which will be drawn on button when checked and focused. You can't use this property in designer, use one of the ImageResx properties or perform the operations on your own.
    /// </summary>
    public string ImageResxCheckedFocused
    {
      get { return GetPngImageFromResxString(m_PngImageCheckedFocused); }
      set { SetPngImageFromResxString(ref m_PngImageCheckedFocused, ref m_ImageFocusedPressed, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxCheckedFocused()
    {
      return !String.IsNullOrEmpty(ImageResxCheckedFocused);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageResxCheckedFocused()
    {
      ImageResxCheckedFocused = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button when checked and focused (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedFocusedFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxCheckedFocusedFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button when checked and focused (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedFocusedFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // Clears the focused checked cache before loading.
      DisposeObject(ref m_ImageFocusedPressed);
      LoadPngImageResxFromAssembly(ref m_PngImageCheckedFocused, sourceAssembly, resourceName);
      if (redrawRequired)
        RedrawBackground();
    }
    /// <summary>
    /// Image which will be drawn on button when checked and disabled. You can't use this property in designer, use one of the ImageResx properties or perform the operations on your own.
    /// </summary>
    public string ImageResxCheckedDisabled
    {
      get { return GetPngImageFromResxString(m_PngImageCheckedDisabled); }
      set { SetPngImageFromResxString(ref m_PngImageCheckedDisabled, ref m_ImageDisabledPressed, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxCheckedDisabled()
    {
      return !String.IsNullOrEmpty(ImageResxCheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary>
    protected virtual void ResetImageResxCheckedDisabled()
    {
      ImageResxCheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button when checked and disabled (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedDisabledFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxCheckedDisabledFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button when checked and disabled (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxCheckedDisabledFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // Clears the disabled checked cache before loading.
      DisposeObject(ref m_ImageDisabledPressed);
      LoadPngImageResxFromAssembly(ref m_PngImageCheckedDisabled, sourceAssembly, resourceName);
      if (redrawRequired)
        RedrawBackground();
    }

    /// <summary>
    /// Image which will be drawn on button when unchecked and disabled. You can you this method in designer.
    /// </summary>
    public string ImageResxUncheckedDisabled
    {
      get { return GetPngImageFromResxString(m_PngImageUncheckedDisabled); }
      set { SetPngImageFromResxString(ref m_PngImageUncheckedDisabled, ref m_ImageDisabled, value, Assembly.GetCallingAssembly()); }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageResxUncheckedDisabled()
    {
      return !String.IsNullOrEmpty(ImageResxUncheckedDisabled);
    }
    /// <summary>
    /// Resets the value to the default value (so basically removes it - ShouldSerialize will now return false, thus removing the property from designer code)
    /// </summary> 
    protected virtual void ResetImageResxUncheckedDisabled()
    {
      ImageResxUncheckedDisabled = String.Empty;
    }
    /// <summary>
    /// Loads Image which will be drawn on button when unchecked and disabled (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedDisabledFromAssembly(Assembly sourceAssembly, string resourceName)
    {
      LoadImageResxUncheckedDisabledFromAssembly(sourceAssembly, resourceName, true);
    }
    /// <summary>
    /// Loads Image which will be drawn on button when unchecked and disabled (from the root). You can you this method in designer.
    /// </summary>
    public void LoadImageResxUncheckedDisabledFromAssembly(Assembly sourceAssembly, string resourceName, bool redrawRequired)
    {
      // Clears the disabled unchecked cache before loading.
      DisposeObject(ref m_ImageDisabled);
      LoadPngImageResxFromAssembly(ref m_PngImageUncheckedDisabled, sourceAssembly, resourceName);
      if (redrawRequired)
        RedrawBackground();
    }

    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageCheckedFromArray(byte[] sourceArray)
    {
      // Only the PNG field is replaced here; the cached bitmap is not disposed in this class and
      // no redraw is asked for. Whether the picture changes at once depends on
      // LoadImageFromByteArray.
      LoadImageFromByteArray(sourceArray, ref m_PngImageChecked);
    }
    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageCheckedFocusedFromArray(byte[] sourceArray)
    {
      LoadImageFromByteArray(sourceArray, ref m_PngImageCheckedFocused);
    }
    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageUncheckedFromArray(byte[] sourceArray)
    {
      LoadImageFromByteArray(sourceArray, ref m_PngImageUnchecked);
    }
    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageUncheckedFocusedFromArray(byte[] sourceArray)
    {
      LoadImageFromByteArray(sourceArray, ref m_PngImageUncheckedFocused);
    }
    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageCheckedDisabledFromArray(byte[] sourceArray)
    {
      LoadImageFromByteArray(sourceArray, ref m_PngImageCheckedDisabled);
    }
    /// <summary>
    /// Loads image from a byte[], which is casted to MemoryStrem.
    /// </summary>
    /// <param name="sourceArray">Source array</param>
    public void LoadImageUncheckedDisabledFromArray(byte[] sourceArray)
    {
      LoadImageFromByteArray(sourceArray, ref m_PngImageUncheckedDisabled);
    }

    /// <summary>
    /// The property which will be serialized and in designer you can set this property (because I removed the Image in the Image property, as the previous was unvisible)
    /// This can be changed in the future
    /// </summary>
    [Obsolete("Please remove this line, the control will use the ImageUnchecked property automatically. That is not serialized in e.g. From1.Designer.cs")]
    public Bitmap ImageUnchecked
    {
      get
      {
        // Shows the instance picture first, then the static one, which matches the order the paint
        // lookups use, for the designer preview.
        if (m_PngImageUnchecked != null)
          return m_PngImageUnchecked.ImageInDesignerOnly;
        else if (m_StaticImageUnchecked != null)
          return m_StaticImageUnchecked.ImageInDesignerOnly;
        else
          return null;
      }
      // The empty setter keeps the property writable for designer code. Assigned values are thrown
      // away, and pictures only come from the File, Resx or array members.
      set
      {
        // This is important because of the designer
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    [Obsolete("Please remove this line, the control will use the ImageUnchecked property automatically. That is not serialized in e.g. From1.Designer.cs")]
    protected virtual bool ShouldSerializeImageUnchecked()
    {
      // Never serialized, so designer code does not hold a bitmap copy next to the File or Resx
      // string that already restores the picture.
      return false; // Always return false - the ImageUnchecked will be no longer serialized, because the ImageFileUnchecked/ImageResxUnchecked does that too
    }

    /// <summary>
    /// Helper property which I created because the ImageUncheckedDesignerOnly was visible in designer, so only this should be serialized.
    /// I know it should be hidden with attributes but creating not serialized properties (with some DesignerSerializationVisibility.Hidden)
    /// has caused problems to me, because the properties was not visible in Visual Studio.
    /// If you want to remove this property (most probably), use ShouldSerializeImageFileUnchecked and ImageFileUnchecked.
    /// </summary>
    public Bitmap ImageUncheckedDesignerOnly
    {
      // Read-only view for the designer; setting it has no effect.
      get { return ImageUnchecked; }
      set { }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageUncheckedDesignerOnly()
    {
      // Never serialized; this property exists only so the picture shows in the designer.
      return false; // Always return false - we need serialization of the property (with another name), but did not want to confuse user with another property which it can set
    }

    /// <summary>
    /// The property which will be serialized and in designer you can set this property (because I removed the Image in the Image property, as the previous was unvisible)
    /// This can be changed in the future
    /// </summary>
    [Obsolete("Please remove this line, the control will use the ImageChecked property automatically. That is not serialized in e.g. From1.Designer.cs")]
    public Bitmap ImageChecked
    {
      get
      {
        if (m_PngImageChecked != null)
          return m_PngImageChecked.ImageInDesignerOnly;
        else if (m_StaticImageChecked != null)
          return m_StaticImageChecked.ImageInDesignerOnly;
        else
          return null;
      }
      set
      {
        // This is important because of the designer
      }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageChecked()
    {
      return false; // Always return false - the ImageChecked will be no longer serialized, because the ImageFileChecked/ImageResxChecked does that too
    }
    /// <summary>
    /// Helper property which I created because the ImageCheckedDesignerOnly was visible in designer, so only this should be serialized.
    /// I know it should be hidden with attributes but creating not serialized properties (with some DesignerSerializationVisibility.Hidden)
    /// has caused problems to me, because the properties was not visible in Visual Studio.
    /// If you want to remove this property (most probably), use ShouldSerializeImageFileChecked and ImageFileChecked.
    /// </summary>
    [Obsolete("Please remove this line, the control will use the ImageChecked property automatically. That is not serialized in e.g. From1.Designer.cs")]
    public Bitmap ImageCheckedDesignerOnly
    {
      get { return ImageChecked; }
      set { }
    }
    /// <summary>
    /// Determins if the value has changed from the default and should be serialized. This method is important because of the designer, else it would generate this property in From#.Designer.cs
    /// Returns if the value is changed and should be serialized
    /// </summary>
    protected virtual bool ShouldSerializeImageCheckedDesignerOnly()
    {
      return false; // Always return false - we need serialization of the property (with another name), but did not want to confuse user with another property which it can set
    }
    #endregion
    #endregion
    #region Methods
    /// <summary>
    /// Perform a click on this control (also with animation). This call is syncronous (waits to the end of the pressed state). Only works if enabled.
    /// </summary>
    /// <param name="pressedTimeout">Time in miliseconds to be pressed</param>
    public void PerformClick(int pressedTimeout)
    {
      // A disabled control ignores simulated clicks, so no toggle, sound or event happens.
      if (Enabled)
      {
        // The pressed look is drawn before the sleep, so it is visible while the thread is
        // blocked.
        OnMouseDownSimulate();
        // Paints into the display (I know its ugly)
        System.Threading.Thread.Sleep(pressedTimeout);
        // OnClick toggles Checked through Check, so CheckStateChanged fires once.
        this.OnClick(EventArgs.Empty);
      }
    }
    #region OnMouse... events
    /// <summary>
    /// Pretijavame servitni dogadaj 
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Focus is taken for any mouse button before the left-button check, so a right tap still
      // moves focus here.
      if (!PreventFocus)
        Focus();

      // Ako nie lijevi klik misem
      if (e.Button != MouseButtons.Left)
        return;

      // Draws the control as pressed while the finger is down; the state itself flips later in
      // OnClick.
      m_Hover = true; // imitates the button is pressed

      base.OnMouseDown(e);
    }
    /// <summary>
    /// Simulates the behaviour which would happen if the left mouse button would be pressed. This include animation, focusing etc.
    /// </summary>
    protected virtual void OnMouseDownSimulate()
    {
      // Draws the control as pressed; the state itself flips later in OnClick.
      m_Hover = true; // imitates the button is pressed
      RedrawBackground();

      // Must be done after redraw to prevent antiflicker
      if (!PreventFocus)
        Focus();
    }
    /// <summary>
    /// Moving outside the control while the left button is held clears the pressed look.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      // The base handlers and events run first, before m_Hover may be cleared.
      base.OnMouseMove(e); // Prvo trigerovati evente

      if (e.Button != MouseButtons.Left)
        return;

      // Contains is given client coordinates from the mouse event.
      if (!Contains(e.X, e.Y))
      {
        m_Hover = false;
      }
    }
    /// <summary>
    /// Only the left button reaches the base handler, so other buttons do not finish a press.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      // Ako nije lijevi klik misem - return
      if (e.Button != MouseButtons.Left)
        return;
      base.OnMouseUp(e);
    }
    #endregion
    /// <summary>
    /// Events automatically on every click (ignores focus)
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
      // Base handlers and Click subscribers run before the toggle, so during Click they still see
      // the old Checked value.
      base.OnClick(e);

      // Beep
      Vibrate();
      // Zvuk (ako nije iskljucen)
      PlaySound();

      // Checkanje
      Check();
    }
    /// <summary>
    /// Checks/unchecks the current check state
    /// </summary>
    protected virtual void Check()
    {
      // The only place a tap changes the state. Subclasses can override it to refuse or change
      // toggling.
      Checked = !Checked;
    }

    /// <summary>
    /// A redraw is needed because CurrentImage depends on Focused.
    /// </summary>
    protected override void OnGotFocus(EventArgs e)
    {
      RedrawBackground();

      base.OnGotFocus(e);
    }
    /// <summary>
    /// Redraws so the picture drops back from the focused one.
    /// </summary>
    protected override void OnLostFocus(EventArgs e)
    {
      RedrawBackground();

      base.OnLostFocus(e);
    }
    #endregion

    #region RenderingMethods

    /// <summary>
    /// Returns corresponding image, with respect of given arguments.
    /// </summary>
    /// <returns>Image for paiting</returns>
    protected override Bitmap CurrentImage
    {

      // Picks the bitmap by priority: disabled first, then focused, then plain, and within each
      // the checked or unchecked picture by m_Pressed. A disabled control that also has focus
      // therefore still shows the disabled picture.
      get
      {
        if (!Enabled)
          if (m_Pressed)
            return GetImageCheckedDisabled();
          else
            return GetImageUncheckedDisabled();
        if (Focused)
          if (m_Pressed)
            return GetImageCheckedFocused();
          else
            return GetImageUncheckedFocused();
        if (m_Pressed)
          return GetImageChecked();
        else
          return GetImageUnchecked();
      }
    }

    /// <summary>
    /// Returns image which should be used for paiting if the conditions are: Button is disabled, and it is unchecked
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageUncheckedDisabled()
    {
      // Resolution order for the unchecked disabled picture: the cached bitmap, then the instance
      // PNG, then the static PNG shared by every TCheckBox, and last the plain unchecked picture.
      // The rendered bitmap is kept in m_ImageDisabled, so later paints reuse it until a setter or
      // loader disposes it.
      if (ImageDisabled != null)
        return ImageDisabled;
      else if (m_PngImageUncheckedDisabled != null)
      {
        RenderImageOnBitmap(out m_ImageDisabled, m_PngImageUncheckedDisabled);
        return ImageDisabled;
      }
      else if (m_StaticImageUncheckedDisabled != null)
      {
        RenderImageOnBitmap(out m_ImageDisabled, m_StaticImageUncheckedDisabled);
        return ImageDisabled;
      }
      else
        return GetImageUnchecked();
    }
    /// <summary>
    /// Returns image which should be used for paiting if the conditions are: Button is disabled and pressed/checked
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageCheckedDisabled()
    {
      // Same order as the unchecked disabled lookup, but it caches into m_ImageDisabledPressed and
      // falls back to the plain checked picture.
      if (ImageDisabledPressed != null)
        return ImageDisabledPressed;
      else if (m_PngImageCheckedDisabled != null)
      {
        RenderImageOnBitmap(out m_ImageDisabledPressed, m_PngImageCheckedDisabled);
        return ImageDisabledPressed;
      }
      else if (m_StaticImageCheckedDisabled != null)
      {
        RenderImageOnBitmap(out m_ImageDisabledPressed, m_StaticImageCheckedDisabled);
        return ImageDisabledPressed;
      }
      else
        return GetImageChecked();
    }
    /// <summary>
    /// Returns image which should be used for paiting if the conditions are: Button is Focused and pressed/checked
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageCheckedFocused()
    {
      // Same order, caching into m_ImageFocusedPressed. Without a focused checked picture the
      // control looks the same focused as unfocused while checked.
      if (ImageFocusedPressed != null)
        return ImageFocusedPressed;
      else if (m_PngImageCheckedFocused != null)
      {
        RenderImageOnBitmap(out m_ImageFocusedPressed, m_PngImageCheckedFocused);
        return ImageFocusedPressed;
      }
      else if (m_StaticImageCheckedFocused != null)
      {
        RenderImageOnBitmap(out m_ImageFocusedPressed, m_StaticImageCheckedFocused);
        return ImageFocusedPressed;
      }

      else
        return GetImageChecked();
    }
    /// <summary>
    /// Returns image which should be used for paiting if the condition is only pressed (ImagePressed)
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageChecked()
    {
      // Last step for every checked lookup. The disabled and focused variants fall back here, so
      // this method always has to return something drawable.
      if (ImagePressed != null)
        return ImagePressed;
      else if (m_PngImageChecked != null)
      {
        RenderImageOnBitmap(out m_ImagePressed, m_PngImageChecked);
        return ImagePressed;
      }
      else if (m_StaticImageChecked != null)
      {
        RenderImageOnBitmap(out m_ImagePressed, m_StaticImageChecked);
        return ImagePressed;
      }
      else
      {
        // Default images - did they get loaded before?
        if (m_DefaultPngChecked == null)
        {
          // Load the default images
          LoadDefaultCheckedImage();
        }
        // The default checked PNG loads lazily, only when no instance or static picture exists. If
        // that load finds nothing, the field stays null, and the load is tried again on every
        // paint that reaches this point until the cached bitmap is set.
        if (m_DefaultPngChecked != null)
          RenderImageOnBitmap(out m_ImagePressed, m_DefaultPngChecked);
        // Renders with a null source so ImagePressed is still filled when no picture of any kind
        // could be loaded. This keeps later paints from repeating the lookup.
        if (ImagePressed == null)
          RenderImageOnBitmap(out m_ImagePressed, null);
        return ImagePressed;
      }
    }

    /// <summary>
    /// Load the default checked image. It is called only once, when the default checked image is needed and not exists or cannot be loaded from the STATIC memory.
    /// 
    /// This method can be overriden for custom purposes.
    /// </summary>
    protected virtual void LoadDefaultCheckedImage()
    {
      // Please call this only here, as only this method knows where the File (STATIC) resources are placed
      LoadPngImageResxFromAssembly(ref m_DefaultPngChecked, Assembly.GetCallingAssembly(), "Checked.png");
    }

    /// <summary>
    /// Returns image which should be used for paiting if the conditions are: Button is focused
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageUncheckedFocused()
    {
      if (ImageFocused != null)
        return ImageFocused;
      else if (m_PngImageUncheckedFocused != null)
      {
        RenderImageOnBitmap(out m_ImageFocused, m_PngImageUncheckedFocused);
        return ImageFocused;
      }
      else if (m_StaticImageUncheckedFocused != null)
      {
        RenderImageOnBitmap(out m_ImageFocused, m_StaticImageUncheckedFocused);
        return ImageFocused;
      }
      else
        return GetImageUnchecked();
    }

    /// <summary>
    /// Returns the image, which corresponds to the normal (released, not focused, enabled) state
    /// </summary>
    /// <returns>Bitmap</returns>
    private Bitmap GetImageUnchecked()
    {
      // Last step for every unchecked lookup, the mirror of GetImageChecked. Every unchecked state
      // falls back here, so the result has to be drawable.
      if (Image != null)
        return Image;
      else if (m_PngImageUnchecked != null)
      {
        RenderImageOnBitmap(out m_Image, m_PngImageUnchecked);
        return Image;
      }
      else if (m_StaticImageUnchecked != null)
      {
        RenderImageOnBitmap(out m_Image, m_StaticImageUnchecked);
        return Image;
      }
      else
      {
        // Default images - did they get loaded before?
        if (m_DefaultPngUnchecked == null)
        {
          // Load the default images
          LoadDefaultUncheckedImage();
        }
        // Lazy default, loaded only when no instance or static unchecked picture was set. It stays
        // null and is retried if the resource cannot be found.
        if (m_DefaultPngUnchecked != null)
          RenderImageOnBitmap(out m_Image, m_DefaultPngUnchecked);
        // Renders with a null source so Image is never left empty after a failed default load.
        if (Image == null)
          RenderImageOnBitmap(out m_Image, null);
        return Image;
      }

    }
    /// <summary>
    /// Load the default unchecked image. It is called only once, when the default unchecked image is needed and not exists or cannot be loaded from the STATIC memory.
    /// 
    /// This method can be overriden for custom purposes.
    /// </summary>
    protected virtual void LoadDefaultUncheckedImage()
    {
      // Please call this only here, as only this method knows where the File (STATIC) resources are placed
      LoadPngImageResxFromAssembly(ref m_DefaultPngUnchecked, Assembly.GetCallingAssembly(), "UnChecked.png");
    }
    #endregion

    #region Destructor
    /// <summary>
    /// Owned PNGs are released only on an explicit dispose, never from the finalizer path, because
    /// at that point they may already be finalized.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        MyDispose();
      }

      // Called last so the base class can release the cached bitmaps after this class's PNGs.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Please call at the end of your disposing code
    /// </summary>
    private void MyDispose()
    {
      // Only per-instance PNGs are disposed. The static PNGs are shared and stay alive for other
      // controls, and the default PNGs are not released here.
      DisposeObject(ref m_PngImageChecked);
      DisposeObject(ref m_PngImageCheckedDisabled);
      DisposeObject(ref m_PngImageCheckedFocused);
      DisposeObject(ref m_PngImageUnchecked);
      DisposeObject(ref m_PngImageUncheckedDisabled);
      DisposeObject(ref m_PngImageUncheckedFocused);
    }
    #endregion

  }
}
