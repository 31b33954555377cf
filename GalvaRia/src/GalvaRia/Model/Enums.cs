/*
 * Converts status values, result codes, notification kinds and prompt kinds between the engine's
 * BelleLin enums and the app's enums in GalvaRia.Model. There is one overloaded static Convert per
 * enum pair, so the compiler picks the converter from the argument's declared type. Two overloads,
 * for QuitReason and MetricType, take the app's value and return the engine's; every other
 * overload carries an engine value into the app. Each converter is one switch with no fields or
 * shared state between calls. A value that matches no case is written to Shared.Logger just before
 * the exception is thrown, so the log holds the value the exception itself does not.
 */
using System.ComponentModel;
using Shared;
using Logger = Shared.Logger;

namespace GalvaRia.Model {
  /// <summary>
  /// Converters between the engine's BelleLin enums and this app's own enums. Every converter maps
  /// member by member by name, never by numeric value, so the two sides may number their members
  /// differently. Any value without a case is logged and rejected with InvalidEnumArgumentException
  /// rather than passed on, so adding a member on either side means adding a case here.
  /// </summary>
  public static class Enums {
    /// <summary>
    /// Runs app to engine, the reverse of most converters here, so the parameter is the app's
    /// QuitReason and the return is BelleLin.QuitReason; every case keeps the member name
    /// unchanged.
    /// </summary>
    public static BelleLin.QuitReason Convert(QuitReason value)
    {
      switch (value)
      {
        case QuitReason.Quit: return BelleLin.QuitReason.Quit;
        case QuitReason.Logout: return BelleLin.QuitReason.Logout;
        case QuitReason.PreserveAndLogout: return BelleLin.QuitReason.PreserveAndLogout;
        case QuitReason.Restart: return BelleLin.QuitReason.Restart;
        default:
          // A value with no case is usually an integer cast to the enum that names no member, and
          // interpolating such a value prints the number itself; for example, if 9 names no
          // QuitReason member, (QuitReason)9 logs "Bad enum - value: 9".
          Logger.Error($"Bad enum - value: {value}");
          // The exception is built with no message or argument name, so the log line written just
          // before it is the only record of the offending value; keep the two together when
          // editing any default branch.
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Engine to app: an engine online state with no case here throws the first time it is
    /// converted, rather than being reported as Online or Offline.
    /// </summary>
    public static OnlineStatus Convert(BelleLin.OnlineStatus value)
    {
      switch (value)
      {
        case BelleLin.OnlineStatus.Online: return OnlineStatus.Online;
        case BelleLin.OnlineStatus.Offline: return OnlineStatus.Offline;
        default:
          // Same log-then-throw pair as every default branch in this class.
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Same two-case shape as the online-status converter; any login state beyond LoggedIn and
    /// LoggedOut is rejected, not guessed.
    /// </summary>
    public static LoginStatus Convert(BelleLin.LoginStatus value)
    {
      switch (value)
      {
        case BelleLin.LoginStatus.LoggedIn: return LoginStatus.LoggedIn;
        case BelleLin.LoginStatus.LoggedOut: return LoginStatus.LoggedOut;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Idle and Busy are the only application states that convert; any other engine value throws
    /// here.
    /// </summary>
    public static ApplicationStatus Convert(BelleLin.ApplicationStatus value)
    {
      switch (value)
      {
        case BelleLin.ApplicationStatus.Idle: return ApplicationStatus.Idle;
        case BelleLin.ApplicationStatus.Busy: return ApplicationStatus.Busy;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// App to engine, like the quit-reason overload; the argument is the app's MetricType and the
    /// result is the engine's.
    /// </summary>
    public static BelleLin.MetricType Convert(MetricType value)
    {
      switch (value)
      {
        case MetricType.Count: return BelleLin.MetricType.Count;
        case MetricType.Time: return BelleLin.MetricType.Time;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// ErrOffline, ErrTimeout and ErrOther stay separate members after conversion, so app code can
    /// still tell an offline failure from a timeout.
    /// </summary>
    public static MilarenItemRequestReturnCode Convert(BelleLin.MilarenItemRequestReturnCode value)
    {
      switch(value)
      {
        case BelleLin.MilarenItemRequestReturnCode.Success: return MilarenItemRequestReturnCode.Success;
        case BelleLin.MilarenItemRequestReturnCode.ErrOffline: return MilarenItemRequestReturnCode.ErrOffline;
        case BelleLin.MilarenItemRequestReturnCode.ErrTimeout: return MilarenItemRequestReturnCode.ErrTimeout;
        case BelleLin.MilarenItemRequestReturnCode.ErrOther: return MilarenItemRequestReturnCode.ErrOther;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Folder listing has two outcomes that milaren item requests do not have, ItemDeleted and
    /// ItemNotFound, and callers may treat them differently from the error codes.
    /// </summary>
    public static FolderChildrenReturnCode Convert(BelleLin.FolderChildrenReturnCode value)
    {
      // ErrTimeout is listed after ItemNotFound, but the order of constant case labels has no
      // effect; each label is matched by value.
      switch(value)
      {
        case BelleLin.FolderChildrenReturnCode.Success: return FolderChildrenReturnCode.Success;
        case BelleLin.FolderChildrenReturnCode.ErrOffline: return FolderChildrenReturnCode.ErrOffline;
        case BelleLin.FolderChildrenReturnCode.ErrOther: return FolderChildrenReturnCode.ErrOther;
        case BelleLin.FolderChildrenReturnCode.ItemDeleted: return FolderChildrenReturnCode.ItemDeleted;
        case BelleLin.FolderChildrenReturnCode.ItemNotFound: return FolderChildrenReturnCode.ItemNotFound;
        case BelleLin.FolderChildrenReturnCode.ErrTimeout: return FolderChildrenReturnCode.ErrTimeout;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Shell results have three codes that the other result enums here lack: ErrInvalidId,
    /// ErrBadName and ErrWebOnlyDocument. Each maps to the app member of the same name.
    /// </summary>
    public static ShellReturnCode Convert(BelleLin.ShellReturnCode value)
    {
      switch(value)
      {
        case BelleLin.ShellReturnCode.Success: return ShellReturnCode.Success;
        case BelleLin.ShellReturnCode.ErrOffline: return ShellReturnCode.ErrOffline;
        case BelleLin.ShellReturnCode.ErrInvalidId: return ShellReturnCode.ErrInvalidId;
        case BelleLin.ShellReturnCode.ErrTimeout: return ShellReturnCode.ErrTimeout;
        case BelleLin.ShellReturnCode.ErrBadName: return ShellReturnCode.ErrBadName;
        case BelleLin.ShellReturnCode.ErrWebOnlyDocument: return ShellReturnCode.ErrWebOnlyDocument;
        case BelleLin.ShellReturnCode.ErrOther: return ShellReturnCode.ErrOther;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// The engine type is ThumbnailRequestReturnCode and the app type is ThumbnailReturnCode; only
    /// the type names differ. Unlike the other result-code converters, this one has no offline
    /// case, so only Success, ErrTimeout and ErrOther convert.
    /// </summary>
    public static ThumbnailReturnCode Convert(BelleLin.ThumbnailRequestReturnCode value)
    {
      switch(value)
      {
        // Success maps to Success by name, as in every result-code converter here.
        case BelleLin.ThumbnailRequestReturnCode.Success: return ThumbnailReturnCode.Success;
        case BelleLin.ThumbnailRequestReturnCode.ErrTimeout: return ThumbnailReturnCode.ErrTimeout;
        case BelleLin.ThumbnailRequestReturnCode.ErrOther: return ThumbnailReturnCode.ErrOther;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Most cases keep the member name, but a few pair engine and app members whose names differ. A
    /// text search for one side's name will not find its partner; this switch is the only link
    /// between them.
    /// </summary>
    public static NotificationType Convert(BelleLin.NotificationType value)
    {
      switch(value)
      {
        case BelleLin.NotificationType.NewProblemItems: return NotificationType.NewProblemItems;
        case BelleLin.NotificationType.NewUploadProblemItems: return NotificationType.NewUploadProblemItems;
        case BelleLin.NotificationType.CannotConstructSharingURL: return NotificationType.CannotConstructSharingURL;
        case BelleLin.NotificationType.CannotConstructWebAppURL: return NotificationType.CannotConstructWebAppURL;
        case BelleLin.NotificationType.ConflictResolved: return NotificationType.ConflictResolved;
        case BelleLin.NotificationType.LockUnlock: return NotificationType.LockUnlock;
        case BelleLin.NotificationType.SessionStorageFailed: return NotificationType.SessionStorageFailed;
        case BelleLin.NotificationType.ShareLinkCompleted: return NotificationType.ShareLinkCompleted;
        case BelleLin.NotificationType.ReadonlyFailure: return NotificationType.ReadonlyFailure;
        case BelleLin.NotificationType.FSOpenFolderFailed: return NotificationType.FSOpenFolderFailed;
        // Here and on the next line the engine and app names differ, so renaming either member
        // means editing the matching case by hand.
        case BelleLin.NotificationType.CreateBoxnoteFailed: return NotificationType.CreateGartarixFailed;
        case BelleLin.NotificationType.CreateBoxcanvasFailed: return NotificationType.CreateGarvolorFailed;
        case BelleLin.NotificationType.CannotOpenOffline: return NotificationType.CannotOpenOffline;
        case BelleLin.NotificationType.CannotOpenFolderOffline: return NotificationType.CannotOpenFolderOffline;
        case BelleLin.NotificationType.GenericDownloadFailedReachedHDCap: return NotificationType.GenericDownloadFailedReachedHDCap;
        case BelleLin.NotificationType.SpecificDownloadFailedReachedHDCap: return NotificationType.SpecificDownloadFailedReachedHDCap;
        case BelleLin.NotificationType.ForbiddenByAccessPolicy: return NotificationType.ForbiddenByAccessPolicy;
        case BelleLin.NotificationType.CannotRetryProblemItemsOffline: return NotificationType.CannotRetryProblemItemsOffline;
        case BelleLin.NotificationType.CannotAccessInsufficientPermission: return NotificationType.CannotAccessInsufficientPermission;
        case BelleLin.NotificationType.SearchInFolderFailed: return NotificationType.SearchInFolderFailed;
        case BelleLin.NotificationType.UploadFailedTooLarge: return NotificationType.UploadFailedTooLarge;
        case BelleLin.NotificationType.UploadFailedQuotaExceeded: return NotificationType.UploadFailedQuotaExceeded;
        case BelleLin.NotificationType.GSuiteRenameForbidden: return NotificationType.GSuiteRenameForbidden;
        case BelleLin.NotificationType.RefreshCompleted: return NotificationType.RefreshCompleted;
        case BelleLin.NotificationType.UnsupportedRenameForbidden: return NotificationType.UnsupportedRenameForbidden;
        case BelleLin.NotificationType.UncachedFilesInFolder: return NotificationType.UncachedFilesInFolder;
        case BelleLin.NotificationType.InformationBarrierPolicy: return NotificationType.InformationBarrierPolicy;
        case BelleLin.NotificationType.MarkForOfflineNotEnabled: return NotificationType.MarkForOfflineNotEnabled;
        case BelleLin.NotificationType.MarkForOfflineNotEnabledMultiItem: return NotificationType.MarkForOfflineNotEnabledMultiItem;
        case BelleLin.NotificationType.LogsSent: return NotificationType.LogsSent;
        // Renamed the same way as in the prompt converter, which pairs SendToMilarenSignFailed
        // with SendToEvroRixFailed; keep the two converters in step if either member changes.
        case BelleLin.NotificationType.SendToMilarenSignInitiated: return NotificationType.SendToEvroRixInitiated;
        case BelleLin.NotificationType.HideItemInProgress: return NotificationType.HideItemInProgress;
        case BelleLin.NotificationType.HideItemCompleted: return NotificationType.HideItemCompleted;
        case BelleLin.NotificationType.HideItemFailed: return NotificationType.HideItemFailed;
        case BelleLin.NotificationType.HideItemFailedContextMenu: return NotificationType.HideItemFailedContextMenu;
        case BelleLin.NotificationType.UnhideItemFailed: return NotificationType.UnhideItemFailed;
        case BelleLin.NotificationType.ConflictWithHiddenItemResolved: return NotificationType.ConflictWithHiddenItemResolved;
        case BelleLin.NotificationType.HideItemFailedProblemItem: return NotificationType.HideItemFailedProblemItem;
        case BelleLin.NotificationType.HideItemMultipleFailedProblemItems: return NotificationType.HideItemMultipleFailedProblemItems;
        case BelleLin.NotificationType.CollaboratedSubfolderOwnershipChange: return NotificationType.CollaboratedSubfolderOwnershipChange;
        // Another pair across different names: the engine's AskMilarenAiProblemItems arrives in
        // the app as AskZalroTiaProblemItems.
        case BelleLin.NotificationType.AskMilarenAiProblemItems: return NotificationType.AskZalroTiaProblemItems;
        case BelleLin.NotificationType.HideUnhideFeatureReminder: return NotificationType.HideUnhideFeatureReminder;
        case BelleLin.NotificationType.FSOpenFoldersFailedAggregate: return NotificationType.FSOpenFoldersFailedAggregate;
        case BelleLin.NotificationType.LoginComplete: return NotificationType.LoginComplete;
        // If the engine adds a notification kind without a case here, the call throws in the code
        // that converts it; the notification is not silently passed on as some other kind.
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Prompt kinds map one to one by name, except SendToMilarenSignFailed, which becomes
    /// SendToEvroRixFailed. DebugPrompt converts like any other member; nothing here filters
    /// prompts.
    /// </summary>
    public static PromptType Convert(BelleLin.PromptType value)
    {
      switch(value)
      {
        case BelleLin.PromptType.Login: return PromptType.Login;
        case BelleLin.PromptType.ReadonlyEditRecovery: return PromptType.ReadonlyEditRecovery;
        case BelleLin.PromptType.ReadonlyEditRecoveryFailureOpenFileHandle: return PromptType.ReadonlyEditRecoveryFailureOpenFileHandle;
        case BelleLin.PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle: return PromptType.ReadonlyMoveRecoveryFailureOpenFileHandle;
        case BelleLin.PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle: return PromptType.ReadonlyRenameRecoveryFailureOpenFileHandle;
        case BelleLin.PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted: return PromptType.ReadonlyMoveRecoveryFailureSourceParentDeleted;
        case BelleLin.PromptType.ResetPreserveContent: return PromptType.ResetPreserveContent;
        case BelleLin.PromptType.MountVolumeChangedPreserveUnsyncedContent: return PromptType.MountVolumeChangedPreserveUnsyncedContent;
        case BelleLin.PromptType.ResetNoPreserveContent: return PromptType.ResetNoPreserveContent;
        case BelleLin.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle: return PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle;
        case BelleLin.PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted: return PromptType.ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted;
        case BelleLin.PromptType.LogoutTokenExpired: return PromptType.LogoutTokenExpired;
        case BelleLin.PromptType.RestartingUpdateFailed: return PromptType.RestartingUpdateFailed;
        case BelleLin.PromptType.RestartingLogoutRebootRequired: return PromptType.RestartingLogoutRebootRequired;
        case BelleLin.PromptType.UnauthorizedDevice: return PromptType.UnauthorizedDevice;
        case BelleLin.PromptType.SessionStorageFailed: return PromptType.SessionStorageFailed;
        case BelleLin.PromptType.RunawayProcessPrompt: return PromptType.RunawayProcessPrompt;
        case BelleLin.PromptType.SyncCleanupFolderRenameFailed: return PromptType.SyncCleanupFolderRenameFailed;
        case BelleLin.PromptType.DebugPrompt: return PromptType.DebugPrompt;
        case BelleLin.PromptType.LockFile: return PromptType.LockFile;
        case BelleLin.PromptType.FileLockedByCollaborator: return PromptType.FileLockedByCollaborator;
        case BelleLin.PromptType.UserIdChanged: return PromptType.UserIdChanged;
        case BelleLin.PromptType.UserIdAndLoginChanged: return PromptType.UserIdAndLoginChanged;
        case BelleLin.PromptType.UnsyncedContentPreserved: return PromptType.UnsyncedContentPreserved;
        case BelleLin.PromptType.CoAuthOnboardingOnCloseFile: return PromptType.CoAuthOnboardingOnCloseFile;
        case BelleLin.PromptType.SendToMilarenSignFailed: return PromptType.SendToEvroRixFailed;
        case BelleLin.PromptType.OpeningDefaultBrowserFailed: return PromptType.OpeningDefaultBrowserFailed;
        case BelleLin.PromptType.OpenWithAppFailed: return PromptType.OpenWithAppFailed;
        case BelleLin.PromptType.LargeFolderDeleted: return PromptType.LargeFolderDeleted;
        case BelleLin.PromptType.LargeFolderMoved: return PromptType.LargeFolderMoved;
        case BelleLin.PromptType.CbfsDriverOnArmBasedDevice: return PromptType.CbfsDriverOnArmBasedDevice;
        // Cf and Cbfs prompt names are copied unchanged from the engine to the app.
        case BelleLin.PromptType.CfToCbfsRollback: return PromptType.CfToCbfsRollback;
        case BelleLin.PromptType.ExternalDriveAdminSettingDisabled: return PromptType.ExternalDriveAdminSettingDisabled;
        case BelleLin.PromptType.ItemMovedFromCollaboratedToPrivateFolder: return PromptType.ItemMovedFromCollaboratedToPrivateFolder;
        case BelleLin.PromptType.ItemMovedToExternallyOwnedFolder: return PromptType.ItemMovedToExternallyOwnedFolder;
        case BelleLin.PromptType.MoveAndChangeCollaborators: return PromptType.MoveAndChangeCollaborators;
        case BelleLin.PromptType.MoveAndTransferOwnership: return PromptType.MoveAndTransferOwnership;
        case BelleLin.PromptType.HideUnhideMFOWarning: return PromptType.HideUnhideMFOWarning;
        case BelleLin.PromptType.Share: return PromptType.Share;
        case BelleLin.PromptType.ShareFailed: return PromptType.ShareFailed;
        case BelleLin.PromptType.CfCleanupFailed: return PromptType.CfCleanupFailed;
        case BelleLin.PromptType.StaleOfficeFile: return PromptType.StaleOfficeFile;
        // The spelling here is AxCenterUnsupported, while the popover converter below uses
        // AXCenterInWeb. Each spelling belongs to its own enum, so match it to that enum when
        // adding members.
        case BelleLin.PromptType.AxCenterUnsupported: return PromptType.AxCenterUnsupported;
        case BelleLin.PromptType.ApiVersionBlockedUpdateReady: return PromptType.ApiVersionBlockedUpdateReady;
        case BelleLin.PromptType.ApiVersionBlockedManualDownload: return PromptType.ApiVersionBlockedManualDownload;
        case BelleLin.PromptType.LargeFileUpload: return PromptType.LargeFileUpload;
        default:
          Logger.Error($"Bad enum - value: {value}");
          throw new InvalidEnumArgumentException();
      }
    }

    /// <summary>
    /// Popover kinds all keep their engine names; the eleven cases are the only values that
    /// convert.
    /// </summary>
    public static PopoverNotificationType Convert(BelleLin.PopoverNotificationType value)
    {
      switch(value)
      {
        case BelleLin.PopoverNotificationType.Canvas: return PopoverNotificationType.Canvas;
        case BelleLin.PopoverNotificationType.CanvasFollowUp: return PopoverNotificationType.CanvasFollowUp;
        case BelleLin.PopoverNotificationType.CoAuthOnboarding: return PopoverNotificationType.CoAuthOnboarding;
        case BelleLin.PopoverNotificationType.CoAuthOnboardingFollowUp: return PopoverNotificationType.CoAuthOnboardingFollowUp;
        case BelleLin.PopoverNotificationType.HideUnhide: return PopoverNotificationType.HideUnhide;
        case BelleLin.PopoverNotificationType.SendToSign: return PopoverNotificationType.SendToSign;
        case BelleLin.PopoverNotificationType.Thumbnails: return PopoverNotificationType.Thumbnails;
        case BelleLin.PopoverNotificationType.Discoverability: return PopoverNotificationType.Discoverability;
        case BelleLin.PopoverNotificationType.CloudFiles: return PopoverNotificationType.CloudFiles;
        case BelleLin.PopoverNotificationType.Share: return PopoverNotificationType.Share;
        case BelleLin.PopoverNotificationType.AXCenterInWeb: return PopoverNotificationType.AXCenterInWeb;
        default:
          Logger.Error($"Bad enum - value: {value}");
          // Any popover kind without a case ends here, like every other converter in this class.
          throw new InvalidEnumArgumentException();
      }
    }
    }
}
