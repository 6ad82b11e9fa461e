/*
 * Outcome of a social network operation. In the callers shown, success comes with a message and a
 * null error, and failure comes with a null message and the error text, if any.
 */
namespace Cynora.Social
{
    public class SocialResult : ISocialResult
    {
        public SocialResult(bool success, string message, string error)
        {
            this.Success = success;
            this.Message = message;
            this.Error = error;
        }

        #region ISocialResult implementation
        public bool Success { get; protected set; }
        public string Message { get; protected set; }
        public string Error { get; protected set; }
        #endregion
    }
}
