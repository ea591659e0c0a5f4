using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using CMA.LanguageResources;
using ConfigurationManagementApp.Properties;

namespace ConfigurationManagementApp.BaseClasses
{
    /// <summary>
    /// Prints each configuration as a cover block followed by a two-column Parameter/Value grid,
    /// one page per PrintPage event, continuing from the row index kept in _nodeIndexNewPage.
    /// </summary>
    public class PrintManager : Interfaces.IPrintManager
    {
        #region Private Declaration
        private readonly Dictionary<string, string> _nodesDictionary = new Dictionary<string, string>();
        private readonly List<string> _tagLabelList = new List<string>();
        private bool _isFirstPagePrinting;
        private int _nodeIndexNewPage;
        private int _pageNumber;
        private readonly Font _captionFont;
        private readonly Font _boldFont;
        private readonly Font _regularFont;
        private readonly XmlDocument _xmlDocPrint;
        private readonly PrintDialog _printDialog;
        private readonly PrintDocument _printDocument;
        private PageSettings _pageSettingsHolder;
        private readonly Dictionary<string, string> _headerParameters;
        private XmlNodeList _confNodes;

        public MainWindow MainWindowPrint { get; private set; }
        #endregion

        //role of the constructor is to make the printing document
        public PrintManager(MainWindow mainWindow)
        {
            //creating the required fonts
            try
            {
                // Falls back to the second font family only if creating any of the first three
                // fonts throws.
                _boldFont = new Font(Resources.FntArial, 10, FontStyle.Bold);
                _regularFont = new Font(Resources.FntArial, 10, FontStyle.Regular);
                _captionFont = new Font(Resources.FntArial, 18, FontStyle.Bold);
            }
            catch
            {
                _boldFont = new Font(Resources.FntCalibri, 10, FontStyle.Bold);
                _regularFont = new Font(Resources.FntCalibri, 10, FontStyle.Regular);
                _captionFont = new Font(Resources.FntCalibri, 18, FontStyle.Bold);
            }

            _xmlDocPrint = new XmlDocument();
            _printDialog = new PrintDialog();
            _printDocument = new PrintDocument();
            //Initialize print dialog options
            _printDialog.AllowPrintToFile = false;
            _printDialog.AllowSomePages = false;
            _printDialog.Document = _printDocument;
            _printDialog.UseEXDialog = true;
            //Declare PrintDocument object named document.
            _printDocument.PrintPage += PrintDocumentPrintPage;
            _printDocument.QueryPageSettings += PrintDocumentQueryPageSettings;

            _headerParameters = new Dictionary<string, string>
            {
                {CMA_LanguageResource.Tag, Resources.TagSymbol},
                {Resources.Model, Resources.DeviceTypeSymbol},
                {CMA_LanguageResource.Manufacturer, Resources.ManufacturerSymbol}
            };
            MainWindowPrint = mainWindow;
        }

