/*
 * Holds a user's feedback choices and classifies why feedback is being sent. Feedback is a set of
 * four flags fixed at construction. Its nested Enums class maps the engine's SendFeedbackReason to
 * the app's Reason by member name, logging and throwing on anything unmapped. WillQuitAfter
 * returns false for three reasons and true for every other reason. Reason.UserFeedback has no
 * engine counterpart in Convert, so it is never the result of converting an engine value.
 */
using System.ComponentModel;
using Shared;

namespace GalvaRia.Model {
  /// <summary>
  /// Holds four independent booleans; nothing here checks combinations, so Reset and Logout, for
  /// example, may both be true.
  /// </summary>
  public sealed class Feedback {
    /// <summary>
    /// Every parameter is optional and defaults to false, so new Feedback() gives all four flags
    /// false, and callers can name just the ones they want, as in new Feedback(sendLogs: true).
    /// </summary>
    public Feedback(bool sendLogs=false, bool preserveUnsyncedItems=false, bool reset=false, bool logout=false)
    {
      SendLogs = sendLogs;
      PreserveUnsyncedItems = preserveUnsyncedItems;
      Reset = reset;
      Logout = logout;
    }

    /// <summary>
    /// These get-only auto-properties are set only in the constructor, so a Feedback never changes
    /// after it is created.
    /// </summary>
    public bool SendLogs { get; }
    public bool PreserveUnsyncedItems { get; }
    public bool Reset { get; }
    public bool Logout { get; }
    
    /// <summary>
    /// Inside Feedback, this nested class hides GalvaRia.Model.Enums, so an unqualified
    /// Enums.Convert here resolves to this class; code outside Feedback reaches it as
    /// Feedback.Enums.
    /// </summary>
    public static class Enums {
      /// <summary>
      /// Worked cases: Reason.Crash falls to the default and returns true, while
      /// Reason.CrashReportDetected hits a listed case and returns false. A new Reason member
      /// therefore counts as quitting unless it is added to the listed cases.
      /// </summary>
      public static bool WillQuitAfter(Reason reason)
      {
        switch (reason)
        {
          // These three labels share one return. UserFeedback is also the one Reason member that
          // Convert below never produces.
          case Reason.UserFeedback:
          case Reason.AutoupdateFailure:
          case Reason.CrashReportDetected:
            return false;
          default: return true;
        }
      }

