namespace Velledex.Dragon.Controls
{
    partial class ApplicationBar
    {
        private System.ComponentModel.IContainer components = null;

        public ApplicationBar()
        {
            this.SuspendLayout();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.Color.Black;
            this.BorderColor = System.Drawing.Color.Transparent;
            this.BorderColorFocused = System.Drawing.Color.Transparent;
            this.Cursor.BorderColor = System.Drawing.Color.Transparent;
            this.Cursor.CursorBackground.Color1 = System.Drawing.Color.Black;
            this.Cursor.CursorBackground.Color2 = System.Drawing.Color.Empty;
            this.Cursor.CursorBackground.Color3 = System.Drawing.Color.Empty;
            this.Cursor.CursorBackground.Color4 = System.Drawing.Color.Black;
            this.Cursor.CursorColor = System.Drawing.Color.Black;
            this.Cursor.CursorRadius = 0;
            this.DisplayCursor = true;
            this.GradientBackground.Color1 = System.Drawing.Color.DimGray;
            this.GradientBackground.Color2 = System.Drawing.Color.DimGray;
            this.GradientBackground.Color3 = System.Drawing.Color.DimGray;
            this.GradientBackground.Color4 = System.Drawing.Color.DimGray;
            this.GradientBackgroundFocused.Color1 = System.Drawing.Color.DimGray;
            this.GradientBackgroundFocused.Color2 = System.Drawing.Color.DimGray;
            this.GradientBackgroundFocused.Color3 = System.Drawing.Color.DimGray;
            this.GradientBackgroundFocused.Color4 = System.Drawing.Color.DimGray;
            this.KeyNavigation.HighlightingCursor.CursorBackground.Color1 = WindowManagement.VelledexBlue;
            this.KeyNavigation.HighlightingCursor.CursorBackground.Color2 = WindowManagement.VelledexBlue;
            this.KeyNavigation.HighlightingCursor.CursorBackground.Color3 = WindowManagement.VelledexBlue;
            this.KeyNavigation.HighlightingCursor.CursorBackground.Color4 = WindowManagement.VelledexBlue;
            this.KeyNavigation.HighlightingCursor.CursorColor = WindowManagement.VelledexBlue;
            this.KeyNavigation.HighlightingCursor.CursorRadius = 0;
            this.KeyNavigation.KeyNavigation = true;
            this.Name = "ApplicationBar";
            this.ShowToolsSeparators = false;
            this.ToolsSeparatorColor = System.Drawing.Color.Transparent;
            this.SelectedToolIndexChanged += OnSelectedToolIndexChanged;
            this.SelectedToolPressedAgain += OnSelectedToolPressedAgain;
            
            SetAlignment(Interface.ApplicationBarVAlign.Bottom);
            SetButtonSize(Interface.ApplicationBarButtonSize.Static);
            Buttons = new System.Collections.Generic.List<Interface.IApplicationBarButton>();
            IsInitialized = false;
            IsVisible = false;
            Mode = Interface.ApplicationBarMode.None;
            Size = new System.Drawing.Size(480, 74);

            this.ResumeLayout(false);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ApplicationBar
            // 
            this.ResumeLayout(false);
        }

        #endregion
    }
}
