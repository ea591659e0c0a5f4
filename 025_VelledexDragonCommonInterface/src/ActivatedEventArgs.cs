using System; using System.Collections.Generic; using System.Text;
namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
 /// Event argument when the app is activated
 /// </summary>
 public class ActivatedEventArgs : EventArgs
 {
 
  /// <summary>
  /// The page Name
  /// </summary>
  private string _pageName; 
 

  /// <summary>
  /// the page name
  /// </summary>
  public string PageName
  {
   // Null until assigned, since the empty constructor sets nothing.
   get
   {
    return _pageName;
   }
   set
   {
    _pageName = value;
   }
  }
 
  /// <summary>
  /// Empty ctor
  /// </summary>
  public ActivatedEventArgs()
  {
  }
 
  // Set to true if the last application instance is preserved.
  private bool _isApplicationInstancePreserved;
  
  public bool IsApplicationInstancePreserved
  {
   get { return _isApplicationInstancePreserved; }
   // Only code in this assembly can set this flag; handlers elsewhere can only read it.
   internal set { _isApplicationInstancePreserved = value; }
  }
 
 }
}
