/*
 * Holds a Thrift argument struct that carries one optional boolean, and the interface of
 * operations it serves. The struct tracks whether that boolean was ever assigned, in its Isset
 * flags. Write emits the field only when it was assigned, and Read assigns through the property so
 * the flag is set again on the receiving side. ISync declares the callable operations, and Iface
 * extends it without adding members.
 */
namespace BelleLin
{
    using Shared;
    using System;
    using System.Collections.Generic;

    public partial class UIToSync
    {
        public partial class setSkipShareDialogOnCopySharedLink_args : Thrift.Protocol.TBase
        {
            /// <summary>
            /// Defaults to false, but Write and ToString only use it when __isset.enabled is true.
            /// </summary>
            private bool _enabled;

            /// <summary>
            /// Public and mutable, so clearing enabled here drops the value from the output even
            /// though _enabled keeps it.
            /// </summary>
            public Isset __isset;

            public bool Enabled
            {
                get => _enabled;
                // The flag is set before storing, so an explicit false still counts as assigned
                // and gets serialized.
                set 
                {
                    __isset.enabled = true;
                    _enabled = value;
                }
            }

            /// <summary>
            /// Being a value type, every flag starts false until the matching property setter runs.
            /// </summary>
            [Serializable]
            public struct Isset
            {
                public bool enabled;
            }

            /// <summary>
            /// A new instance has nothing assigned, so Write emits just the stop marker until
            /// Enabled is set.
            /// </summary>
            public setSkipShareDialogOnCopySharedLink_args()
            {
            }


            /// <summary>
            /// Reads fields until the Stop marker. Only ID 1 with Bool type is accepted, and any
            /// other ID or wrong type is skipped rather than rejected.
            /// </summary>
            public void Read(Thrift.Protocol.TProtocol iprot)
            {
                // Paired with the decrement in finally, so the protocol's depth counter is
                // restored even when a read throws.
                iprot.IncrementRecursionDepth();
                try
                {
                    Thrift.Protocol.TField field;
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        field = iprot.ReadFieldBegin();
                        if (field.Type == Thrift.Protocol.TType.Stop)
                        { 
                            break;
                        }
                        switch (field.ID)
                        {
                            case 1:
                                if (field.Type == Thrift.Protocol.TType.Bool)
                                {
                                    // Assigning through the property marks the field as set, so a
                                    // read-then-write round trip keeps it.
                                    Enabled = iprot.ReadBool();
                                }
                                else
                                { 
                                    Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            default: 
                                Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                                break;
                        }
                        // Called for every field, including skipped ones, to keep the protocol
                        // positioned correctly.
                        iprot.ReadFieldEnd();
                    }
                    iprot.ReadStructEnd();
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            public void Write(Thrift.Protocol.TProtocol oprot)
            {
                // Same increment and finally pattern as Read, so the depth stays balanced if a
                // write fails.
                oprot.IncrementRecursionDepth();
                try
                {
                    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("setSkipShareDialogOnCopySharedLink_args");
                    oprot.WriteStructBegin(struc);
                    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
                    // Example: after Enabled = false, the output is field 1, type Bool, value
                    // false, then Stop. With Enabled never assigned, only Stop is written.
                    if (__isset.enabled)
                    { 
                        field.Name = "enabled";
                        field.Type = Thrift.Protocol.TType.Bool;
                        field.ID = 1;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteBool(Enabled);
                        oprot.WriteFieldEnd();
                    }
                    // Always written, because Read's loop ends only when it sees this marker.
                    oprot.WriteFieldStop();
                    oprot.WriteStructEnd();
                }
                finally
                {
                    oprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Yields "setSkipShareDialogOnCopySharedLink_args(Enabled: True)" when set, or
            /// "setSkipShareDialogOnCopySharedLink_args()" when unset, since Append(bool) prints
            /// True or False.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("setSkipShareDialogOnCopySharedLink_args(");
                bool __first = true;
                if (__isset.enabled)
                {
                    if (!__first) { __sb.Append(", "); }
                    __first = false;
                    __sb.Append("Enabled: ");
                    __sb.Append(Enabled);
                }
                __sb.Append(")");
                return __sb.ToString();
            }

        }

        /// <summary>
        /// Every implementer must provide each member. The boolean of
        /// setSkipShareDialogOnCopySharedLink matches field 1 of the argument struct above.
        /// </summary>
        public interface ISync
        {
            void uiReady(bool abort);

            void quit(QuitReason reason);

            int processId();

            NetworkActivityInfo networkActivity();

            TransferSnapshot fileTransfers();

            bool hasActiveOnDemandDownloads();

            bool hasOpenIWorkSessions();

            int search(string terms, ItemIdentifier folder, int maxResults);

            bool searchMore(int requestId, int maxResults);

            int getFolderChildren(ItemIdentifier folder);

            void writeHiddenStates(System.Collections.Generic.List<ItemIdentifier> itemsToHide, System.Collections.Generic.List<ItemIdentifier> newMixedItems, System.Collections.Generic.List<ItemIdentifier> itemsToUnhide);

            void writeHiddenStatesSyncNoMetrics(System.Collections.Generic.List<ItemIdentifier> itemsToHide, System.Collections.Generic.List<ItemIdentifier> newMixedItems, System.Collections.Generic.List<ItemIdentifier> itemsToUnhide);

            int recents();

            int sysPath(ItemIdentifier id);

            int thumbnail(ItemIdentifier id, int minSize);

            ItemInfoResult itemInfo(string sysPath);

            System.Collections.Generic.Dictionary<string, int> getHiddenStates(System.Collections.Generic.List<ItemIdentifier> itemIds);

            int openFiles();

            void showInWebApp(ItemIdentifier itemIdentifier, string itemName);

            void copySharedLink(ItemIdentifier itemIdentifier, string itemName);

            void copySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName);

            void launchShareDialog(ItemIdentifier itemIdentifier);

            void reportShareDialogFailure(ItemIdentifier itemIdentifier, ShareFailureReason failureReason, string action);

            void emailSharedLink(ItemIdentifier itemIdentifier, string emailData);

            void openWebApp();

            void handleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage);

            void sendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, System.Collections.Generic.Dictionary<string, string> keyValuePairs);

