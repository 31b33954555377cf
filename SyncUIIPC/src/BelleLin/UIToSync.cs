using System;
using System.Collections.Generic;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
// @generated

namespace BelleLin {
  public partial class UIToSync {
    public partial class Client : IDisposable, UIToSync.Iface, ISync {
      protected Thrift.Protocol.TProtocol iprot_;
      protected Thrift.Protocol.TProtocol oprot_;
      protected int seqid_;
      private bool _IsDisposed;
      public Client(Thrift.Protocol.TProtocol prot)
        : this(prot, prot)
      {
      }
      public Client(Thrift.Protocol.TProtocol iprot, Thrift.Protocol.TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }
      public Thrift.Protocol.TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      public Thrift.Protocol.TProtocol OutputProtocol
      {
        get { return oprot_; }
      }

      public void Dispose()
      {
        Dispose(true);
      }

      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed)
        {
          if (disposing)
          {
            if (iprot_ != null)
            {
              ((IDisposable)iprot_).Dispose();
            }
            if (oprot_ != null)
            {
              ((IDisposable)oprot_).Dispose();
            }
          }
        }
        _IsDisposed = true;
      }
      // void uiReady(bool abort)

      public void uiReady(bool abort)
      {
        send_uiReady(abort);
      }

      public void send_uiReady(bool abort)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("uiReady", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new uiReady_args();
        args.Abort = abort;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void quit(QuitReason reason)

      public void quit(QuitReason reason)
      {
        send_quit(reason);
      }

      public void send_quit(QuitReason reason)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("quit", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new quit_args();
        args.Reason = reason;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // int processId()

      public int processId()
      {
        send_processId();
        return recv_processId();
      }

      public void send_processId()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("processId", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new processId_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_processId()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new processId_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "processId failed: unknown result");
      }
      // NetworkActivityInfo networkActivity()

      public NetworkActivityInfo networkActivity()
      {
        send_networkActivity();
        return recv_networkActivity();
      }

      public void send_networkActivity()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("networkActivity", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new networkActivity_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public NetworkActivityInfo recv_networkActivity()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new networkActivity_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "networkActivity failed: unknown result");
      }
      // TransferSnapshot fileTransfers()

      public TransferSnapshot fileTransfers()
      {
        send_fileTransfers();
        return recv_fileTransfers();
      }