        //role of this method is to open printer dialog and print the configuration files
        public bool PrintConfiguration(List<string> configFilesNames, List<string> configFilesContents)
        {

            DialogResult printdlgres;
            try
            {
                // Page ranges are reset to zero because AllowSomePages is off and every page of
                // each file is always printed.
                _printDialog.PrinterSettings.FromPage = 0;
                _printDialog.PrinterSettings.ToPage = 0;
                printdlgres = _printDialog.ShowDialog();
            }
            catch (InvalidPrinterException)
            {  // invalid printer selected
                MessageBox.Show(CMA_LanguageResource.PrinterInvalidErrorMessage, CMA_LanguageResource.PrintConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch
            {
                // Any failure other than an invalid printer is treated as OK, so printing still
                // goes ahead without the dialog result.
                printdlgres = DialogResult.OK;
            }
            if (printdlgres == DialogResult.OK)
            {
                try
                {
                    
                    MainWindowPrint.ShowProgressBar(true);
                    bool allPrinted = true;
                    //printing one configuration file at a time
                    for (int i = 0; i < configFilesContents.Count; i++)
                    {
                        // Assumes configFilesNames has at least as many entries as
                        // configFilesContents whenever it is not empty, otherwise indexing by i
                        // throws.
                        if (configFilesNames.Count > 0 && !String.IsNullOrEmpty(configFilesNames[i]) && MainWindowPrint != null)
                        {
                            MainWindowPrint.UpdateUiStatus(CMA_LanguageResource.StatusPrintingStarted, configFilesNames[i]);
                        }   
                        //after replacing restricted characters with normal characters, the XML document shoud be able to print any special characters like & - ( ) etc.
                        string neutralizedConfigContent = GlobalData.NeutralizeRestrictedXmlChar (configFilesContents[i]);
                        // Each file is printed synchronously as its own print job before the next
                        // one starts.
                        if (!BeginPrinting(configFilesNames[i], neutralizedConfigContent))
                            allPrinted = false;
                    }
                    return allPrinted;
                }
                catch (Exception)
                {
                    // Any exception stops the remaining files; the finally block still hides the
                    // progress bar and clears the status text.
                    return false;
                }
                finally
                {
                    if (MainWindowPrint != null)
                    {
                        MainWindowPrint.ShowProgressBar(false);
                    }
                    if (MainWindowPrint != null)
                    {
                        MainWindowPrint.UpdateUiStatus(String.Empty);
                    }
                }
            }
            else
            {
                return false;
            }
            
        }

        //role of this method is to start printing the configuration file
        private bool BeginPrinting(string fileName, string printContents)
        {
            Exception printError = null;
            try
            {
                // Per-file state must be reset before Print(), because the PrintPage handler reads
                // it for the first page of each job.
                _isFirstPagePrinting = true;
                _nodeIndexNewPage = 0;
                _xmlDocPrint.LoadXml(printContents);
                GetConfigNodes();
                try
                {
                    // The configuration extension is stripped so the job name shown in the spooler
                    // is just the file name.
                    if (fileName.Contains(Resources.hcfConfigEx))
                    {
                        int currIndex = fileName.IndexOf(Resources.hcfConfigEx, StringComparison.Ordinal);
                      fileName= fileName.Remove(currIndex, Resources.hcfConfigEx.Length);
                    }
                    _printDocument.DocumentName = fileName;
                    _printDocument.Print();
                }
                catch (Exception ex)
                {
                    // A failed Print() is kept and reported once the page number has been reset.
                    printError = ex;
                }
                // Page numbering restarts at 1 for the next file.
                _pageNumber = 0;
            }
            catch (Exception)
            {
                // Reached when the XML cannot be loaded; the file is skipped with a message and
                // the remaining files still print.
                MessageBox.Show(String.Format(CMA_LanguageResource.PrintingErrorMessage, fileName, "\n\n"), CMA_LanguageResource.PrintConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (printError != null)
            {
                // The file is skipped with a message, the remaining files still print, and the
                // caller is told that not every file was printed.
                MessageBox.Show(String.Format(CMA_LanguageResource.PrintingErrorMessage, fileName, "\n\n"), CMA_LanguageResource.PrintConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// HasMorePages is set true first and cleared when there are no parameters, or by
        /// MakeOnePageGrid when the last row is drawn or the start index is past the end.
        /// </summary>
        private void PrintDocumentPrintPage(object sender, PrintPageEventArgs e)
        {
            //Signifies that there is at least one more page ready to print
            e.HasMorePages = true;
            // Page settings arrive through QueryPageSettings, which fires before each PrintPage;
            // until then nothing is drawn.
            if (_pageSettingsHolder != null)
            {
                //part of printing 'Device Configuration'
                float pageWidth = _pageSettingsHolder.PrintableArea.Width;
                float pageHeight = _pageSettingsHolder.PrintableArea.Height;
                // Example: for a printable height of 1100 and width of 850, startTop is about 84.6
                // and startlft about 283.3.
                float startTop = pageHeight / 26 * 2;
                float startlft = pageWidth / 24 * 8;

                //Calculates the number of pages: this trick allows you print tables that have a lot of rows into multiple pages
                _pageNumber = _pageNumber + 1;

                //prints the logo at the top right corner
                Image img = Resources.epm_pms_CMYK_pc;
                if (img != null)
                {
                    e.Graphics.DrawImage(img, pageWidth / 2 + 250, 30.0F, 120.0F, 54.0F);
                }
                try
                {
                    // The page number sits horizontally centred, 80 units above the bottom of the
                    // printable area.
                    e.Graphics.DrawString(@"  " + _pageNumber, Control.DefaultFont, Brushes.Black, pageWidth / 2, pageHeight - 80);
                }
                catch (ArgumentNullException)
                {
                }
                //the cover page of the configuration file should include all parameters from the descriptor file: NUmber of parameters, Manufacturer Name, Device Type, Tag etc.
                if (_isFirstPagePrinting)
                {
                    //prints 'Device Configuration'
                    try
                    {
                        e.Graphics.DrawString(CMA_LanguageResource.DeviceConfiguration, _captionFont, Brushes.Black, startlft,
                                          startTop);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    foreach (KeyValuePair<string, string> headerParam in _headerParameters)
                    {
                        // Only the first parameter matching each header symbol or label is
                        // printed, because of the break; each printed line moves the cover block
                        // down by a seventy-fifth of the page height.
                        foreach (XmlNode node in _confNodes)
                        {
                            if (node.Attributes == null) continue;
                            // Reads the label attribute when the symbol is missing; a node with
                            // neither attribute throws here.
                            string nodeSymbol = node.Attributes != null && node.Attributes[Resources.ParamSymbol] != null
                                                    ? node.Attributes[Resources.ParamSymbol].InnerText
                                                    : node.Attributes[Resources.ParamLabel].InnerText;
                            // sets parameter label  or parameter sym if available
                            if (nodeSymbol != headerParam.Value && nodeSymbol != headerParam.Key) continue;
                            // The printed caption is always the header key, and Model is shown as
                            // Device Type, whatever the node itself carries.
                            nodeSymbol = headerParam.Key;

                            if (headerParam.Key == Resources.Model)
                            {
                                nodeSymbol = CMA_LanguageResource.DeviceType;
                            }
                            //sets value label 
                            string nodeValue = node.Attributes[Resources.ValueLabel] != null && !String.IsNullOrEmpty(node.Attributes[Resources.ValueLabel].InnerText)
                                                    ? node.Attributes[Resources.ValueLabel].InnerText
                                                    : node.Attributes[Resources.Value].InnerText;// sets value label or value if label is not available
                            //prints Tag or Manufacturer or Model: <value>
                            try
                            {
                                e.Graphics.DrawString(nodeSymbol + @": " + nodeValue, _boldFont, Brushes.Black, pageWidth / 24 + startlft, pageHeight / 20 + startTop);
                            }
                            catch (ArgumentNullException)
                            {
                            }
                            startTop = pageHeight / 75 + startTop;
                            break;
                        }
                    }
                    //prints the number of variables in the configuration files
                    try
                    {
                        // The count covers every Parameter element, including those skipped from
                        // the grid for an empty label.
                        e.Graphics.DrawString(_confNodes.Count + @" " + CMA_LanguageResource.Variables, _boldFont, Brushes.Black, pageWidth / 24 + startlft, pageHeight / 20 + startTop);
                        //prints the date when the configuration file is being printed
                        e.Graphics.DrawString(CMA_LanguageResource.PrintedOn + @" " + (DateTime.Now.ToString(CultureInfo.CurrentCulture)), _boldFont, Brushes.Black, pageWidth / 24 + startlft, pageHeight / 20 + startTop + pageHeight / 75 * 2);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                }

                // With no parameters the cover page is the only page.
                if (_confNodes.Count > 0)
                {
                    // The returned index is where the next page starts, or -1 once everything has
                    // been printed.
                    _nodeIndexNewPage = MakeOnePageGrid(e, pageWidth, pageHeight, _confNodes, _nodeIndexNewPage);
                }
                else
                {
                    e.HasMorePages = false;
                }

                // Cleared after the grid so MakeOnePageGrid still sees the first page and keeps
                // room below the cover block.
                _isFirstPagePrinting = false;
            }
        }

        //This method initializes nodesDictionary and labelsList
        //which will be further used by MakeOnePageGrid
        private void GetConfigNodes()
        {
            try
            {
                _confNodes = _xmlDocPrint.GetElementsByTagName(Resources.Parameter);
            }
            catch
            {
                return;
            }

            // Both collections are rebuilt for every file, so values from an earlier file never
            // leak into the next grid.
            _tagLabelList.Clear();
            _nodesDictionary.Clear();
            //variables set and getting filled here are only valid per page
            foreach (XmlNode node in _confNodes)
            {
                if (node.Attributes == null) continue;
                
                 string nodeLabel;
                 // A missing Value attribute, used when ValueLabel is empty or absent, throws and
                 // aborts the whole file.
                 string nodeValue = node.Attributes[Resources.ValueLabel] != null && !String.IsNullOrEmpty(node.Attributes[Resources.ValueLabel].InnerText)
                                        ? node.Attributes[Resources.ValueLabel].InnerText
                                        : node.Attributes[Resources.Value].InnerText;
                // sets value label if available otherwise node value as is
                if (node.Attributes[Resources.Units] != null)
                {
                    nodeValue = nodeValue + @" " + node.Attributes[Resources.Units].InnerText;
                }
                nodeLabel = node.Attributes[Resources.ParamLabel] != null && !String.IsNullOrEmpty(node.Attributes[Resources.ParamLabel].InnerText)
                        ? node.Attributes[Resources.ParamLabel].InnerText
                        : node.Attributes[Resources.Id].InnerText;
                //nodes without a label are not printed
                if (nodeLabel == "") continue;
                // Duplicate labels get trailing spaces until unique, e.g. a second "Gain" becomes
                // "Gain " so both rows print.
                while (_nodesDictionary.ContainsKey(nodeLabel))
                {
                    //avoid adding same nodes in Dictionary
                    nodeLabel = nodeLabel + @" ";
                }
                _tagLabelList.Add(nodeLabel);
                _nodesDictionary.Add(nodeLabel, nodeValue);
            }
            // Rows are ordered by label using culture-sensitive sort, not in document order.
            _tagLabelList.Sort();
        }
        //after rest of the information has been printed on the first page, this method goes in a loop to make grid for '[tag] [value]' for each parameter until the page is complete and then goes too the second page ... etc.. until _nodesDictionary is exhausted.  
        private int MakeOnePageGrid(PrintPageEventArgs e, float width, float height, XmlNodeList confNodes, int startNodeIndex)
        {
            bool isFirstRow = true; // to check the headers of the grid has been printed
            var pen = new Pen(Color.Black);
            //defines the starting position of the grid on the page
            float startTop = height / 26 * 2;
            float startLeft = width / 24 * 9;
            // Convert.ToInt16 limits these coordinates to 32767, which is far beyond any printable
            // page size.
            int intlft = Convert.ToInt16(startLeft);
            float top_mar = height / 20 + startTop + height / 75 * 10;
            if (!_isFirstPagePrinting)
            {
                //removing the 170 points(6 lines) of the grid height/width from the top margin as on the first page the cover page information was printed, no need to leave that much space on the other pages
                top_mar = top_mar - 170F;
            }
            float left_mar = width / 24 * 3;
            int intlft_mar = Convert.ToInt16(left_mar);
            int intTop_mar = Convert.ToInt16(top_mar) + 15;

            //margin from the bottom of the page
            float pageMargin = height - height / 75 * 4 - 40;
            //row index of the header row on the page
            int row = intTop_mar - 15;
            try
            {
                // Runs out of rows exactly at a page boundary: the page then shows only the header
                // row and ends the job.
                if (startNodeIndex >= confNodes.Count)
                {
                    e.HasMorePages = false;
                    return -1;
                }


                //prints the headers of the grid
                e.Graphics.DrawRectangle(pen, intlft_mar, row, 300, 15);
                e.Graphics.DrawLine(pen, intlft_mar + 150, row, intlft_mar + 150, 15 + row);
                e.Graphics.DrawString(CMA_LanguageResource.Parameter, _boldFont, Brushes.Black, intlft_mar + 5, row);
                e.Graphics.DrawString(CMA_LanguageResource.Value, _boldFont, Brushes.Black, intlft_mar + 155, row);
            }
            catch (ArgumentNullException)
            {
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
            for (int labelIndex = startNodeIndex; labelIndex < _tagLabelList.Count; labelIndex++)
            {
                string message = _nodesDictionary[_tagLabelList[labelIndex]];
                SizeF messageSize = e.Graphics.MeasureString(message, _regularFont);
                int messageWidth = Convert.ToInt16(messageSize.Width);
                // Values and labels are trimmed one character at a time until narrower than 140
                // units, so they fit the 150-wide cell with the 5-unit inset before the ellipsis
                // is added.
                if (messageWidth >= 140)
                {
                    while (messageWidth >= 140)
                    {
                        int len = message.Length;
                        message = message.Remove(len - 1);
                        messageSize = e.Graphics.MeasureString(message, _regularFont);
                        messageWidth = Convert.ToInt16(messageSize.Width);
                    }
                    message = message + "...";
                }
                string tag = _tagLabelList[labelIndex];

                //if there is more space on the page, the values will continue to be printed in a grid on the same page. otherwise will flag to start a new column for the remaining parameters.
                if (intTop_mar < pageMargin && isFirstRow != false) //this is the main work right here!
                {
                    //no need to print rows with no tags
                    if (tag != "")
                    {
                        var recColumns = new Rectangle(intlft_mar, intTop_mar, 300, 15);
                        //The two lines below print the boundaries of the table row, the first line for creating 1 cell around the row, the second one to create two cells per row
                        e.Graphics.DrawRectangle(pen, recColumns);
                        //make substring for long tags
                        SizeF tagSize = e.Graphics.MeasureString(tag, _regularFont);
                        int tagWidth = Convert.ToInt16(tagSize.Width);
                        if (tagWidth >= 140)
                        {
                            while (tagWidth >= 140)
                            {
                                int len = tag.Length;
                                tag = tag.Remove(len - 1);
                                tagSize = e.Graphics.MeasureString(tag, _regularFont);
                                tagWidth = Convert.ToInt16(tagSize.Width);
                            }
                            tag = tag + "...";
                        }

                        try
                        {
                            //prints the tag and the corresponding value being printed
                            e.Graphics.DrawString(tag, _regularFont, Brushes.Black, intlft_mar + 5, intTop_mar);
                            e.Graphics.DrawString(message, _regularFont, Brushes.Black, intlft_mar + 155, intTop_mar);
                            e.Graphics.DrawLine(pen, intlft_mar + 150, intTop_mar, intlft_mar + 150, intTop_mar + 15);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                        intTop_mar += 15; //each row is 15 pixel high (each row contains [tag][value]
                    }
                    //switch to a new column if the end of the page has been reached
                    if (intTop_mar >= pageMargin)
                    {
                        isFirstRow = false;
                        intTop_mar = Convert.ToInt16(top_mar);
                        // Example: for a width of 850, left_mar is about 106 and intlft about 319,
                        // so the second column begins near 445.
                        intlft_mar = intlft_mar + intlft + 20;
                        var recColumns = new Rectangle(intlft_mar, intTop_mar, 300, 15);
                        try
                        {
                            e.Graphics.DrawString(CMA_LanguageResource.Parameter, _boldFont, Brushes.Black, intlft_mar + 5, intTop_mar);
                            e.Graphics.DrawRectangle(pen, recColumns);
                            e.Graphics.DrawString(CMA_LanguageResource.Value, _boldFont, Brushes.Black, intlft_mar + 155, intTop_mar);
                        }
                        catch (ArgumentNullException)
                        {
                        }
                    }
                }
                else if (intTop_mar < pageMargin && isFirstRow == false && tag != "") //this section prints the rest of the parameters in the second column until the page is completed.
                {
                    // Rows in the second column are drawn one row below intTop_mar, because
                    // intTop_mar itself holds the header row.
                    var recColumns = new Rectangle(intlft_mar, intTop_mar + 15, 300, 15);
                    //make substring for long tags
                    SizeF tagSize = e.Graphics.MeasureString(tag, _regularFont);
                    int tagWidth = Convert.ToInt16(tagSize.Width);
                    if (tagWidth >= 140)
                    {
                        while (tagWidth >= 140)
                        {
                            int len = tag.Length;
                            tag = tag.Remove(len - 1);
                            tagSize = e.Graphics.MeasureString(tag, _regularFont);
                            tagWidth = Convert.ToInt16(tagSize.Width);
                        }
                        tag = tag + "...";
                    }
                    try
                    {
                        e.Graphics.DrawRectangle(pen, recColumns);
                        e.Graphics.DrawString(tag, _regularFont, Brushes.Black, intlft_mar + 5, intTop_mar + 15);
                        e.Graphics.DrawString(message, _regularFont, Brushes.Black, intlft_mar + 155, intTop_mar + 15);
                        e.Graphics.DrawLine(pen, intlft_mar + 150, intTop_mar, intlft_mar + 150, intTop_mar + 15 + 15);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    intTop_mar += 15;
                    // Stops before the next row would cross the margin and returns the following
                    // index, so the next page resumes exactly there.
                    if (intTop_mar + 15 >= pageMargin) //sets the margin for the current page
                    {
                        pen.Dispose();
                        return labelIndex + 1;
                    }
                }
            }
            e.HasMorePages = false;
            pen.Dispose();
            return -1;
        }

        private void PrintDocumentQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            if (e != null)
            {
                _pageSettingsHolder = e.PageSettings;
            }
        }
    }
}
