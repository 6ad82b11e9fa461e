/*
 * Holds the success, failure, objective and killed-by-arrow texts for a mission. Instances come
 * only from the shared default or from BuildFinishMessage, which takes each text from the data
 * table and uses a default for any key that is missing.
 */
using System.Collections;

namespace Cynora.ProjectZ
{
    public class MissionFinishMessage
    {
        private const string DEFAULT_SUCCESS_MESSAGE = "Default Success Message";
        private const string DEFAULT_FAILURE_MESSAGE = "Default Failure Message";
        private const string DEFAULT_KILLED_BY_ARROW_MESSAGE = "You killed your fellow human";

        /// <summary>
        /// Private, so every instance comes from the default or the builder.
        /// </summary>
        private MissionFinishMessage(string successMessage, string failureMessage, string objectiveMessage, string killedByArrowMessage)
        {
            SuccessMessage = successMessage;
            FailureMessage = failureMessage;
            ObjectiveMessage = objectiveMessage;
            KilledByArrowMessage = killedByArrowMessage;
        }

        public static readonly MissionFinishMessage DefaultFinishMessage = new MissionFinishMessage(DEFAULT_SUCCESS_MESSAGE, DEFAULT_FAILURE_MESSAGE, string.Empty, DEFAULT_KILLED_BY_ARROW_MESSAGE);

        public static MissionFinishMessage BuildFinishMessage(Hashtable messageData)
        {
            // A key that is present with a non-string value yields null, not the default, because
            // "as string" is applied only after Contains succeeds.
            string successMessage = messageData.Contains("success") ? messageData["success"] as string : DEFAULT_SUCCESS_MESSAGE;
            string failureMessage = messageData.Contains("failure") ? messageData["failure"] as string : DEFAULT_FAILURE_MESSAGE;
            string objectiveMessage = messageData.Contains("objective") ? messageData["objective"] as string : string.Empty;
            string killedByArrowMessage = messageData.Contains("killedByArrow") ? messageData["killedByArrow"] as string : DEFAULT_KILLED_BY_ARROW_MESSAGE;

            return new MissionFinishMessage(successMessage, failureMessage, objectiveMessage, killedByArrowMessage);
        }

        public string SuccessMessage { get; private set; }

        public string FailureMessage { get; private set; }

        public string ObjectiveMessage { get; private set; }

        public string KilledByArrowMessage { get; private set; }
    }
}