            System.Collections.Generic.List<ProblemItem> problemItems(bool includeDependencyFailures, bool localOnly);

            void sendFeedback(Feedback feedback);

            void sendFeedbackTransferClosed();

            void showPromptResponse(int requestId, PromptResponse response);

            void waitForConfiguredVolumeMountedResponse();

            bool fuseKextIsLoadable();

            bool startSyncCleanup();

            bool cleanSyncSupportFiles();

            string syncSysPath();

            void retryProblemItems();

            bool officeVersionSupportsCoAuth();

            CoAuthOnboardingSetupInfo runCoAuthoringAutoProvisioningScript();

            bool isCoAuthoringSetupCompleted();

            bool createCanvasFile();

            void noUIControlledPopoverFTUXWasShownAtStartup();

            void popoverClosed(PopoverNotificationType popoverNotificationType);


            void mountVolumeChanged(string volume_uuid, bool preserve_unsynced_content);

            string getWebappUrl();

            void openAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context);

            void volumeMountStateChanged(bool currently_mounted);

            AuthTokenInfo getAuthToken();

            KnownFolderSyncStatus getFolderSyncStatus();

            KnownFolderRedirectionResult setFolderSyncEnabled(bool enabled);

            bool getSkipShareDialogOnCopySharedLink();
            /// <summary>
            /// Its enabled parameter is the value carried as field ID 1 in
            /// setSkipShareDialogOnCopySharedLink_args.
            /// </summary>
            void setSkipShareDialogOnCopySharedLink(bool enabled);
        }

        /// <summary>
        /// Adds no members, so it is exactly ISync under another name.
        /// </summary>
        public interface Iface : ISync
        {
        }
    }
}
