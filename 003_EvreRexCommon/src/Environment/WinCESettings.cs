using System;

namespace EvreRex.Common.Environment
{
    /// <summary>
    /// 存放有關於EvreRex.Common.WinCE.Library的設定. 
    /// EX.
    /// EvreRex.Common.Environment.WinCESettings._UseManagedGradient= false; 有關於在WinForm轉為CF的其中一個相容性問題. 
    /// 因為在WinForm裡面的Brush.CreateLinearGradient doesn't work on CF，所以EvreRex.Common.Environment使用其他的機制
    /// 來取代Brush.CreateLinearGradient. 但是在特定的場合下會有問題. 基本上可以說是相容性的影響，所以才將其儲存起來作為設定.
    /// 在WinForm的專案裡面，應該設定其為True. 在WinCE的專案裡面，應該設定其為False才對. 
    /// </summary>
    public static class WinCESettings
    {
        /// <summary>
        /// LED DLL在初始化的時候會去get device的系統資訊. 有時候該資訊會有異常．所以設計時期的時候並不抓該資訊(設定為false.)，
        /// 因為Visual Studio不像一般的Windows Form Application一樣執行時不會有Exception. 
        /// </summary>
        private static bool _CheckLEDInfo = true;
        /// <summary>
        /// Static and process wide; set it before the LED code starts, because it is consulted
        /// while that code initializes.
        /// </summary>
        public static bool CheckLEDInfo
        {
            get { return EvreRex.Common.Environment.WinCESettings._CheckLEDInfo; }
            set { EvreRex.Common.Environment.WinCESettings._CheckLEDInfo = value; }
        }

        
        private static bool _UseManagedGradient = false;
        /// <summary>
        /// Shared by every caller in the process; the default false suits the CE build, and desktop
        /// WinForm projects set it to true.
        /// </summary>
        public static bool UseManagedGradient
        {
            get { return EvreRex.Common.Environment.WinCESettings._UseManagedGradient; }
            set { EvreRex.Common.Environment.WinCESettings._UseManagedGradient = value; }
        }

        /// <summary>
        /// Off by default, which leaves PNG drawing on the GDI+ path unless a caller turns this on.
        /// </summary>
        private static bool _UsePngLibrary = false;
        /// <summary>
        /// PNG Library is not powerful like GDIPlus On Windows CE.
        /// </summary>
        public static bool UsePngLibrary
        {
            get { return EvreRex.Common.Environment.WinCESettings._UsePngLibrary; }
            set { EvreRex.Common.Environment.WinCESettings._UsePngLibrary = value; }
        }

        private static bool _DisableGdiPlus = false;
        /// <summary>
        /// Process-wide switch that stays false unless a caller sets it.
        /// </summary>
        public static bool DisableGdiPlus
        {
            get { return _DisableGdiPlus; }
            set { _DisableGdiPlus = value; }
        }
    }
}
