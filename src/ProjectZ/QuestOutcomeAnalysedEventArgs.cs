/*
 * Declares event arguments built from a success flag and a failure reason.
 */
using System;

namespace Cynora.ProjectZ
{
    public class QuestOutcomeAnalysedEventArgs : EventArgs
    {
        public QuestOutcomeAnalysedEventArgs (bool success, FailureReason reason)
        {
            
        }
    }
}
