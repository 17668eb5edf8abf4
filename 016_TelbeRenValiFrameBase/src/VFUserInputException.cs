namespace TelbeRen.ValiFrame.Base
{
    /// <summary>
    /// Exception indicating an error was made in the user input.
    /// </summary>
    public class VFUserInputException : VFUserException
    {
        /// <summary>
        /// Initializes a new exception with just a message
        /// </summary>
        /// <param name="message">The user input error message.</param>
        public VFUserInputException(string message) : base(message)
        {
        }


        /// <summary>
        /// Initializes a new exception with a default message
        /// </summary>
        public VFUserInputException() : base("User Input Exception")
        {

        }

        /// <summary>
        /// Initializes a new exception with a message and an inner exception.
        /// </summary>
        /// <param name="message">The user input error message.</param>
        /// <param name="innerException">The inner exception, the exception thrown before.</param>
        public VFUserInputException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

    }

}
