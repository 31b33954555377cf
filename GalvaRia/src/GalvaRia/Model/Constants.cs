/*
 * Enumerations of result codes, online, application and login states, quit reasons, notification,
 * popover and prompt kinds, transfer actions and metric kinds. None of them declares explicit
 * values, so each member is numbered by its position from zero, and the first member is what
 * default() of that enum gives. A code from one enum has no meaning in another.
 */
namespace GalvaRia.Model
{
    /// <summary>
    /// Success is 0 and NoResult is 4; an integer outside 0 to 4 cast to this enum is not rejected
    /// and matches none of the named codes.
    /// </summary>
    public enum MilarenItemRequestReturnCode
    {
        Success,
        ErrOffline,
        ErrTimeout,
        ErrOther,
        NoResult
    }

    /// <summary>
    /// Order here differs from MilarenItemRequestReturnCode, with ErrTimeout last, so codes must not be
    /// converted by casting between these enums.
    /// </summary>
    public enum FolderChildrenReturnCode
    {
        Success,
        ErrOffline,
        ErrOther,
        ItemDeleted,
        ItemNotFound,
        /// <summary>
        /// ErrTimeout is 5 here but 2 in MilarenItemRequestReturnCode, so casting that 2 across
        /// would give ErrOther.
        /// </summary>
        ErrTimeout
    }

    /// <summary>
    /// Values run from Success at 0 to ErrFileProcessing at 8; adding a code anywhere but the end
    /// shifts every later number.
    /// </summary>
    public enum ShellReturnCode
    {
        Success,
        ErrOffline,
        ErrInvalidId,
        ErrTimeout,
        ErrBadName,
        ErrWebOnlyDocument,
        ErrOther,
        ErrAccessDeniedCloudOnly,
        ErrFileProcessing
    }

    public enum ThumbnailReturnCode
    {
        Success,
        ErrTimeout,
        ErrOther,
    }

    /// <summary>
    /// Offline is 0, so a field of this type that was never set reads as Offline; Idle and
    /// LoggedOut below are defaults in the same way.
    /// </summary>
    public enum OnlineStatus
    {
        Offline,
        Online
    }

    public enum ApplicationStatus
    {
        Idle,
        Busy
    }

    public enum LoginStatus
    {
        LoggedOut,
        LoggedIn
    }

    /// <summary>
    /// Quit is 0, so a reason left unset looks like a plain quit.
    /// </summary>
    public enum QuitReason
    {
        Quit,
        Logout,
        PreserveAndLogout,
        Restart,
        Update,
        Install,
        Uninstall
    }

    /// <summary>
    /// Members run from NewProblemItems at 0 to LoginComplete at 43; appending keeps earlier
    /// numbers, inserting shifts them.
    /// </summary>
    public enum NotificationType
    {
        NewProblemItems,
        NewUploadProblemItems,
        CannotConstructSharingURL,
        CannotConstructWebAppURL,
        ConflictResolved,
        LockUnlock,
        SessionStorageFailed,
        ShareLinkCompleted,
        ReadonlyFailure,
        FSOpenFolderFailed,
        CreateGartarixFailed,
        CreateGarvolorFailed,
        CannotOpenOffline,
        CannotOpenFolderOffline,
        GenericDownloadFailedReachedHDCap,
        SpecificDownloadFailedReachedHDCap,
        ForbiddenByAccessPolicy,
        CannotRetryProblemItemsOffline,
        CannotAccessInsufficientPermission,
        SearchInFolderFailed,
        UploadFailedTooLarge,
        UploadFailedQuotaExceeded,
        GSuiteRenameForbidden,
        RefreshCompleted,
        UnsupportedRenameForbidden,
        UncachedFilesInFolder,
        InformationBarrierPolicy,
        MarkForOfflineNotEnabled,
        MarkForOfflineNotEnabledMultiItem,
        LogsSent,
        SendToEvroRixInitiated,
        HideItemInProgress,
        HideItemCompleted,
        HideItemFailed,
        HideItemFailedContextMenu,
        UnhideItemFailed,
        ConflictWithHiddenItemResolved,
        HideItemFailedProblemItem,
        HideItemMultipleFailedProblemItems,
        CollaboratedSubfolderOwnershipChange,
        AskZalroTiaProblemItems,
        HideUnhideFeatureReminder,
        FSOpenFoldersFailedAggregate,
        LoginComplete
    }

    public enum PopoverNotificationType
    {
        Canvas,
        CanvasFollowUp,
        HideUnhide,
        Thumbnails,
        SendToSign,
        CoAuthOnboarding,
        CoAuthOnboardingFollowUp,
        Discoverability,
        CloudFiles,
        Share,
        AXCenterInWeb
    }

    /// <summary>
    /// Login is 0 and DebugPrompt, the last member, is 45.
    /// </summary>
    public enum PromptType
    {
        Login,
        ReadonlyEditRecovery,
        ReadonlyEditRecoveryFailureOpenFileHandle,
        ReadonlyMoveRecoveryFailureOpenFileHandle,
        ReadonlyRenameRecoveryFailureOpenFileHandle,
        ReadonlyMoveRecoveryFailureSourceParentDeleted,
        ForbiddenByAccessPolicyMoveRecoveryFailureOpenFileHandle,
        ForbiddenByAccessPolicyMoveRecoveryFailureSourceParentDeleted,
        LogoutTokenExpired,
        ResetPreserveContent,
        MountVolumeChangedPreserveUnsyncedContent,
        ResetNoPreserveContent,
        RestartingUpdateFailed,
        RestartingLogoutRebootRequired,
        UnauthorizedDevice,
        SessionStorageFailed,
        RunawayProcessPrompt,
        SyncCleanupFolderRenameFailed,
        LockFile,
        FileLockedByCollaborator,
        UnsyncedContentPreserved,
        UserIdChanged,
        UserIdAndLoginChanged,
        CoAuthOnboardingOnCloseFile,
        SendToEvroRixFailed,
        OpeningDefaultBrowserFailed,
        OpenWithAppFailed,
        LargeFolderDeleted,
        LargeFolderMoved,
        LargeFileUpload,
        CbfsDriverOnArmBasedDevice,
        CfToCbfsRollback,
        ExternalDriveAdminSettingDisabled,
        ItemMovedFromCollaboratedToPrivateFolder,
        ItemMovedToExternallyOwnedFolder,
        MoveAndChangeCollaborators,
        MoveAndTransferOwnership,
        HideUnhideMFOWarning,
        Share,
        ShareFailed,
        CfCleanupFailed,
        StaleOfficeFile,
        AxCenterUnsupported,
        ApiVersionBlockedUpdateReady,
        ApiVersionBlockedManualDownload,
        DebugPrompt
    }

    /// <summary>
    /// Error shares this enum with the two directions, so a value is either one direction or the
    /// error state, never a combination.
    /// </summary>
    public enum TransferAction
    {
        Uploading,
        Downloading,
        Error
    }

    public enum MetricType
    {
        Count,
        Time
    }
}
