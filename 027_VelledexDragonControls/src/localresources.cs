namespace Velledex.Dragon.Controls
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The texts of the dialog buttons, from localresources.resx.
    /// </summary>
    internal static class localresources
    {
        private static readonly ResourceManager Manager = new ResourceManager("Velledex.Dragon.Controls.localresources", typeof(localresources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string CancelButtonText { get { return Manager.GetString("CancelButtonText", Culture); } }
        internal static string DiscardButtonText { get { return Manager.GetString("DiscardButtonText", Culture); } }
        internal static string NoButtonText { get { return Manager.GetString("NoButtonText", Culture); } }
        internal static string OkButtonText { get { return Manager.GetString("OkButtonText", Culture); } }
        internal static string OptionalButtonText { get { return Manager.GetString("OptionalButtonText", Culture); } }
        internal static string SendButtonText { get { return Manager.GetString("SendButtonText", Culture); } }
        internal static string YesButtonText { get { return Manager.GetString("YesButtonText", Culture); } }
    }
}
