using System.ComponentModel;

namespace EvreRex.ToolBar
{
    /// <summary>
    /// Summary description for PropertyChangingEventArgs.
    /// </summary>
    public class PropertyChangingEventArgs: CancelEventArgs
    {
        /// <summary>
        /// Only the name is set at construction; OldValue and NewValue stay null until a caller
        /// assigns them.
        /// </summary>
        private string m_sPropertyName;
        private object m_oOldValue;
        private object m_oNewValue;
        
        /// <summary>
        /// Creates new PropertyChangingEventArgs
        /// </summary>
        /// <param name="sPropertyName">Property Name</param>
        public PropertyChangingEventArgs(string sPropertyName) : base(false)
        {
            // Cancel starts false, so a handler must set it to true to veto the change.
            m_sPropertyName = sPropertyName;
        }

        /// <summary>
        /// Gets or sets the property's name.
        /// </summary>
        public string PropertyName
        {
            get { return m_sPropertyName; }
            set { m_sPropertyName = value; }
        }

        /// <summary>
        /// Gets or sets the property's old value.
        /// </summary>
        public object OldValue
        {
            // Null when the caller never assigned it, so handlers cannot tell a null old value
            // from an unset one.
            get { return m_oOldValue; }
            set { m_oOldValue = value; }
        }

        /// <summary>
        /// Gets or sets the property's new value.
        /// </summary>
        public object NewValue
        {
            get { return m_oNewValue; }
            set { m_oNewValue = value; }
        }

    }
}
