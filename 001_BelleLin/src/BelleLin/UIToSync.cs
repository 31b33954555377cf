using System;
using System.Collections.Generic;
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
    }
  }
}
