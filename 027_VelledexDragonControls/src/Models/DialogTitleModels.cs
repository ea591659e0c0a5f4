using System.Collections.Generic;

namespace Velledex.Dragon.Controls.Models
{
    /// Concrete class that implements the IDialogPromptedTitleModel interface
    public class DialogPromptedTitleModel : DialogTitleModel, IDialogPromptedTitleModel
    {
        #region constructors
        public DialogPromptedTitleModel(IDictionary<string, object> dataSource)
            : base(dataSource)
        {
        }
        #endregion
        #region properties
        public string Prompt { get; protected set; }
        #endregion

        #region public methods
        /// overrides Fill method defined in the DialogTitleModel to add  Prompts, Help visible and Data inside the dialog.
        public override void Fill()
        {
            // The base Fill returns early on a null DataSource; a null source leaves the prompt
            // at its default here.
            base.Fill();
            object promptData = null;
            if (DataSource != null) DataSource.TryGetValue("Prompt", out promptData);
            // A missing or null prompt becomes an empty string; a non-string value throws
            // InvalidCastException.
            Prompt = promptData != null ? (string)promptData : string.Empty;
        }
        #endregion
    }

    /// Concrete class that implements the IDialogDropDownTitleModel interface
    public class DialogDropDownTitleModel : DialogTitleModel, IDialogDropDownTitleModel
    {
        #region constructors
        public DialogDropDownTitleModel(IDictionary<string, object> dataSource)
            : base(dataSource)
        {
        }
        #endregion
        #region properties
        public List<string> Sources { get; protected set; }
        #endregion

        #region public methods
        /// overrides Fill method defined in the DialogTitleModel to add  Dropdown items, Help visible and Data inside the dialog.
        public override void Fill()
        {
            base.Fill();
            object sourceData = null;
            if (DataSource != null) DataSource.TryGetValue("Sources", out sourceData);
            // The list is kept by reference rather than copied, so later changes to it in the data
            // source show through Sources. A missing entry yields an empty list.
            Sources = sourceData != null ? (List<string>)sourceData : new List<string>();
        }
        #endregion
    }

    /// Concrete class that implements the IDialogMajorMinorTitleModel interface
    public class DialogMajorMinorTitleModel : DialogTitleModel, IDialogMajorMinorTitleModel
    {
        #region constructors
        public DialogMajorMinorTitleModel(IDictionary<string, object> dataSource)
            : base(dataSource)
        {
        }
        #endregion
        #region properties
        public string TitleMajor { get; protected set; }

        public string TitleMinor { get; protected set; }

        public bool TitleMinorHighlight { get; protected set; }

        public bool FullTitleScrollable { get; protected set; }
        #endregion

        #region public methods
        /// overrides Fill method defined in the DialogTitleModel to add MajorMinorTitles, Help visible and Data inside the dialog.
        public override void Fill()
        {
            // As with the other title models, a null DataSource passes the base Fill and leaves
            // every property below at its default.
            base.Fill();
            object data = null;
            if (DataSource != null) DataSource.TryGetValue("TitleMajor", out data);
            TitleMajor = data != null ? (string)data : string.Empty;
            // The same variable is reused for every key; TryGetValue sets it to null when a key is
            // missing, so no earlier value leaks into the next property.
            if (DataSource != null) DataSource.TryGetValue("TitleMinor", out data);
            TitleMinor = data != null ? (string)data : string.Empty;
            if (DataSource != null) DataSource.TryGetValue("TitleMinorHighlight", out data);
            // Missing means false; a non-bool value throws InvalidCastException.
            TitleMinorHighlight = data != null ? (bool)data : false;
            if (DataSource != null) DataSource.TryGetValue("FullTitleScrollable", out data);
            FullTitleScrollable = data != null ? (bool)data : false;
        }
        #endregion
    }
}