      public void send_fileTransfers()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("fileTransfers", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new fileTransfers_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public TransferSnapshot recv_fileTransfers()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new fileTransfers_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "fileTransfers failed: unknown result");
      }
      // bool hasActiveOnDemandDownloads()

      public bool hasActiveOnDemandDownloads()
      {
        send_hasActiveOnDemandDownloads();
        return recv_hasActiveOnDemandDownloads();
      }

      public void send_hasActiveOnDemandDownloads()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("hasActiveOnDemandDownloads", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new hasActiveOnDemandDownloads_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_hasActiveOnDemandDownloads()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new hasActiveOnDemandDownloads_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "hasActiveOnDemandDownloads failed: unknown result");
      }
      // bool hasOpenIWorkSessions()

      public bool hasOpenIWorkSessions()
      {
        send_hasOpenIWorkSessions();
        return recv_hasOpenIWorkSessions();
      }

      public void send_hasOpenIWorkSessions()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("hasOpenIWorkSessions", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new hasOpenIWorkSessions_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_hasOpenIWorkSessions()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new hasOpenIWorkSessions_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "hasOpenIWorkSessions failed: unknown result");
      }
      // int search(string terms, ItemIdentifier folder, int maxResults)

      public int search(string terms, ItemIdentifier folder, int maxResults)
      {
        send_search(terms, folder, maxResults);
        return recv_search();
      }

      public void send_search(string terms, ItemIdentifier folder, int maxResults)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("search", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new search_args();
        args.Terms = terms;
        args.Folder = folder;
        args.MaxResults = maxResults;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_search()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new search_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "search failed: unknown result");
      }
      // bool searchMore(int requestId, int maxResults)

      public bool searchMore(int requestId, int maxResults)
      {
        send_searchMore(requestId, maxResults);
        return recv_searchMore();
      }

      public void send_searchMore(int requestId, int maxResults)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("searchMore", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new searchMore_args();
        args.RequestId = requestId;
        args.MaxResults = maxResults;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_searchMore()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new searchMore_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "searchMore failed: unknown result");
      }
      // int getFolderChildren(ItemIdentifier folder)

      public int getFolderChildren(ItemIdentifier folder)
      {
        send_getFolderChildren(folder);
        return recv_getFolderChildren();
      }

      public void send_getFolderChildren(ItemIdentifier folder)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getFolderChildren", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getFolderChildren_args();
        args.Folder = folder;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_getFolderChildren()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getFolderChildren_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getFolderChildren failed: unknown result");
      }
      // void writeHiddenStates(list<ItemIdentifier> itemsToHide, list<ItemIdentifier> newMixedItems, list<ItemIdentifier> itemsToUnhide)

      public void writeHiddenStates(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide)
      {
        send_writeHiddenStates(itemsToHide, newMixedItems, itemsToUnhide);
      }

      public void send_writeHiddenStates(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("writeHiddenStates", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new writeHiddenStates_args();
        args.ItemsToHide = itemsToHide;
        args.NewMixedItems = newMixedItems;
        args.ItemsToUnhide = itemsToUnhide;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void writeHiddenStatesSyncNoMetrics(list<ItemIdentifier> itemsToHide, list<ItemIdentifier> newMixedItems, list<ItemIdentifier> itemsToUnhide)

      public void writeHiddenStatesSyncNoMetrics(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide)
      {
        send_writeHiddenStatesSyncNoMetrics(itemsToHide, newMixedItems, itemsToUnhide);
        recv_writeHiddenStatesSyncNoMetrics();
      }

      public void send_writeHiddenStatesSyncNoMetrics(List<ItemIdentifier> itemsToHide, List<ItemIdentifier> newMixedItems, List<ItemIdentifier> itemsToUnhide)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("writeHiddenStatesSyncNoMetrics", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new writeHiddenStatesSyncNoMetrics_args();
        args.ItemsToHide = itemsToHide;
        args.NewMixedItems = newMixedItems;
        args.ItemsToUnhide = itemsToUnhide;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public void recv_writeHiddenStatesSyncNoMetrics()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new writeHiddenStatesSyncNoMetrics_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        return;
      }
      // int recents()

      public int recents()
      {
        send_recents();
        return recv_recents();
      }

      public void send_recents()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("recents", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new recents_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_recents()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new recents_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "recents failed: unknown result");
      }
      // int sysPath(ItemIdentifier id)

      public int sysPath(ItemIdentifier id)
      {
        send_sysPath(id);
        return recv_sysPath();
      }

      public void send_sysPath(ItemIdentifier id)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("sysPath", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new sysPath_args();
        args.Id = id;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_sysPath()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new sysPath_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "sysPath failed: unknown result");
      }
      // int thumbnail(ItemIdentifier id, int minSize)

      public int thumbnail(ItemIdentifier id, int minSize)
      {
        send_thumbnail(id, minSize);
        return recv_thumbnail();
      }

      public void send_thumbnail(ItemIdentifier id, int minSize)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("thumbnail", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new thumbnail_args();
        args.Id = id;
        args.MinSize = minSize;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_thumbnail()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new thumbnail_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "thumbnail failed: unknown result");
      }
      // ItemInfoResult itemInfo(string sysPath)

      public ItemInfoResult itemInfo(string sysPath)
      {
        send_itemInfo(sysPath);
        return recv_itemInfo();
      }

      public void send_itemInfo(string sysPath)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("itemInfo", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new itemInfo_args();
        args.SysPath = sysPath;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public ItemInfoResult recv_itemInfo()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new itemInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "itemInfo failed: unknown result");
      }
      // map<string, int> getHiddenStates(list<ItemIdentifier> itemIds)

      public Dictionary<string, int> getHiddenStates(List<ItemIdentifier> itemIds)
      {
        send_getHiddenStates(itemIds);
        return recv_getHiddenStates();
      }

      public void send_getHiddenStates(List<ItemIdentifier> itemIds)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getHiddenStates", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getHiddenStates_args();
        args.ItemIds = itemIds;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public Dictionary<string, int> recv_getHiddenStates()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getHiddenStates_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getHiddenStates failed: unknown result");
      }
      // int openFiles()

      public int openFiles()
      {
        send_openFiles();
        return recv_openFiles();
      }

      public void send_openFiles()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("openFiles", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new openFiles_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public int recv_openFiles()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new openFiles_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "openFiles failed: unknown result");
      }
      // void showInWebApp(ItemIdentifier itemIdentifier, string itemName)

      public void showInWebApp(ItemIdentifier itemIdentifier, string itemName)
      {
        send_showInWebApp(itemIdentifier, itemName);
      }

      public void send_showInWebApp(ItemIdentifier itemIdentifier, string itemName)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("showInWebApp", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new showInWebApp_args();
        args.ItemIdentifier = itemIdentifier;
        args.ItemName = itemName;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void copySharedLink(ItemIdentifier itemIdentifier, string itemName)

      public void copySharedLink(ItemIdentifier itemIdentifier, string itemName)
      {
        send_copySharedLink(itemIdentifier, itemName);
      }

      public void send_copySharedLink(ItemIdentifier itemIdentifier, string itemName)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("copySharedLink", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new copySharedLink_args();
        args.ItemIdentifier = itemIdentifier;
        args.ItemName = itemName;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void copySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName)

      public void copySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName)
      {
        send_copySharedLinkForItemsAccessibleViaSharedLinkOnly(sharedLink, itemName);
      }

      public void send_copySharedLinkForItemsAccessibleViaSharedLinkOnly(string sharedLink, string itemName)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("copySharedLinkForItemsAccessibleViaSharedLinkOnly", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new copySharedLinkForItemsAccessibleViaSharedLinkOnly_args();
        args.SharedLink = sharedLink;
        args.ItemName = itemName;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void launchShareDialog(ItemIdentifier itemIdentifier)

      public void launchShareDialog(ItemIdentifier itemIdentifier)
      {
        send_launchShareDialog(itemIdentifier);
      }

      public void send_launchShareDialog(ItemIdentifier itemIdentifier)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("launchShareDialog", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new launchShareDialog_args();
        args.ItemIdentifier = itemIdentifier;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void reportShareDialogFailure(ItemIdentifier itemIdentifier, ShareFailureReason failureReason, string action)

      public void reportShareDialogFailure(ItemIdentifier itemIdentifier, ShareFailureReason failureReason, string action)
      {
        send_reportShareDialogFailure(itemIdentifier, failureReason, action);
      }

      public void send_reportShareDialogFailure(ItemIdentifier itemIdentifier, ShareFailureReason failureReason, string action)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("reportShareDialogFailure", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new reportShareDialogFailure_args();
        args.ItemIdentifier = itemIdentifier;
        args.FailureReason = failureReason;
        args.Action = action;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void emailSharedLink(ItemIdentifier itemIdentifier, string emailData)

      public void emailSharedLink(ItemIdentifier itemIdentifier, string emailData)
      {
        send_emailSharedLink(itemIdentifier, emailData);
      }

      public void send_emailSharedLink(ItemIdentifier itemIdentifier, string emailData)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("emailSharedLink", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new emailSharedLink_args();
        args.ItemIdentifier = itemIdentifier;
        args.EmailData = emailData;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void openWebApp()

      public void openWebApp()
      {
        send_openWebApp();
      }

      public void send_openWebApp()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("openWebApp", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new openWebApp_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void handleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage)

      public void handleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage)
      {
        send_handleOpeningUrlFailure(actionType, exceptionMessage);
      }

      public void send_handleOpeningUrlFailure(OpenUrlActionType actionType, string exceptionMessage)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("handleOpeningUrlFailure", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new handleOpeningUrlFailure_args();
        args.ActionType = actionType;
        args.ExceptionMessage = exceptionMessage;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void sendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, map<string,string> keyValuePairs)

      public void sendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, Dictionary<string, string> keyValuePairs)
      {
        send_sendMetric(moduleName, metricName, metricType, metricValue, keyValuePairs);
      }

      public void send_sendMetric(string moduleName, string metricName, MetricType metricType, long metricValue, Dictionary<string, string> keyValuePairs)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("sendMetric", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new sendMetric_args();
        args.ModuleName = moduleName;
        args.MetricName = metricName;
        args.MetricType = metricType;
        args.MetricValue = metricValue;
        args.KeyValuePairs = keyValuePairs;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // list<ProblemItem> problemItems(bool includeDependencyFailures, bool localOnly)

      public List<ProblemItem> problemItems(bool includeDependencyFailures, bool localOnly)
      {
        send_problemItems(includeDependencyFailures, localOnly);
        return recv_problemItems();
      }

      public void send_problemItems(bool includeDependencyFailures, bool localOnly)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("problemItems", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new problemItems_args();
        args.IncludeDependencyFailures = includeDependencyFailures;
        args.LocalOnly = localOnly;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public List<ProblemItem> recv_problemItems()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new problemItems_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "problemItems failed: unknown result");
      }
      // void sendFeedback(Feedback feedback)

      public void sendFeedback(Feedback feedback)
      {
        send_sendFeedback(feedback);
      }

      public void send_sendFeedback(Feedback feedback)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("sendFeedback", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new sendFeedback_args();
        args.Feedback = feedback;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void sendFeedbackTransferClosed()

      public void sendFeedbackTransferClosed()
      {
        send_sendFeedbackTransferClosed();
      }

      public void send_sendFeedbackTransferClosed()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("sendFeedbackTransferClosed", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new sendFeedbackTransferClosed_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void showPromptResponse(int requestId, PromptResponse response)

      public void showPromptResponse(int requestId, PromptResponse response)
      {
        send_showPromptResponse(requestId, response);
      }

      public void send_showPromptResponse(int requestId, PromptResponse response)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("showPromptResponse", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new showPromptResponse_args();
        args.RequestId = requestId;
        args.Response = response;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void waitForConfiguredVolumeMountedResponse()

      public void waitForConfiguredVolumeMountedResponse()
      {
        send_waitForConfiguredVolumeMountedResponse();
      }

      public void send_waitForConfiguredVolumeMountedResponse()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("waitForConfiguredVolumeMountedResponse", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new waitForConfiguredVolumeMountedResponse_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      // bool fuseKextIsLoadable()
      public bool fuseKextIsLoadable()
      {
        send_fuseKextIsLoadable();
        return recv_fuseKextIsLoadable();
      }

      public void send_fuseKextIsLoadable()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("fuseKextIsLoadable", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new fuseKextIsLoadable_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_fuseKextIsLoadable()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new fuseKextIsLoadable_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "fuseKextIsLoadable failed: unknown result");
      }
      // bool startSyncCleanup()

      public bool startSyncCleanup()
      {
        send_startSyncCleanup();
        return recv_startSyncCleanup();
      }

      public void send_startSyncCleanup()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("startSyncCleanup", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new startSyncCleanup_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_startSyncCleanup()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new startSyncCleanup_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "startSyncCleanup failed: unknown result");
      }
      // bool cleanSyncSupportFiles()

      public bool cleanSyncSupportFiles()
      {
        send_cleanSyncSupportFiles();
        return recv_cleanSyncSupportFiles();
      }

      public void send_cleanSyncSupportFiles()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("cleanSyncSupportFiles", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new cleanSyncSupportFiles_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_cleanSyncSupportFiles()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new cleanSyncSupportFiles_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "cleanSyncSupportFiles failed: unknown result");
      }
      // string syncSysPath()

      public string syncSysPath()
      {
        send_syncSysPath();
        return recv_syncSysPath();
      }

      public void send_syncSysPath()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("syncSysPath", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new syncSysPath_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public string recv_syncSysPath()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new syncSysPath_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "syncSysPath failed: unknown result");
      }
      // void retryProblemItems()

      public void retryProblemItems()
      {
        send_retryProblemItems();
      }

      public void send_retryProblemItems()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("retryProblemItems", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new retryProblemItems_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // bool officeVersionSupportsCoAuth()

      public bool officeVersionSupportsCoAuth()
      {
        send_officeVersionSupportsCoAuth();
        return recv_officeVersionSupportsCoAuth();
      }

      public void send_officeVersionSupportsCoAuth()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("officeVersionSupportsCoAuth", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new officeVersionSupportsCoAuth_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_officeVersionSupportsCoAuth()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new officeVersionSupportsCoAuth_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "officeVersionSupportsCoAuth failed: unknown result");
      }
      // CoAuthOnboardingSetupInfo runCoAuthoringAutoProvisioningScript()

      public CoAuthOnboardingSetupInfo runCoAuthoringAutoProvisioningScript()
      {
        send_runCoAuthoringAutoProvisioningScript();
        return recv_runCoAuthoringAutoProvisioningScript();
      }

      public void send_runCoAuthoringAutoProvisioningScript()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("runCoAuthoringAutoProvisioningScript", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new runCoAuthoringAutoProvisioningScript_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public CoAuthOnboardingSetupInfo recv_runCoAuthoringAutoProvisioningScript()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new runCoAuthoringAutoProvisioningScript_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "runCoAuthoringAutoProvisioningScript failed: unknown result");
      }
      // bool isCoAuthoringSetupCompleted()

      public bool isCoAuthoringSetupCompleted()
      {
        send_isCoAuthoringSetupCompleted();
        return recv_isCoAuthoringSetupCompleted();
      }

      public void send_isCoAuthoringSetupCompleted()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("isCoAuthoringSetupCompleted", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new isCoAuthoringSetupCompleted_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_isCoAuthoringSetupCompleted()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new isCoAuthoringSetupCompleted_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "isCoAuthoringSetupCompleted failed: unknown result");
      }
      // bool createCanvasFile()

      public bool createCanvasFile()
      {
        send_createCanvasFile();
        return recv_createCanvasFile();
      }

      public void send_createCanvasFile()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("createCanvasFile", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new createCanvasFile_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_createCanvasFile()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new createCanvasFile_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "createCanvasFile failed: unknown result");
      }
      // void noUIControlledPopoverFTUXWasShownAtStartup()

      public void noUIControlledPopoverFTUXWasShownAtStartup()
      {
        send_noUIControlledPopoverFTUXWasShownAtStartup();
      }

      public void send_noUIControlledPopoverFTUXWasShownAtStartup()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("noUIControlledPopoverFTUXWasShownAtStartup", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new noUIControlledPopoverFTUXWasShownAtStartup_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void popoverClosed(PopoverNotificationType popoverNotificationType)

      public void popoverClosed(PopoverNotificationType popoverNotificationType)
      {
        send_popoverClosed(popoverNotificationType);
      }

      public void send_popoverClosed(PopoverNotificationType popoverNotificationType)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("popoverClosed", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new popoverClosed_args();
        args.PopoverNotificationType = popoverNotificationType;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void mountVolumeChanged(string volume_uuid, bool preserve_unsynced_content)

      public void mountVolumeChanged(string volume_uuid, bool preserve_unsynced_content)
      {
        send_mountVolumeChanged(volume_uuid, preserve_unsynced_content);
      }

      public void send_mountVolumeChanged(string volume_uuid, bool preserve_unsynced_content)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("mountVolumeChanged", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new mountVolumeChanged_args();
        args.Volume_uuid = volume_uuid;
        args.Preserve_unsynced_content = preserve_unsynced_content;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // string getWebappUrl()

      public string getWebappUrl()
      {
        send_getWebappUrl();
        return recv_getWebappUrl();
      }

      public void send_getWebappUrl()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getWebappUrl", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getWebappUrl_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public string recv_getWebappUrl()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getWebappUrl_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getWebappUrl failed: unknown result");
      }
      // void openAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context)

      public void openAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context)
      {
        send_openAXCenter(requestedFrom, context);
      }

      public void send_openAXCenter(OpenAXCenterEntryPoint requestedFrom, OpenAXCenterContext context)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("openAXCenter", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new openAXCenter_args();
        args.RequestedFrom = requestedFrom;
        args.Context = context;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // void volumeMountStateChanged(bool currently_mounted)

      public void volumeMountStateChanged(bool currently_mounted)
      {
        send_volumeMountStateChanged(currently_mounted);
      }

      public void send_volumeMountStateChanged(bool currently_mounted)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("volumeMountStateChanged", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new volumeMountStateChanged_args();
        args.Currently_mounted = currently_mounted;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
      // AuthTokenInfo getAuthToken()

      public AuthTokenInfo getAuthToken()
      {
        send_getAuthToken();
        return recv_getAuthToken();
      }

      public void send_getAuthToken()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getAuthToken", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getAuthToken_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public AuthTokenInfo recv_getAuthToken()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getAuthToken_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getAuthToken failed: unknown result");
      }
      // KnownFolderSyncStatus getFolderSyncStatus()

      public KnownFolderSyncStatus getFolderSyncStatus()
      {
        send_getFolderSyncStatus();
        return recv_getFolderSyncStatus();
      }

      public void send_getFolderSyncStatus()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getFolderSyncStatus", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getFolderSyncStatus_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public KnownFolderSyncStatus recv_getFolderSyncStatus()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getFolderSyncStatus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getFolderSyncStatus failed: unknown result");
      }
      // KnownFolderRedirectionResult setFolderSyncEnabled(bool enabled)

      public KnownFolderRedirectionResult setFolderSyncEnabled(bool enabled)
      {
        send_setFolderSyncEnabled(enabled);
        return recv_setFolderSyncEnabled();
      }

      public void send_setFolderSyncEnabled(bool enabled)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("setFolderSyncEnabled", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new setFolderSyncEnabled_args();
        args.Enabled = enabled;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public KnownFolderRedirectionResult recv_setFolderSyncEnabled()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new setFolderSyncEnabled_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "setFolderSyncEnabled failed: unknown result");
      }
      // bool getSkipShareDialogOnCopySharedLink()

      public bool getSkipShareDialogOnCopySharedLink()
      {
        send_getSkipShareDialogOnCopySharedLink();
        return recv_getSkipShareDialogOnCopySharedLink();
      }

      public void send_getSkipShareDialogOnCopySharedLink()
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("getSkipShareDialogOnCopySharedLink", Thrift.Protocol.TMessageType.Call, seqid_));
        var args = new getSkipShareDialogOnCopySharedLink_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_getSkipShareDialogOnCopySharedLink()
      {
        Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == Thrift.Protocol.TMessageType.Exception)
        {
          Thrift.TApplicationException x = Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        var result = new getSkipShareDialogOnCopySharedLink_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success)
        {
          return result.Success;
        }
        throw new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.MissingResult, "getSkipShareDialogOnCopySharedLink failed: unknown result");
      }
      // void setSkipShareDialogOnCopySharedLink(bool enabled)

      public void setSkipShareDialogOnCopySharedLink(bool enabled)
      {
        send_setSkipShareDialogOnCopySharedLink(enabled);
      }

      public void send_setSkipShareDialogOnCopySharedLink(bool enabled)
      {
        oprot_.WriteMessageBegin(new Thrift.Protocol.TMessage("setSkipShareDialogOnCopySharedLink", Thrift.Protocol.TMessageType.Oneway, seqid_));
        var args = new setSkipShareDialogOnCopySharedLink_args();
        args.Enabled = enabled;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }
    }

    public class Processor : TProcessor {
      public Processor(ISync iface)
      {
        iface_ = iface;
        processMap_["uiReady"] = uiReady_Process;
        processMap_["quit"] = quit_Process;
        processMap_["processId"] = processId_Process;
        processMap_["networkActivity"] = networkActivity_Process;
        processMap_["fileTransfers"] = fileTransfers_Process;
        processMap_["hasActiveOnDemandDownloads"] = hasActiveOnDemandDownloads_Process;
        processMap_["hasOpenIWorkSessions"] = hasOpenIWorkSessions_Process;
        processMap_["search"] = search_Process;
        processMap_["searchMore"] = searchMore_Process;
        processMap_["getFolderChildren"] = getFolderChildren_Process;
        processMap_["writeHiddenStates"] = writeHiddenStates_Process;
        processMap_["writeHiddenStatesSyncNoMetrics"] = writeHiddenStatesSyncNoMetrics_Process;
        processMap_["recents"] = recents_Process;
        processMap_["sysPath"] = sysPath_Process;
        processMap_["thumbnail"] = thumbnail_Process;
        processMap_["itemInfo"] = itemInfo_Process;
        processMap_["getHiddenStates"] = getHiddenStates_Process;
        processMap_["openFiles"] = openFiles_Process;
        processMap_["showInWebApp"] = showInWebApp_Process;
        processMap_["copySharedLink"] = copySharedLink_Process;
        processMap_["copySharedLinkForItemsAccessibleViaSharedLinkOnly"] = copySharedLinkForItemsAccessibleViaSharedLinkOnly_Process;
        processMap_["launchShareDialog"] = launchShareDialog_Process;
        processMap_["reportShareDialogFailure"] = reportShareDialogFailure_Process;
        processMap_["emailSharedLink"] = emailSharedLink_Process;
        processMap_["openWebApp"] = openWebApp_Process;
        processMap_["handleOpeningUrlFailure"] = handleOpeningUrlFailure_Process;
        processMap_["sendMetric"] = sendMetric_Process;
        processMap_["problemItems"] = problemItems_Process;
        processMap_["sendFeedback"] = sendFeedback_Process;
        processMap_["sendFeedbackTransferClosed"] = sendFeedbackTransferClosed_Process;
        processMap_["showPromptResponse"] = showPromptResponse_Process;
        processMap_["waitForConfiguredVolumeMountedResponse"] = waitForConfiguredVolumeMountedResponse_Process;
        processMap_["fuseKextIsLoadable"] = fuseKextIsLoadable_Process;
        processMap_["startSyncCleanup"] = startSyncCleanup_Process;
        processMap_["cleanSyncSupportFiles"] = cleanSyncSupportFiles_Process;
        processMap_["syncSysPath"] = syncSysPath_Process;
        processMap_["retryProblemItems"] = retryProblemItems_Process;
        processMap_["officeVersionSupportsCoAuth"] = officeVersionSupportsCoAuth_Process;
        processMap_["runCoAuthoringAutoProvisioningScript"] = runCoAuthoringAutoProvisioningScript_Process;
        processMap_["isCoAuthoringSetupCompleted"] = isCoAuthoringSetupCompleted_Process;
        processMap_["createCanvasFile"] = createCanvasFile_Process;
        processMap_["noUIControlledPopoverFTUXWasShownAtStartup"] = noUIControlledPopoverFTUXWasShownAtStartup_Process;
        processMap_["popoverClosed"] = popoverClosed_Process;
        processMap_["mountVolumeChanged"] = mountVolumeChanged_Process;
        processMap_["getWebappUrl"] = getWebappUrl_Process;
        processMap_["openAXCenter"] = openAXCenter_Process;
        processMap_["volumeMountStateChanged"] = volumeMountStateChanged_Process;
        processMap_["getAuthToken"] = getAuthToken_Process;
        processMap_["getFolderSyncStatus"] = getFolderSyncStatus_Process;
        processMap_["setFolderSyncEnabled"] = setFolderSyncEnabled_Process;
        processMap_["getSkipShareDialogOnCopySharedLink"] = getSkipShareDialogOnCopySharedLink_Process;
        processMap_["setSkipShareDialogOnCopySharedLink"] = setSkipShareDialogOnCopySharedLink_Process;
      }

      protected delegate void ProcessFunction(int seqid, TProtocol iprot, TProtocol oprot);
      private ISync iface_;
      protected Dictionary<string, ProcessFunction> processMap_ = new Dictionary<string, ProcessFunction>();

      public bool Process(TProtocol iprot, TProtocol oprot)
      {
        try
        {
          TMessage msg = iprot.ReadMessageBegin();
          ProcessFunction fn;
          processMap_.TryGetValue(msg.Name, out fn);
          if (fn == null) {
            TProtocolUtil.Skip(iprot, TType.Struct);
            iprot.ReadMessageEnd();
            TApplicationException x = new TApplicationException (TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
            x.Write(oprot);
            oprot.WriteMessageEnd();
            oprot.Transport.Flush();
            return true;
          }
          fn(msg.SeqID, iprot, oprot);
        }
        catch (System.IO.IOException)
        {
          return false;
        }
        catch (TTransportException)
        {
          return false;
        }
        catch (TProtocolException)
        {
          return false;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
        }
        return true;
      }

      public void uiReady_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new uiReady_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.uiReady(args.Abort);
        return;
      }

      public void quit_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new quit_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.quit(args.Reason);
        return;
      }

      public void processId_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new processId_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new processId_result();
        try
        {
          result.Success = iface_.processId();
          oprot.WriteMessageBegin(new TMessage("processId", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("processId", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void networkActivity_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new networkActivity_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new networkActivity_result();
        try
        {
          result.Success = iface_.networkActivity();
          oprot.WriteMessageBegin(new TMessage("networkActivity", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("networkActivity", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void fileTransfers_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new fileTransfers_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new fileTransfers_result();
        try
        {
          result.Success = iface_.fileTransfers();
          oprot.WriteMessageBegin(new TMessage("fileTransfers", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("fileTransfers", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void hasActiveOnDemandDownloads_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new hasActiveOnDemandDownloads_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new hasActiveOnDemandDownloads_result();
        try
        {
          result.Success = iface_.hasActiveOnDemandDownloads();
          oprot.WriteMessageBegin(new TMessage("hasActiveOnDemandDownloads", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("hasActiveOnDemandDownloads", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void hasOpenIWorkSessions_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new hasOpenIWorkSessions_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new hasOpenIWorkSessions_result();
        try
        {
          result.Success = iface_.hasOpenIWorkSessions();
          oprot.WriteMessageBegin(new TMessage("hasOpenIWorkSessions", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("hasOpenIWorkSessions", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void search_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new search_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new search_result();
        try
        {
          result.Success = iface_.search(args.Terms, args.Folder, args.MaxResults);
          oprot.WriteMessageBegin(new TMessage("search", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("search", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void searchMore_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new searchMore_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new searchMore_result();
        try
        {
          result.Success = iface_.searchMore(args.RequestId, args.MaxResults);
          oprot.WriteMessageBegin(new TMessage("searchMore", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("searchMore", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void getFolderChildren_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getFolderChildren_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getFolderChildren_result();
        try
        {
          result.Success = iface_.getFolderChildren(args.Folder);
          oprot.WriteMessageBegin(new TMessage("getFolderChildren", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getFolderChildren", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void writeHiddenStates_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new writeHiddenStates_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.writeHiddenStates(args.ItemsToHide, args.NewMixedItems, args.ItemsToUnhide);
        return;
      }

      public void writeHiddenStatesSyncNoMetrics_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new writeHiddenStatesSyncNoMetrics_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new writeHiddenStatesSyncNoMetrics_result();
        try
        {
          iface_.writeHiddenStatesSyncNoMetrics(args.ItemsToHide, args.NewMixedItems, args.ItemsToUnhide);
          oprot.WriteMessageBegin(new TMessage("writeHiddenStatesSyncNoMetrics", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("writeHiddenStatesSyncNoMetrics", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void recents_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new recents_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new recents_result();
        try
        {
          result.Success = iface_.recents();
          oprot.WriteMessageBegin(new TMessage("recents", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("recents", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void sysPath_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new sysPath_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new sysPath_result();
        try
        {
          result.Success = iface_.sysPath(args.Id);
          oprot.WriteMessageBegin(new TMessage("sysPath", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("sysPath", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void thumbnail_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new thumbnail_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new thumbnail_result();
        try
        {
          result.Success = iface_.thumbnail(args.Id, args.MinSize);
          oprot.WriteMessageBegin(new TMessage("thumbnail", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("thumbnail", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void itemInfo_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new itemInfo_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new itemInfo_result();
        try
        {
          result.Success = iface_.itemInfo(args.SysPath);
          oprot.WriteMessageBegin(new TMessage("itemInfo", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("itemInfo", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void getHiddenStates_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getHiddenStates_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getHiddenStates_result();
        try
        {
          result.Success = iface_.getHiddenStates(args.ItemIds);
          oprot.WriteMessageBegin(new TMessage("getHiddenStates", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getHiddenStates", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void openFiles_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new openFiles_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new openFiles_result();
        try
        {
          result.Success = iface_.openFiles();
          oprot.WriteMessageBegin(new TMessage("openFiles", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("openFiles", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void showInWebApp_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new showInWebApp_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.showInWebApp(args.ItemIdentifier, args.ItemName);
        return;
      }

      public void copySharedLink_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new copySharedLink_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.copySharedLink(args.ItemIdentifier, args.ItemName);
        return;
      }

      public void copySharedLinkForItemsAccessibleViaSharedLinkOnly_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new copySharedLinkForItemsAccessibleViaSharedLinkOnly_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.copySharedLinkForItemsAccessibleViaSharedLinkOnly(args.SharedLink, args.ItemName);
        return;
      }

      public void launchShareDialog_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new launchShareDialog_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.launchShareDialog(args.ItemIdentifier);
        return;
      }

      public void reportShareDialogFailure_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new reportShareDialogFailure_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.reportShareDialogFailure(args.ItemIdentifier, args.FailureReason, args.Action);
        return;
      }

      public void emailSharedLink_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new emailSharedLink_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.emailSharedLink(args.ItemIdentifier, args.EmailData);
        return;
      }

      public void openWebApp_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new openWebApp_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.openWebApp();
        return;
      }

      public void handleOpeningUrlFailure_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new handleOpeningUrlFailure_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.handleOpeningUrlFailure(args.ActionType, args.ExceptionMessage);
        return;
      }

      public void sendMetric_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new sendMetric_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.sendMetric(args.ModuleName, args.MetricName, args.MetricType, args.MetricValue, args.KeyValuePairs);
        return;
      }

      public void problemItems_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new problemItems_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new problemItems_result();
        try
        {
          result.Success = iface_.problemItems(args.IncludeDependencyFailures, args.LocalOnly);
          oprot.WriteMessageBegin(new TMessage("problemItems", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("problemItems", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void sendFeedback_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new sendFeedback_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.sendFeedback(args.Feedback);
        return;
      }

      public void sendFeedbackTransferClosed_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new sendFeedbackTransferClosed_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.sendFeedbackTransferClosed();
        return;
      }

      public void showPromptResponse_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new showPromptResponse_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.showPromptResponse(args.RequestId, args.Response);
        return;
      }

      public void waitForConfiguredVolumeMountedResponse_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new waitForConfiguredVolumeMountedResponse_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.waitForConfiguredVolumeMountedResponse();
        return;
      }

      public void fuseKextIsLoadable_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new fuseKextIsLoadable_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new fuseKextIsLoadable_result();
        try
        {
          result.Success = iface_.fuseKextIsLoadable();
          oprot.WriteMessageBegin(new TMessage("fuseKextIsLoadable", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("fuseKextIsLoadable", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void startSyncCleanup_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new startSyncCleanup_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new startSyncCleanup_result();
        try
        {
          result.Success = iface_.startSyncCleanup();
          oprot.WriteMessageBegin(new TMessage("startSyncCleanup", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("startSyncCleanup", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void cleanSyncSupportFiles_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new cleanSyncSupportFiles_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new cleanSyncSupportFiles_result();
        try
        {
          result.Success = iface_.cleanSyncSupportFiles();
          oprot.WriteMessageBegin(new TMessage("cleanSyncSupportFiles", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("cleanSyncSupportFiles", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void syncSysPath_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new syncSysPath_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new syncSysPath_result();
        try
        {
          result.Success = iface_.syncSysPath();
          oprot.WriteMessageBegin(new TMessage("syncSysPath", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("syncSysPath", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void retryProblemItems_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new retryProblemItems_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.retryProblemItems();
        return;
      }

      public void officeVersionSupportsCoAuth_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new officeVersionSupportsCoAuth_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new officeVersionSupportsCoAuth_result();
        try
        {
          result.Success = iface_.officeVersionSupportsCoAuth();
          oprot.WriteMessageBegin(new TMessage("officeVersionSupportsCoAuth", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("officeVersionSupportsCoAuth", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void runCoAuthoringAutoProvisioningScript_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new runCoAuthoringAutoProvisioningScript_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new runCoAuthoringAutoProvisioningScript_result();
        try
        {
          result.Success = iface_.runCoAuthoringAutoProvisioningScript();
          oprot.WriteMessageBegin(new TMessage("runCoAuthoringAutoProvisioningScript", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("runCoAuthoringAutoProvisioningScript", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void isCoAuthoringSetupCompleted_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new isCoAuthoringSetupCompleted_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new isCoAuthoringSetupCompleted_result();
        try
        {
          result.Success = iface_.isCoAuthoringSetupCompleted();
          oprot.WriteMessageBegin(new TMessage("isCoAuthoringSetupCompleted", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("isCoAuthoringSetupCompleted", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void createCanvasFile_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new createCanvasFile_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new createCanvasFile_result();
        try
        {
          result.Success = iface_.createCanvasFile();
          oprot.WriteMessageBegin(new TMessage("createCanvasFile", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("createCanvasFile", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void noUIControlledPopoverFTUXWasShownAtStartup_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new noUIControlledPopoverFTUXWasShownAtStartup_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.noUIControlledPopoverFTUXWasShownAtStartup();
        return;
      }

      public void popoverClosed_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new popoverClosed_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.popoverClosed(args.PopoverNotificationType);
        return;
      }

      public void mountVolumeChanged_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new mountVolumeChanged_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.mountVolumeChanged(args.Volume_uuid, args.Preserve_unsynced_content);
        return;
      }

      public void getWebappUrl_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getWebappUrl_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getWebappUrl_result();
        try
        {
          result.Success = iface_.getWebappUrl();
          oprot.WriteMessageBegin(new TMessage("getWebappUrl", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getWebappUrl", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void openAXCenter_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new openAXCenter_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.openAXCenter(args.RequestedFrom, args.Context);
        return;
      }

      public void volumeMountStateChanged_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new volumeMountStateChanged_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.volumeMountStateChanged(args.Currently_mounted);
        return;
      }

      public void getAuthToken_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getAuthToken_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getAuthToken_result();
        try
        {
          result.Success = iface_.getAuthToken();
          oprot.WriteMessageBegin(new TMessage("getAuthToken", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getAuthToken", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void getFolderSyncStatus_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getFolderSyncStatus_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getFolderSyncStatus_result();
        try
        {
          result.Success = iface_.getFolderSyncStatus();
          oprot.WriteMessageBegin(new TMessage("getFolderSyncStatus", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getFolderSyncStatus", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void setFolderSyncEnabled_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new setFolderSyncEnabled_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new setFolderSyncEnabled_result();
        try
        {
          result.Success = iface_.setFolderSyncEnabled(args.Enabled);
          oprot.WriteMessageBegin(new TMessage("setFolderSyncEnabled", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("setFolderSyncEnabled", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void getSkipShareDialogOnCopySharedLink_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new getSkipShareDialogOnCopySharedLink_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        var result = new getSkipShareDialogOnCopySharedLink_result();
        try
        {
          result.Success = iface_.getSkipShareDialogOnCopySharedLink();
          oprot.WriteMessageBegin(new TMessage("getSkipShareDialogOnCopySharedLink", TMessageType.Reply, seqid));
          result.Write(oprot);
        }
        catch (TTransportException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Console.Error.WriteLine("Error occurred in processor:");
          Console.Error.WriteLine(ex.ToString());
          TApplicationException x = new TApplicationException(TApplicationException.ExceptionType.InternalError, " Internal error.");
          oprot.WriteMessageBegin(new TMessage("getSkipShareDialogOnCopySharedLink", TMessageType.Exception, seqid));
          x.Write(oprot);
        }
        oprot.WriteMessageEnd();
        oprot.Transport.Flush();
      }

      public void setSkipShareDialogOnCopySharedLink_Process(int seqid, TProtocol iprot, TProtocol oprot)
      {
        var args = new setSkipShareDialogOnCopySharedLink_args();
        args.Read(iprot);
        iprot.ReadMessageEnd();
        iface_.setSkipShareDialogOnCopySharedLink(args.Enabled);
        return;
      }
    }

    [Serializable]
    public partial class uiReady_args : TBase
    {
      private bool _abort;

      public bool Abort
      {
        get { return _abort; }
        set { __isset.abort = true; this._abort = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool abort;
      }

      public uiReady_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Bool) {
                  Abort = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("uiReady_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.abort) {
            field.Name = "abort";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Abort);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class quit_args : TBase
    {
      private QuitReason _reason;

      public QuitReason Reason
      {
        get { return _reason; }
        set { __isset.reason = true; this._reason = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool reason;
      }

      public quit_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  Reason = (QuitReason)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("quit_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.reason) {
            field.Name = "reason";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)Reason);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class processId_args : TBase
    {
      public processId_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("processId_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class processId_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public processId_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("processId_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class networkActivity_args : TBase
    {
      public networkActivity_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("networkActivity_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class networkActivity_result : TBase
    {
      private NetworkActivityInfo _success;

      public NetworkActivityInfo Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public networkActivity_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new NetworkActivityInfo();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("networkActivity_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class fileTransfers_args : TBase
    {
      public fileTransfers_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("fileTransfers_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class fileTransfers_result : TBase
    {
      private TransferSnapshot _success;

      public TransferSnapshot Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public fileTransfers_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new TransferSnapshot();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("fileTransfers_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class hasActiveOnDemandDownloads_args : TBase
    {
      public hasActiveOnDemandDownloads_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("hasActiveOnDemandDownloads_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class hasActiveOnDemandDownloads_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public hasActiveOnDemandDownloads_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("hasActiveOnDemandDownloads_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class hasOpenIWorkSessions_args : TBase
    {
      public hasOpenIWorkSessions_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("hasOpenIWorkSessions_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class hasOpenIWorkSessions_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public hasOpenIWorkSessions_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("hasOpenIWorkSessions_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class search_args : TBase
    {
      private string _terms;
      private ItemIdentifier _folder;
      private int _maxResults;

      public string Terms
      {
        get { return _terms; }
        set { __isset.terms = true; this._terms = value; }
      }

      public ItemIdentifier Folder
      {
        get { return _folder; }
        set { __isset.folder = true; this._folder = value; }
      }

      public int MaxResults
      {
        get { return _maxResults; }
        set { __isset.maxResults = true; this._maxResults = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool terms;
        public bool folder;
        public bool maxResults;
      }

      public search_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  Terms = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  Folder = new ItemIdentifier();
                  Folder.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.I32) {
                  MaxResults = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("search_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Terms != null && __isset.terms) {
            field.Name = "terms";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Terms);
            oprot.WriteFieldEnd();
          }
          if (Folder != null && __isset.folder) {
            field.Name = "folder";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Folder.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (__isset.maxResults) {
            field.Name = "maxResults";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(MaxResults);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class search_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public search_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("search_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class searchMore_args : TBase
    {
      private int _requestId;
      private int _maxResults;

      public int RequestId
      {
        get { return _requestId; }
        set { __isset.requestId = true; this._requestId = value; }
      }

      public int MaxResults
      {
        get { return _maxResults; }
        set { __isset.maxResults = true; this._maxResults = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool requestId;
        public bool maxResults;
      }

      public searchMore_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  RequestId = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.I32) {
                  MaxResults = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("searchMore_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.requestId) {
            field.Name = "requestId";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(RequestId);
            oprot.WriteFieldEnd();
          }
          if (__isset.maxResults) {
            field.Name = "maxResults";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(MaxResults);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class searchMore_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public searchMore_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("searchMore_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getFolderChildren_args : TBase
    {
      private ItemIdentifier _folder;

      public ItemIdentifier Folder
      {
        get { return _folder; }
        set { __isset.folder = true; this._folder = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool folder;
      }

      public getFolderChildren_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  Folder = new ItemIdentifier();
                  Folder.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getFolderChildren_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Folder != null && __isset.folder) {
            field.Name = "folder";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Folder.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getFolderChildren_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getFolderChildren_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getFolderChildren_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class writeHiddenStates_args : TBase
    {
      private List<ItemIdentifier> _itemsToHide;
      private List<ItemIdentifier> _newMixedItems;
      private List<ItemIdentifier> _itemsToUnhide;

      public List<ItemIdentifier> ItemsToHide
      {
        get { return _itemsToHide; }
        set { __isset.itemsToHide = true; this._itemsToHide = value; }
      }

      public List<ItemIdentifier> NewMixedItems
      {
        get { return _newMixedItems; }
        set { __isset.newMixedItems = true; this._newMixedItems = value; }
      }

      public List<ItemIdentifier> ItemsToUnhide
      {
        get { return _itemsToUnhide; }
        set { __isset.itemsToUnhide = true; this._itemsToUnhide = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemsToHide;
        public bool newMixedItems;
        public bool itemsToUnhide;
      }

      public writeHiddenStates_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.List) {
                  {
                    ItemsToHide = new List<ItemIdentifier>();
                    TList _list55 = iprot.ReadListBegin();
                    for( int _i56 = 0; _i56 < _list55.Count; ++_i56)
                    {
                      ItemIdentifier _elem57;
                      _elem57 = new ItemIdentifier();
                      _elem57.Read(iprot);
                      ItemsToHide.Add(_elem57);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.List) {
                  {
                    NewMixedItems = new List<ItemIdentifier>();
                    TList _list58 = iprot.ReadListBegin();
                    for( int _i59 = 0; _i59 < _list58.Count; ++_i59)
                    {
                      ItemIdentifier _elem60;
                      _elem60 = new ItemIdentifier();
                      _elem60.Read(iprot);
                      NewMixedItems.Add(_elem60);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.List) {
                  {
                    ItemsToUnhide = new List<ItemIdentifier>();
                    TList _list61 = iprot.ReadListBegin();
                    for( int _i62 = 0; _i62 < _list61.Count; ++_i62)
                    {
                      ItemIdentifier _elem63;
                      _elem63 = new ItemIdentifier();
                      _elem63.Read(iprot);
                      ItemsToUnhide.Add(_elem63);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("writeHiddenStates_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemsToHide != null && __isset.itemsToHide) {
            field.Name = "itemsToHide";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, ItemsToHide.Count));
              foreach (ItemIdentifier _iter64 in ItemsToHide)
              {
                _iter64.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          if (NewMixedItems != null && __isset.newMixedItems) {
            field.Name = "newMixedItems";
            field.Type = TType.List;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, NewMixedItems.Count));
              foreach (ItemIdentifier _iter65 in NewMixedItems)
              {
                _iter65.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          if (ItemsToUnhide != null && __isset.itemsToUnhide) {
            field.Name = "itemsToUnhide";
            field.Type = TType.List;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, ItemsToUnhide.Count));
              foreach (ItemIdentifier _iter66 in ItemsToUnhide)
              {
                _iter66.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class writeHiddenStatesSyncNoMetrics_args : TBase
    {
      private List<ItemIdentifier> _itemsToHide;
      private List<ItemIdentifier> _newMixedItems;
      private List<ItemIdentifier> _itemsToUnhide;

      public List<ItemIdentifier> ItemsToHide
      {
        get { return _itemsToHide; }
        set { __isset.itemsToHide = true; this._itemsToHide = value; }
      }

      public List<ItemIdentifier> NewMixedItems
      {
        get { return _newMixedItems; }
        set { __isset.newMixedItems = true; this._newMixedItems = value; }
      }

      public List<ItemIdentifier> ItemsToUnhide
      {
        get { return _itemsToUnhide; }
        set { __isset.itemsToUnhide = true; this._itemsToUnhide = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemsToHide;
        public bool newMixedItems;
        public bool itemsToUnhide;
      }

      public writeHiddenStatesSyncNoMetrics_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.List) {
                  {
                    ItemsToHide = new List<ItemIdentifier>();
                    TList _list67 = iprot.ReadListBegin();
                    for( int _i68 = 0; _i68 < _list67.Count; ++_i68)
                    {
                      ItemIdentifier _elem69;
                      _elem69 = new ItemIdentifier();
                      _elem69.Read(iprot);
                      ItemsToHide.Add(_elem69);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.List) {
                  {
                    NewMixedItems = new List<ItemIdentifier>();
                    TList _list70 = iprot.ReadListBegin();
                    for( int _i71 = 0; _i71 < _list70.Count; ++_i71)
                    {
                      ItemIdentifier _elem72;
                      _elem72 = new ItemIdentifier();
                      _elem72.Read(iprot);
                      NewMixedItems.Add(_elem72);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.List) {
                  {
                    ItemsToUnhide = new List<ItemIdentifier>();
                    TList _list73 = iprot.ReadListBegin();
                    for( int _i74 = 0; _i74 < _list73.Count; ++_i74)
                    {
                      ItemIdentifier _elem75;
                      _elem75 = new ItemIdentifier();
                      _elem75.Read(iprot);
                      ItemsToUnhide.Add(_elem75);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("writeHiddenStatesSyncNoMetrics_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemsToHide != null && __isset.itemsToHide) {
            field.Name = "itemsToHide";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, ItemsToHide.Count));
              foreach (ItemIdentifier _iter76 in ItemsToHide)
              {
                _iter76.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          if (NewMixedItems != null && __isset.newMixedItems) {
            field.Name = "newMixedItems";
            field.Type = TType.List;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, NewMixedItems.Count));
              foreach (ItemIdentifier _iter77 in NewMixedItems)
              {
                _iter77.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          if (ItemsToUnhide != null && __isset.itemsToUnhide) {
            field.Name = "itemsToUnhide";
            field.Type = TType.List;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, ItemsToUnhide.Count));
              foreach (ItemIdentifier _iter78 in ItemsToUnhide)
              {
                _iter78.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class writeHiddenStatesSyncNoMetrics_result : TBase
    {
      public writeHiddenStatesSyncNoMetrics_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("writeHiddenStatesSyncNoMetrics_result");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class recents_args : TBase
    {
      public recents_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("recents_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class recents_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public recents_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("recents_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class sysPath_args : TBase
    {
      private ItemIdentifier _id;

      public ItemIdentifier Id
      {
        get { return _id; }
        set { __isset.id = true; this._id = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool id;
      }

      public sysPath_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  Id = new ItemIdentifier();
                  Id.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("sysPath_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Id != null && __isset.id) {
            field.Name = "id";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Id.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class sysPath_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public sysPath_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("sysPath_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class thumbnail_args : TBase
    {
      private ItemIdentifier _id;
      private int _minSize;

      public ItemIdentifier Id
      {
        get { return _id; }
        set { __isset.id = true; this._id = value; }
      }

      public int MinSize
      {
        get { return _minSize; }
        set { __isset.minSize = true; this._minSize = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool id;
        public bool minSize;
      }

      public thumbnail_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  Id = new ItemIdentifier();
                  Id.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.I32) {
                  MinSize = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("thumbnail_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Id != null && __isset.id) {
            field.Name = "id";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Id.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (__isset.minSize) {
            field.Name = "minSize";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(MinSize);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class thumbnail_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public thumbnail_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("thumbnail_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class itemInfo_args : TBase
    {
      private string _sysPath;

      public string SysPath
      {
        get { return _sysPath; }
        set { __isset.sysPath = true; this._sysPath = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool sysPath;
      }

      public itemInfo_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  SysPath = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("itemInfo_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (SysPath != null && __isset.sysPath) {
            field.Name = "sysPath";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(SysPath);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class itemInfo_result : TBase
    {
      private ItemInfoResult _success;

      public ItemInfoResult Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public itemInfo_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new ItemInfoResult();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("itemInfo_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getHiddenStates_args : TBase
    {
      private List<ItemIdentifier> _itemIds;

      public List<ItemIdentifier> ItemIds
      {
        get { return _itemIds; }
        set { __isset.itemIds = true; this._itemIds = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIds;
      }

      public getHiddenStates_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.List) {
                  {
                    ItemIds = new List<ItemIdentifier>();
                    TList _list79 = iprot.ReadListBegin();
                    for( int _i80 = 0; _i80 < _list79.Count; ++_i80)
                    {
                      ItemIdentifier _elem81;
                      _elem81 = new ItemIdentifier();
                      _elem81.Read(iprot);
                      ItemIds.Add(_elem81);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getHiddenStates_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIds != null && __isset.itemIds) {
            field.Name = "itemIds";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, ItemIds.Count));
              foreach (ItemIdentifier _iter82 in ItemIds)
              {
                _iter82.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getHiddenStates_result : TBase
    {
      private Dictionary<string, int> _success;

      public Dictionary<string, int> Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getHiddenStates_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Map) {
                  {
                    Success = new Dictionary<string, int>();
                    TMap _map83 = iprot.ReadMapBegin();
                    for( int _i84 = 0; _i84 < _map83.Count; ++_i84)
                    {
                      string _key85;
                      int _val86;
                      _key85 = iprot.ReadString();
                      _val86 = iprot.ReadI32();
                      Success[_key85] = _val86;
                    }
                    iprot.ReadMapEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getHiddenStates_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Map;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteMapBegin(new TMap(TType.String, TType.I32, Success.Count));
              foreach (string _iter87 in Success.Keys)
              {
                oprot.WriteString(_iter87);
                oprot.WriteI32(Success[_iter87]);
              }
              oprot.WriteMapEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class openFiles_args : TBase
    {
      public openFiles_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("openFiles_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class openFiles_result : TBase
    {
      private int _success;

      public int Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public openFiles_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.I32) {
                  Success = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("openFiles_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.I32;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class showInWebApp_args : TBase
    {
      private ItemIdentifier _itemIdentifier;
      private string _itemName;

      public ItemIdentifier ItemIdentifier
      {
        get { return _itemIdentifier; }
        set { __isset.itemIdentifier = true; this._itemIdentifier = value; }
      }

      public string ItemName
      {
        get { return _itemName; }
        set { __isset.itemName = true; this._itemName = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIdentifier;
        public bool itemName;
      }

      public showInWebApp_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  ItemIdentifier = new ItemIdentifier();
                  ItemIdentifier.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  ItemName = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("showInWebApp_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIdentifier != null && __isset.itemIdentifier) {
            field.Name = "itemIdentifier";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            ItemIdentifier.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (ItemName != null && __isset.itemName) {
            field.Name = "itemName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(ItemName);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class copySharedLink_args : TBase
    {
      private ItemIdentifier _itemIdentifier;
      private string _itemName;

      public ItemIdentifier ItemIdentifier
      {
        get { return _itemIdentifier; }
        set { __isset.itemIdentifier = true; this._itemIdentifier = value; }
      }

      public string ItemName
      {
        get { return _itemName; }
        set { __isset.itemName = true; this._itemName = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIdentifier;
        public bool itemName;
      }

      public copySharedLink_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  ItemIdentifier = new ItemIdentifier();
                  ItemIdentifier.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  ItemName = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("copySharedLink_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIdentifier != null && __isset.itemIdentifier) {
            field.Name = "itemIdentifier";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            ItemIdentifier.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (ItemName != null && __isset.itemName) {
            field.Name = "itemName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(ItemName);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class copySharedLinkForItemsAccessibleViaSharedLinkOnly_args : TBase
    {
      private string _sharedLink;
      private string _itemName;

      public string SharedLink
      {
        get { return _sharedLink; }
        set { __isset.sharedLink = true; this._sharedLink = value; }
      }

      public string ItemName
      {
        get { return _itemName; }
        set { __isset.itemName = true; this._itemName = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool sharedLink;
        public bool itemName;
      }

      public copySharedLinkForItemsAccessibleViaSharedLinkOnly_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  SharedLink = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  ItemName = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("copySharedLinkForItemsAccessibleViaSharedLinkOnly_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (SharedLink != null && __isset.sharedLink) {
            field.Name = "sharedLink";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(SharedLink);
            oprot.WriteFieldEnd();
          }
          if (ItemName != null && __isset.itemName) {
            field.Name = "itemName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(ItemName);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class launchShareDialog_args : TBase
    {
      private ItemIdentifier _itemIdentifier;

      public ItemIdentifier ItemIdentifier
      {
        get { return _itemIdentifier; }
        set { __isset.itemIdentifier = true; this._itemIdentifier = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIdentifier;
      }

      public launchShareDialog_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  ItemIdentifier = new ItemIdentifier();
                  ItemIdentifier.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("launchShareDialog_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIdentifier != null && __isset.itemIdentifier) {
            field.Name = "itemIdentifier";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            ItemIdentifier.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class reportShareDialogFailure_args : TBase
    {
      private ItemIdentifier _itemIdentifier;
      private ShareFailureReason _failureReason;
      private string _action;

      public ItemIdentifier ItemIdentifier
      {
        get { return _itemIdentifier; }
        set { __isset.itemIdentifier = true; this._itemIdentifier = value; }
      }

      public ShareFailureReason FailureReason
      {
        get { return _failureReason; }
        set { __isset.failureReason = true; this._failureReason = value; }
      }

      public string Action
      {
        get { return _action; }
        set { __isset.action = true; this._action = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIdentifier;
        public bool failureReason;
        public bool action;
      }

      public reportShareDialogFailure_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  ItemIdentifier = new ItemIdentifier();
                  ItemIdentifier.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.I32) {
                  FailureReason = (ShareFailureReason)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.String) {
                  Action = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("reportShareDialogFailure_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIdentifier != null && __isset.itemIdentifier) {
            field.Name = "itemIdentifier";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            ItemIdentifier.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (__isset.failureReason) {
            field.Name = "failureReason";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)FailureReason);
            oprot.WriteFieldEnd();
          }
          if (Action != null && __isset.action) {
            field.Name = "action";
            field.Type = TType.String;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Action);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class emailSharedLink_args : TBase
    {
      private ItemIdentifier _itemIdentifier;
      private string _emailData;

      public ItemIdentifier ItemIdentifier
      {
        get { return _itemIdentifier; }
        set { __isset.itemIdentifier = true; this._itemIdentifier = value; }
      }

      public string EmailData
      {
        get { return _emailData; }
        set { __isset.emailData = true; this._emailData = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool itemIdentifier;
        public bool emailData;
      }

      public emailSharedLink_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  ItemIdentifier = new ItemIdentifier();
                  ItemIdentifier.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  EmailData = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("emailSharedLink_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ItemIdentifier != null && __isset.itemIdentifier) {
            field.Name = "itemIdentifier";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            ItemIdentifier.Write(oprot);
            oprot.WriteFieldEnd();
          }
          if (EmailData != null && __isset.emailData) {
            field.Name = "emailData";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(EmailData);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class openWebApp_args : TBase
    {
      public openWebApp_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("openWebApp_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class handleOpeningUrlFailure_args : TBase
    {
      private OpenUrlActionType _actionType;
      private string _exceptionMessage;

      public OpenUrlActionType ActionType
      {
        get { return _actionType; }
        set { __isset.actionType = true; this._actionType = value; }
      }

      public string ExceptionMessage
      {
        get { return _exceptionMessage; }
        set { __isset.exceptionMessage = true; this._exceptionMessage = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool actionType;
        public bool exceptionMessage;
      }

      public handleOpeningUrlFailure_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  ActionType = (OpenUrlActionType)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  ExceptionMessage = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("handleOpeningUrlFailure_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.actionType) {
            field.Name = "actionType";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)ActionType);
            oprot.WriteFieldEnd();
          }
          if (ExceptionMessage != null && __isset.exceptionMessage) {
            field.Name = "exceptionMessage";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(ExceptionMessage);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class sendMetric_args : TBase
    {
      private string _moduleName;
      private string _metricName;
      private MetricType _metricType;
      private long _metricValue;
      private Dictionary<string, string> _keyValuePairs;

      public string ModuleName
      {
        get { return _moduleName; }
        set { __isset.moduleName = true; this._moduleName = value; }
      }

      public string MetricName
      {
        get { return _metricName; }
        set { __isset.metricName = true; this._metricName = value; }
      }

      public MetricType MetricType
      {
        get { return _metricType; }
        set { __isset.metricType = true; this._metricType = value; }
      }

      public long MetricValue
      {
        get { return _metricValue; }
        set { __isset.metricValue = true; this._metricValue = value; }
      }

      public Dictionary<string, string> KeyValuePairs
      {
        get { return _keyValuePairs; }
        set { __isset.keyValuePairs = true; this._keyValuePairs = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool moduleName;
        public bool metricName;
        public bool metricType;
        public bool metricValue;
        public bool keyValuePairs;
      }

      public sendMetric_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  ModuleName = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.String) {
                  MetricName = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 3:
                if (field.Type == TType.I32) {
                  MetricType = (MetricType)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 4:
                if (field.Type == TType.I64) {
                  MetricValue = iprot.ReadI64();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 5:
                if (field.Type == TType.Map) {
                  {
                    KeyValuePairs = new Dictionary<string, string>();
                    TMap _map88 = iprot.ReadMapBegin();
                    for( int _i89 = 0; _i89 < _map88.Count; ++_i89)
                    {
                      string _key90;
                      string _val91;
                      _key90 = iprot.ReadString();
                      _val91 = iprot.ReadString();
                      KeyValuePairs[_key90] = _val91;
                    }
                    iprot.ReadMapEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("sendMetric_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (ModuleName != null && __isset.moduleName) {
            field.Name = "moduleName";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(ModuleName);
            oprot.WriteFieldEnd();
          }
          if (MetricName != null && __isset.metricName) {
            field.Name = "metricName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(MetricName);
            oprot.WriteFieldEnd();
          }
          if (__isset.metricType) {
            field.Name = "metricType";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)MetricType);
            oprot.WriteFieldEnd();
          }
          if (__isset.metricValue) {
            field.Name = "metricValue";
            field.Type = TType.I64;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(MetricValue);
            oprot.WriteFieldEnd();
          }
          if (KeyValuePairs != null && __isset.keyValuePairs) {
            field.Name = "keyValuePairs";
            field.Type = TType.Map;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteMapBegin(new TMap(TType.String, TType.String, KeyValuePairs.Count));
              foreach (string _iter92 in KeyValuePairs.Keys)
              {
                oprot.WriteString(_iter92);
                oprot.WriteString(KeyValuePairs[_iter92]);
              }
              oprot.WriteMapEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class problemItems_args : TBase
    {
      private bool _includeDependencyFailures;
      private bool _localOnly;

      public bool IncludeDependencyFailures
      {
        get { return _includeDependencyFailures; }
        set { __isset.includeDependencyFailures = true; this._includeDependencyFailures = value; }
      }

      public bool LocalOnly
      {
        get { return _localOnly; }
        set { __isset.localOnly = true; this._localOnly = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool includeDependencyFailures;
        public bool localOnly;
      }

      public problemItems_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Bool) {
                  IncludeDependencyFailures = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Bool) {
                  LocalOnly = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("problemItems_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.includeDependencyFailures) {
            field.Name = "includeDependencyFailures";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(IncludeDependencyFailures);
            oprot.WriteFieldEnd();
          }
          if (__isset.localOnly) {
            field.Name = "localOnly";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(LocalOnly);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class problemItems_result : TBase
    {
      private List<ProblemItem> _success;

      public List<ProblemItem> Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public problemItems_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.List) {
                  {
                    Success = new List<ProblemItem>();
                    TList _list93 = iprot.ReadListBegin();
                    for( int _i94 = 0; _i94 < _list93.Count; ++_i94)
                    {
                      ProblemItem _elem95;
                      _elem95 = new ProblemItem();
                      _elem95.Read(iprot);
                      Success.Add(_elem95);
                    }
                    iprot.ReadListEnd();
                  }
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("problemItems_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.List;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            {
              oprot.WriteListBegin(new TList(TType.Struct, Success.Count));
              foreach (ProblemItem _iter96 in Success)
              {
                _iter96.Write(oprot);
              }
              oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class sendFeedback_args : TBase
    {
      private Feedback _feedback;

      public Feedback Feedback
      {
        get { return _feedback; }
        set { __isset.feedback = true; this._feedback = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool feedback;
      }

      public sendFeedback_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Struct) {
                  Feedback = new Feedback();
                  Feedback.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("sendFeedback_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Feedback != null && __isset.feedback) {
            field.Name = "feedback";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Feedback.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class sendFeedbackTransferClosed_args : TBase
    {
      public sendFeedbackTransferClosed_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("sendFeedbackTransferClosed_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class showPromptResponse_args : TBase
    {
      private int _requestId;
      private PromptResponse _response;

      public int RequestId
      {
        get { return _requestId; }
        set { __isset.requestId = true; this._requestId = value; }
      }

      public PromptResponse Response
      {
        get { return _response; }
        set { __isset.response = true; this._response = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool requestId;
        public bool response;
      }

      public showPromptResponse_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  RequestId = iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  Response = new PromptResponse();
                  Response.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("showPromptResponse_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.requestId) {
            field.Name = "requestId";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(RequestId);
            oprot.WriteFieldEnd();
          }
          if (Response != null && __isset.response) {
            field.Name = "response";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Response.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class waitForConfiguredVolumeMountedResponse_args : TBase
    {
      public waitForConfiguredVolumeMountedResponse_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("waitForConfiguredVolumeMountedResponse_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class fuseKextIsLoadable_args : TBase
    {
      public fuseKextIsLoadable_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("fuseKextIsLoadable_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class fuseKextIsLoadable_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public fuseKextIsLoadable_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("fuseKextIsLoadable_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class startSyncCleanup_args : TBase
    {
      public startSyncCleanup_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("startSyncCleanup_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class startSyncCleanup_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public startSyncCleanup_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("startSyncCleanup_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class cleanSyncSupportFiles_args : TBase
    {
      public cleanSyncSupportFiles_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("cleanSyncSupportFiles_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class cleanSyncSupportFiles_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public cleanSyncSupportFiles_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("cleanSyncSupportFiles_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class syncSysPath_args : TBase
    {
      public syncSysPath_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("syncSysPath_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class syncSysPath_result : TBase
    {
      private string _success;

      public string Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public syncSysPath_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.String) {
                  Success = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("syncSysPath_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.String;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class retryProblemItems_args : TBase
    {
      public retryProblemItems_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("retryProblemItems_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class officeVersionSupportsCoAuth_args : TBase
    {
      public officeVersionSupportsCoAuth_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("officeVersionSupportsCoAuth_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class officeVersionSupportsCoAuth_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public officeVersionSupportsCoAuth_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("officeVersionSupportsCoAuth_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class runCoAuthoringAutoProvisioningScript_args : TBase
    {
      public runCoAuthoringAutoProvisioningScript_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("runCoAuthoringAutoProvisioningScript_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class runCoAuthoringAutoProvisioningScript_result : TBase
    {
      private CoAuthOnboardingSetupInfo _success;

      public CoAuthOnboardingSetupInfo Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public runCoAuthoringAutoProvisioningScript_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new CoAuthOnboardingSetupInfo();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("runCoAuthoringAutoProvisioningScript_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class isCoAuthoringSetupCompleted_args : TBase
    {
      public isCoAuthoringSetupCompleted_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("isCoAuthoringSetupCompleted_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class isCoAuthoringSetupCompleted_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public isCoAuthoringSetupCompleted_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("isCoAuthoringSetupCompleted_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class createCanvasFile_args : TBase
    {
      public createCanvasFile_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("createCanvasFile_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class createCanvasFile_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public createCanvasFile_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("createCanvasFile_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class noUIControlledPopoverFTUXWasShownAtStartup_args : TBase
    {
      public noUIControlledPopoverFTUXWasShownAtStartup_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("noUIControlledPopoverFTUXWasShownAtStartup_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class popoverClosed_args : TBase
    {
      private PopoverNotificationType _popoverNotificationType;

      public PopoverNotificationType PopoverNotificationType
      {
        get { return _popoverNotificationType; }
        set { __isset.popoverNotificationType = true; this._popoverNotificationType = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool popoverNotificationType;
      }

      public popoverClosed_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  PopoverNotificationType = (PopoverNotificationType)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("popoverClosed_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.popoverNotificationType) {
            field.Name = "popoverNotificationType";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)PopoverNotificationType);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class mountVolumeChanged_args : TBase
    {
      private string _volume_uuid;
      private bool _preserve_unsynced_content;

      public string Volume_uuid
      {
        get { return _volume_uuid; }
        set { __isset.volume_uuid = true; this._volume_uuid = value; }
      }

      public bool Preserve_unsynced_content
      {
        get { return _preserve_unsynced_content; }
        set { __isset.preserve_unsynced_content = true; this._preserve_unsynced_content = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool volume_uuid;
        public bool preserve_unsynced_content;
      }

      public mountVolumeChanged_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.String) {
                  Volume_uuid = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Bool) {
                  Preserve_unsynced_content = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("mountVolumeChanged_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Volume_uuid != null && __isset.volume_uuid) {
            field.Name = "volume_uuid";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Volume_uuid);
            oprot.WriteFieldEnd();
          }
          if (__isset.preserve_unsynced_content) {
            field.Name = "preserve_unsynced_content";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Preserve_unsynced_content);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getWebappUrl_args : TBase
    {
      public getWebappUrl_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getWebappUrl_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getWebappUrl_result : TBase
    {
      private string _success;

      public string Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getWebappUrl_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.String) {
                  Success = iprot.ReadString();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getWebappUrl_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.String;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class openAXCenter_args : TBase
    {
      private OpenAXCenterEntryPoint _requestedFrom;
      private OpenAXCenterContext _context;

      public OpenAXCenterEntryPoint RequestedFrom
      {
        get { return _requestedFrom; }
        set { __isset.requestedFrom = true; this._requestedFrom = value; }
      }

      public OpenAXCenterContext Context
      {
        get { return _context; }
        set { __isset.context = true; this._context = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool requestedFrom;
        public bool context;
      }

      public openAXCenter_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.I32) {
                  RequestedFrom = (OpenAXCenterEntryPoint)iprot.ReadI32();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              case 2:
                if (field.Type == TType.Struct) {
                  Context = new OpenAXCenterContext();
                  Context.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("openAXCenter_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.requestedFrom) {
            field.Name = "requestedFrom";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32((int)RequestedFrom);
            oprot.WriteFieldEnd();
          }
          if (Context != null && __isset.context) {
            field.Name = "context";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Context.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class volumeMountStateChanged_args : TBase
    {
      private bool _currently_mounted;

      public bool Currently_mounted
      {
        get { return _currently_mounted; }
        set { __isset.currently_mounted = true; this._currently_mounted = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool currently_mounted;
      }

      public volumeMountStateChanged_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Bool) {
                  Currently_mounted = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("volumeMountStateChanged_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.currently_mounted) {
            field.Name = "currently_mounted";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Currently_mounted);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getAuthToken_args : TBase
    {
      public getAuthToken_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getAuthToken_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getAuthToken_result : TBase
    {
      private AuthTokenInfo _success;

      public AuthTokenInfo Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getAuthToken_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new AuthTokenInfo();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getAuthToken_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getFolderSyncStatus_args : TBase
    {
      public getFolderSyncStatus_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getFolderSyncStatus_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getFolderSyncStatus_result : TBase
    {
      private KnownFolderSyncStatus _success;

      public KnownFolderSyncStatus Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getFolderSyncStatus_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new KnownFolderSyncStatus();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getFolderSyncStatus_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class setFolderSyncEnabled_args : TBase
    {
      private bool _enabled;

      public bool Enabled
      {
        get { return _enabled; }
        set { __isset.enabled = true; this._enabled = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool enabled;
      }

      public setFolderSyncEnabled_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 1:
                if (field.Type == TType.Bool) {
                  Enabled = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("setFolderSyncEnabled_args");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.enabled) {
            field.Name = "enabled";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Enabled);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class setFolderSyncEnabled_result : TBase
    {
      private KnownFolderRedirectionResult _success;

      public KnownFolderRedirectionResult Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public setFolderSyncEnabled_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Struct) {
                  Success = new KnownFolderRedirectionResult();
                  Success.Read(iprot);
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("setFolderSyncEnabled_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (Success != null && __isset.success) {
            field.Name = "Success";
            field.Type = TType.Struct;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            Success.Write(oprot);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getSkipShareDialogOnCopySharedLink_args : TBase
    {
      public getSkipShareDialogOnCopySharedLink_args() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            TProtocolUtil.Skip(iprot, field.Type);
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getSkipShareDialogOnCopySharedLink_args");
          oprot.WriteStructBegin(struc);
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }

    [Serializable]
    public partial class getSkipShareDialogOnCopySharedLink_result : TBase
    {
      private bool _success;

      public bool Success
      {
        get { return _success; }
        set { __isset.success = true; this._success = value; }
      }

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public getSkipShareDialogOnCopySharedLink_result() {
      }

      public void Read(TProtocol iprot)
      {
        iprot.IncrementRecursionDepth();
        try
        {
          iprot.ReadStructBegin();
          while (true)
          {
            TField field = iprot.ReadFieldBegin();
            if (field.Type == TType.Stop) {
              break;
            }
            switch (field.ID)
            {
              case 0:
                if (field.Type == TType.Bool) {
                  Success = iprot.ReadBool();
                } else {
                  TProtocolUtil.Skip(iprot, field.Type);
                }
                break;
              default:
                TProtocolUtil.Skip(iprot, field.Type);
                break;
            }
            iprot.ReadFieldEnd();
          }
          iprot.ReadStructEnd();
        }
        finally
        {
          iprot.DecrementRecursionDepth();
        }
      }

      public void Write(TProtocol oprot)
      {
        oprot.IncrementRecursionDepth();
        try
        {
          TStruct struc = new TStruct("getSkipShareDialogOnCopySharedLink_result");
          oprot.WriteStructBegin(struc);
          TField field = new TField();
          if (__isset.success) {
            field.Name = "Success";
            field.Type = TType.Bool;
            field.ID = 0;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Success);
            oprot.WriteFieldEnd();
          }
          oprot.WriteFieldStop();
          oprot.WriteStructEnd();
        }
        finally
        {
          oprot.DecrementRecursionDepth();
        }
      }
    }
  }
}
