using System;
using System.IO;
using System.Reflection;

namespace EvreRex.Common.Environment
{
    /// <summary>
    /// Helpers for locating the running program's folder and for telling design time from run time.
    /// </summary>
    public static class EnvironmentInformation
    {
        private static string m_AppPath = String.Empty;

        #region Function for Application location

        /// <summary>
        /// Return the application path that is running now
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            // The empty string marks "not yet looked up", so the folder is read once and then
            // reused; nothing resets it.
            if (String.Empty.Equals(m_AppPath))
            {
                Assembly exeAssembly = Assembly.GetExecutingAssembly();
                // CodeBase is the location of the assembly holding this code, and the directory
                // part is kept, so with a file "\Program Files\App\App.exe" the result is
                // "\Program Files\App".
                string codeBase = exeAssembly.GetName().CodeBase;
                // A code base given as a file URI is turned into a local path first.
                if (codeBase.StartsWith("file:"))
                {
                    codeBase = new Uri(codeBase).LocalPath;
                }
                m_AppPath = Path.GetDirectoryName(codeBase);
            }
            return m_AppPath;
        }
        /// <summary>
        /// This function is used to retun the full path of a file name
        /// </summary>
        /// <param name="fileName">File Name such as "Example.dll"</param>
        /// <returns>The combination of application path and file name to create an full path</returns>
        public static string CombineFilenameWidthAppPath(string fileName)
        {
            // The argument is joined to the folder as given, so an absolute fileName makes
            // Path.Combine return fileName itself.
            return Path.Combine(GetAppPath(), fileName);
        }

        #endregion

        #region Function For visual Studio Designer

        /// <summary>
        /// 這個函式不能放在constructor裡面.
        /// 基本上，執行環境分為兩種: 第一種是在Visual Studio裡面的VS執行緒，也就是設計時期. 
        /// (在這個期間僅Windows user component的property有任何的作用，程式碼並不會被執行)，第二種是在Windows user component
        /// 的Launch的執行緒，在這個期間constructor會被執行。所以當我們在Constructor以及Launch時期要執行一些東西的時候(讀取
        /// Database或是讀取可寫入權限的Registry等等)，Visual Studio的Form Designer是沒有讀取這些權限的，所以會導致Designer
        /// 無法正常的運作. 
        /// 
        /// Issue: 
        /// 如果情境是
        /// CheckDesignTime()
        /// {
        ///   if (DesingMode == true) 
        ///   { 
        ///      return true;
        ///   }  
        /// }
        /// TEST()
        /// {
        ///   DomainDriver driver = new DomainDriver();
        ///   if (CheckDesignTime() == true )
        ///   {
        ///      return; 
        ///   }
        /// }
        /// 在這個情況下，應用添加在Constructor裡面並不會讓Visual Studio跳開. 因為除非設計師選到解決方案，否則DesingMode == false
        /// 這個時候Visual Studio能感知的方法僅有CheckDesignTime(). 換句話說，Visual Studio並不知道在CheckDesignTime()之後能接到的語法
        /// 會不會有影響Visual Studio的情況，(Visual Studio並不會執行程式，而是模擬執行程式). 即使函式的分數被切開也不會有任何幫助
        /// 因為在CheckDesignerTime()之後的語法可能是最後依附DesignMode == false而選擇的. 所以分開函式對於Visual Studio是完全沒有幫助
        /// 的。
        /// 
        /// 一定要這樣的寫法:
        /// CheckDesignTime()
        /// {
        ///   if (DesingMode == true) 
        ///   { 
        ///      return true;
        ///   }  
        /// }
        /// TEST()
        /// {
        ///   if (CheckDesignTime() == true )
        ///   {
        ///      return; 
        ///   }
        ///   DomainDriver driver = new DomainDriver();
        /// }
        /// </summary>
        /// <param name="ctrl">Windows Form Control object, 
        /// ex.
        /// if (MyControl.IsDesignTimeOnPaint() == true) return;
        /// this.DomainDriver = Driver;
        /// </param>
        /// <returns></returns>
        public static bool IsDesignTimeOnPaint(System.Windows.Forms.Control ctrl)
        {

            // Walks up through the parents because a control can sit inside a designed form
            // without having a site of its own; a null control gives false.
            while (ctrl != null)
            {
                // Site is null outside a designer, so it has to be checked before DesignMode is
                // read.
                if (ctrl.Site != null && ctrl.Site.DesignMode == true)
                {
                    return true;
                }
                ctrl = ctrl.Parent;
            }
            return false;
        }
        public static bool IsDesignTimeInConstructor
        {
            get
            {
                bool bResult = false;
                String strAssemblyFullName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // The test is on this library's assembly name containing "VisualStudio", not on
                // the control, so it is usable before a control has a site or parent.
                if (strAssemblyFullName.Contains("VisualStudio") == true)
                {
                    bResult = true;
                }

                return bResult;
            }
        }
        #endregion
    }
}