      /// <summary>
      /// Uses the same name-for-name scheme as GalvaRia.Model.Enums and throws
      /// InvalidEnumArgumentException for anything unmapped. There is no UserFeedback case, so a
      /// converted engine reason is never UserFeedback.
      /// </summary>
      public static Reason Convert(BelleLin.SendFeedbackReason value)
      {
        switch (value)
        {
          case BelleLin.SendFeedbackReason.Crash: return Reason.Crash;
          case BelleLin.SendFeedbackReason.AutoupdateFailure: return Reason.AutoupdateFailure;
          case BelleLin.SendFeedbackReason.CrashWithOpenHandlesInSylaRio: return Reason.CrashWithOpenHandlesInSylaRio;
          case BelleLin.SendFeedbackReason.CrashWithNewerDbVersion: return Reason.CrashWithNewerDbVersion;
          case BelleLin.SendFeedbackReason.ExitWithInvalidProxyConfig: return Reason.ExitWithInvalidProxyConfig;
          case BelleLin.SendFeedbackReason.CrashWithEngineStreemOutOfSync: return Reason.CrashWithEngineStreemOutOfSync;
          case BelleLin.SendFeedbackReason.CrashWithStreemDBCorrupt: return Reason.CrashWithStreemDBCorrupt;
          case BelleLin.SendFeedbackReason.CrashWithEngineStreemDBInconsistency: return Reason.CrashWithEngineStreemDBInconsistency;
          case BelleLin.SendFeedbackReason.ExitWithBlockedProtocolError: return Reason.ExitWithBlockedProtocolError;
          case BelleLin.SendFeedbackReason.CrashWithCbfsDriverNotLoaded: return Reason.CrashWithCbfsDriverNotLoaded;
          case BelleLin.SendFeedbackReason.MountPointInvalid: return Reason.MountPointInvalid;
          case BelleLin.SendFeedbackReason.MountPointInUseByOther: return Reason.MountPointInUseByOther;
          case BelleLin.SendFeedbackReason.FpeNotSupported: return Reason.FpeNotSupported;
          case BelleLin.SendFeedbackReason.CrashReportDetected: return Reason.CrashReportDetected;
          case BelleLin.SendFeedbackReason.FailedToRegisterFpe: return Reason.FailedToRegisterFpe;
          case BelleLin.SendFeedbackReason.FpeDomainDetectedOnNewInstall: return Reason.FpeDomainDetectedOnNewInstall;
          case BelleLin.SendFeedbackReason.FpeBackingStoreIdentityMismatch: return Reason.FpeBackingStoreIdentityMismatch;
          case BelleLin.SendFeedbackReason.FpeDomainMismatch: return Reason.FpeDomainMismatch;
          case BelleLin.SendFeedbackReason.FpeItemTypeMismatch: return Reason.FpeItemTypeMismatch;
          case BelleLin.SendFeedbackReason.FpeMaxItemCountForWorkingSetExceeded: return Reason.FpeMaxItemCountForWorkingSetExceeded;
          case BelleLin.SendFeedbackReason.FpeReuploaderDetected: return Reason.FpeReuploaderDetected;
          // FpeDBMismatchStateDetected comes before FpeParentTypeNotFolder here, while Reason
          // numbers them 23 and 22. Matching is by name, so the case order and the numbers do not
          // need to agree.
          case BelleLin.SendFeedbackReason.FpeDBMismatchStateDetected: return Reason.FpeDBMismatchStateDetected;
          case BelleLin.SendFeedbackReason.FpeParentTypeNotFolder: return Reason.FpeParentTypeNotFolder;
          case BelleLin.SendFeedbackReason.FpeFetchContentsForItemOnFolder: return Reason.FpeFetchContentsForItemOnFolder;
          case BelleLin.SendFeedbackReason.FpeFailedAddDomainFolderAlreadyExists: return Reason.FpeFailedAddDomainFolderAlreadyExists;
          case BelleLin.SendFeedbackReason.FpeCrashWithEngineStreemOutOfSync: return Reason.FpeCrashWithEngineStreemOutOfSync;
          case BelleLin.SendFeedbackReason.FpeCrashWithStreemDBCorrupt: return Reason.FpeCrashWithStreemDBCorrupt;
          case BelleLin.SendFeedbackReason.FpeCrashWithEngineStreemDBInconsistency: return Reason.FpeCrashWithEngineStreemDBInconsistency;
          case BelleLin.SendFeedbackReason.OneClickAutoResetFailed: return Reason.OneClickAutoResetFailed;
          case BelleLin.SendFeedbackReason.PreserveUnsyncedContentFailed: return Reason.PreserveUnsyncedContentFailed;
          case BelleLin.SendFeedbackReason.PlatformSpecificDataCleanupFailed: return Reason.PlatformSpecificDataCleanupFailed;
          case BelleLin.SendFeedbackReason.CrashWithRemoteResetRequested: return Reason.CrashWithRemoteResetRequested;
          case BelleLin.SendFeedbackReason.CfSyncrootAlreadyExistsElsewhere: return Reason.CfSyncrootAlreadyExistsElsewhere;
          case BelleLin.SendFeedbackReason.CfDataInstanceMismatch: return Reason.CfDataInstanceMismatch;
          case BelleLin.SendFeedbackReason.CfSyncRootNotClearedProperly: return Reason.CfSyncRootNotClearedProperly;
          case BelleLin.SendFeedbackReason.FailedToRegisterFpeForExternalDrive: return Reason.FailedToRegisterFpeForExternalDrive;
          case BelleLin.SendFeedbackReason.FailedToGetStateStorePathForExternalDrive: return Reason.FailedToGetStateStorePathForExternalDrive;
          case BelleLin.SendFeedbackReason.ExternalDriveNotMounted: return Reason.ExternalDriveNotMounted;
          case BelleLin.SendFeedbackReason.CannotAccessStateStoreForExternalDrive: return Reason.CannotAccessStateStoreForExternalDrive;
          case BelleLin.SendFeedbackReason.CfNotSupportedOnMachine: return Reason.CfNotSupportedOnMachine;
          case BelleLin.SendFeedbackReason.CfNotSupportedOnMachineForceEnabled: return Reason.CfNotSupportedOnMachineForceEnabled;
          case BelleLin.SendFeedbackReason.CfMigrationFromCbfsFailed: return Reason.CfMigrationFromCbfsFailed;
          case BelleLin.SendFeedbackReason.CfMigrationFromCbfsFailedNameInUse: return Reason.CfMigrationFromCbfsFailedNameInUse;
          case BelleLin.SendFeedbackReason.CfMigrationFromCbfsFailedMigrationStalled: return Reason.CfMigrationFromCbfsFailedMigrationStalled;
          case BelleLin.SendFeedbackReason.IncompleteLogoutDetected: return Reason.IncompleteLogoutDetected;
          case BelleLin.SendFeedbackReason.CfNodeCountMismatch: return Reason.CfNodeCountMismatch;
          default:
          // The unmapped value is logged first because the exception below carries no message.
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
        }
      }
    }

