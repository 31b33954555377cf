/*
 * Wraps a feedback-send status reported by the engine: the status code, a progress value and a
 * file path. The nested Enums.Convert maps the engine's BelleLin.SendFeedbackStatus values one to
 * one onto the local Status enum.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using BelleLin;
using Shared;

namespace GalvaRia.Model
{
    public sealed class FeedbackStatus
    {
        /// <summary>
        /// The only constructor overwrites the ErrOther and empty-string initializers, so passing a
        /// null filePath leaves FilePath null.
        /// </summary>
        public FeedbackStatus.Status StatusCode { get; } = GalvaRia.Model.FeedbackStatus.Status.ErrOther;
        public string FilePath { get; } = String.Empty;

        public FeedbackStatus(FeedbackStatus.Status statusCode, int progress, string filePath)
        {
            StatusCode = statusCode;
            Progress = progress;
            FilePath = filePath;
        }

        public int Progress { get; }

        public static class Enums
        {
            /// <summary>
            /// Each known engine value maps to the member with the same name minus its k prefix.
            /// Any other value is logged and throws InvalidEnumArgumentException instead of falling
            /// back to ErrOther.
            /// </summary>
            public static GalvaRia.Model.FeedbackStatus.Status Convert(BelleLin.SendFeedbackStatus value)
            {
                switch(value)
                {
                    case BelleLin.SendFeedbackStatus.kCompressing: return GalvaRia.Model.FeedbackStatus.Status.Compressing;
                    case BelleLin.SendFeedbackStatus.kSending: return GalvaRia.Model.FeedbackStatus.Status.Sending;
                    case BelleLin.SendFeedbackStatus.kComplete: return GalvaRia.Model.FeedbackStatus.Status.Complete;
                    case BelleLin.SendFeedbackStatus.kErrOffline: return GalvaRia.Model.FeedbackStatus.Status.ErrOffline;
                    case BelleLin.SendFeedbackStatus.kErrOther: return GalvaRia.Model.FeedbackStatus.Status.ErrOther;
                    default:
                        Logger.Error($"Bad enum - value: {value}");
                        throw new InvalidEnumArgumentException();
                }
            }
        }

        /// <summary>
        /// Convert matches these members by name, not by number.
        /// </summary>
        public enum Status 
        {
            Compressing,
            Sending,
            Complete,
            ErrOffline,
            ErrOther,
        }
    }
}
