namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /// <summary>
    /// Provides an abstract class for creating framework specific response messages.
    /// </summary>
    public abstract class ResponseMessageContainer
    {
        /// <summary>
        /// Creates an instance of the Response Message class.
        /// </summary>
        protected ResponseMessageContainer(string code)
        {
            // The code is stored exactly as passed, so a null code stays null until Code is set.
            _code = code;
            // GetType() is the runtime type, so the default description is the name of the most
            // derived response class.
            _description = GetType().Name;
        }
        private string _code;
        /// <summary>
        /// Gets or sets the code associated with the Response Message.
        /// </summary>
        public virtual string Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }
        private string _description;
        /// <summary>
        /// Gets or sets the description associated with the Response Message.
        /// </summary>
        public virtual string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
    }
}