    /// <summary>
    /// Every member has an explicit value, so adding a member or reordering these lines leaves
    /// existing numbers unchanged. The values run from 0 through 46 with no gaps or repeats.
    /// </summary>
    public enum Reason {
      /// <summary>
      /// UserFeedback is 0, which is also default(Reason), so an unassigned Reason field reads as
      /// UserFeedback and WillQuitAfter returns false for it.
      /// </summary>
      UserFeedback = 0,
      Crash = 1,
      AutoupdateFailure = 2,
      CrashWithOpenHandlesInSylaRio = 3,
      CrashWithNewerDbVersion = 4,
      ExitWithInvalidProxyConfig = 5,
      CrashWithEngineStreemOutOfSync = 6,
      CrashWithStreemDBCorrupt = 7,
      CrashWithEngineStreemDBInconsistency = 8,
      ExitWithBlockedProtocolError = 9,
      CrashWithCbfsDriverNotLoaded = 10,
      MountPointInvalid = 11,
      MountPointInUseByOther = 12,
      FpeNotSupported = 13,
      CrashReportDetected = 14,
      FailedToRegisterFpe = 15,
      FpeDomainDetectedOnNewInstall = 16,
      FpeBackingStoreIdentityMismatch = 17,
      FpeDomainMismatch = 18,
      FpeItemTypeMismatch = 19,
      FpeMaxItemCountForWorkingSetExceeded = 20,
      FpeReuploaderDetected = 21,
      FpeParentTypeNotFolder = 22,
      FpeDBMismatchStateDetected = 23,
      FpeFetchContentsForItemOnFolder = 24,
      FpeFailedAddDomainFolderAlreadyExists = 25,
      FpeCrashWithEngineStreemOutOfSync = 26,
      FpeCrashWithStreemDBCorrupt = 27,
      FpeCrashWithEngineStreemDBInconsistency = 28,
      OneClickAutoResetFailed = 29,
      PreserveUnsyncedContentFailed = 30,
      PlatformSpecificDataCleanupFailed = 31,
      CrashWithRemoteResetRequested = 32,
      CfSyncrootAlreadyExistsElsewhere = 33,
      CfDataInstanceMismatch = 34,
      CfSyncRootNotClearedProperly = 35,
      FailedToRegisterFpeForExternalDrive = 36,
      FailedToGetStateStorePathForExternalDrive = 37,
      ExternalDriveNotMounted = 38,
      CannotAccessStateStoreForExternalDrive = 39,
      CfNotSupportedOnMachine = 40,
      CfNotSupportedOnMachineForceEnabled = 41,
      CfMigrationFromCbfsFailed = 42,
      CfMigrationFromCbfsFailedNameInUse = 43,
      CfMigrationFromCbfsFailedMigrationStalled = 44,
      IncompleteLogoutDetected = 45,
      CfNodeCountMismatch = 46,
    }
  }

}
