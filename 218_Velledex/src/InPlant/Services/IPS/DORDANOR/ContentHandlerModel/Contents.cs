/*
 * Plain data classes: a list object wraps a collection of handled content entries, each described
 * only by strings.
 */
#region Namespaces

using Velledex.Dragon;
using System;
using System.Collections.Generic;
#endregion Namespaces

namespace Velledex.InPlant.Services.IPS.DORDANOR.ContentHandlerModel
{
    #region Public Classes
    /// <summary>
    /// Contents stays null until set, since nothing initializes it.
    /// </summary>
    public class DordanorHandledContentsList
    {   public List<DordanorHandledContent> Contents { get; set; }
    }

    public class DordanorHandledContent
    {   public string Id { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Held as a string, so no date format is parsed or checked here.
        /// </summary>
        public string CreationDate { get; set; }
    }
    #endregion Public Classes
}
