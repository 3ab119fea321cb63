/*
 * A blocking client for the store service, plus one argument wrapper and one result wrapper per
 * remote call. Each public call sends a Call message named after the method, with the request
 * wrapped as field 1 of its _args struct, and flushes the output transport. It then reads the
 * reply, which is either an exception message or a _result struct whose field 0 holds the
 * response. A recv_ method reads whatever message arrives next on the input protocol, so sends and
 * receives must stay paired and in order.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.store
{
  /// <summary>
  /// Store server (purchase log, WebGL store, receipt validation), reached over HTTP with the JSON protocol.
  /// </summary>
  public partial class StoreService {
    /// <summary>
    /// Holds the two protocols that every call writes to and reads from. No locking is done, so
    /// concurrent calls on one instance would interleave their messages on the shared streams.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// Uses one protocol for both directions. Dispose then finds iprot_ and oprot_ to be the same
      /// object and disposes it once.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Separate protocols allow requests and replies to use different transports; Dispose
      /// releases both of them.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// The sequence id placed in the header of each Call message that the send_ methods write.
      /// </summary>
      protected int seqid_;

      /// <summary>
      /// Exposes the same protocol objects the calls use, including their Transport, so callers
      /// reach the exact streams the calls run on.
      /// </summary>
      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      /// <summary>
      /// Becomes true after disposal, so the protocols are released at most once.
      /// </summary>
      private bool _IsDisposed;

      public void Dispose()
      {
        // Public disposal always takes the path that releases the protocols.
        Dispose(true);
      }

      /// <summary>
      /// When disposing is false, the protocols are left untouched and only the disposed flag
      /// changes; a subclass can override this to release its own resources.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          if (disposing) {
            if (iprot_ != null) iprot_.Dispose();
            // The reference comparison avoids disposing a shared protocol twice when the
            // single-protocol constructor was used.
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        _IsDisposed = true;
      }

      /// <summary>
      /// Makes one blocking round trip: the request is written and flushed before the reply is
      /// read. Any failure in either half reaches the caller as an exception.
      /// </summary>
      public WebGlStoreGetPurchaseUrlResponse getWebGlPurchaseUrl(global::WebGlStoreGetPurchaseUrlRequest request)
      {
        send_getWebGlPurchaseUrl(request);
        return recv_getWebGlPurchaseUrl();
      }

      public void send_getWebGlPurchaseUrl(global::WebGlStoreGetPurchaseUrlRequest request)
      {
        // The message name selects the server-side method, so it must match exactly. The Call type
        // marks a request that expects a reply.
        oprot_.WriteMessageBegin(new TMessage("getWebGlPurchaseUrl", TMessageType.Call, seqid_));
        getWebGlPurchaseUrl_args args = new getWebGlPurchaseUrl_args();
        // The request goes out as field 1 of the args struct. A null request leaves that field
        // out, and an empty struct is sent.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes the buffered message onto the transport; without it, the read below
        // could wait for a reply to a request that was never sent.
        oprot_.Transport.Flush();
      }

      public WebGlStoreGetPurchaseUrlResponse recv_getWebGlPurchaseUrl()
      {
        // Reads the reply header. An Exception type means the server reported a failure instead of
        // a result.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The message is closed before throwing, so the input protocol is left at a message
          // boundary for the next call.
          iprot_.ReadMessageEnd();
          throw x;
        }
        // The response arrives as field 0 of the _result struct, and its Read skips any other
        // fields.
        getWebGlPurchaseUrl_result result = new getWebGlPurchaseUrl_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // If field 0 was absent or had an unexpected type, success stays unset. The call then
        // throws MissingResult and never returns null.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "getWebGlPurchaseUrl failed: unknown result");
      }

      /// <summary>
      /// The request type here is found through ordinary namespace lookup, while
      /// getWebGlPurchaseUrl takes its request from the global namespace.
      /// </summary>
      public WebGlStoreGetWaitedPurchasesResponse getWebGlWaitedPurchases(WebGlStoreGetWaitedPurchasesRequest request)
      {
        send_getWebGlWaitedPurchases(request);
        return recv_getWebGlWaitedPurchases();
      }

      public void send_getWebGlWaitedPurchases(WebGlStoreGetWaitedPurchasesRequest request)
      {
        // Opens the Call envelope with the name getWebGlWaitedPurchases and the current seqid_.
        oprot_.WriteMessageBegin(new TMessage("getWebGlWaitedPurchases", TMessageType.Call, seqid_));
        getWebGlWaitedPurchases_args args = new getWebGlWaitedPurchases_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The message leaves only on this flush; the recv_ half relies on it having been sent.
        oprot_.Transport.Flush();
      }

      public WebGlStoreGetWaitedPurchasesResponse recv_getWebGlWaitedPurchases()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An exception reply carries a TApplicationException struct, which is read in full before
        // being rethrown.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        getWebGlWaitedPurchases_result result = new getWebGlWaitedPurchases_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Only a response actually decoded from field 0 is returned. An empty result struct falls
        // through to the MissingResult exception.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "getWebGlWaitedPurchases failed: unknown result");
      }

      /// <summary>
      /// Blocks until the matching reply has been read or an exception has been raised.
      /// </summary>
      public WebGlStoreGetAllPurchasesResponse getWebGlAllPurchases(WebGlStoreGetAllPurchasesRequest request)
      {
        send_getWebGlAllPurchases(request);
        return recv_getWebGlAllPurchases();
      }

      public void send_getWebGlAllPurchases(WebGlStoreGetAllPurchasesRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("getWebGlAllPurchases", TMessageType.Call, seqid_));
        getWebGlAllPurchases_args args = new getWebGlAllPurchases_args();
        // Assigning the property raises the args struct's flag, so a non-null request is always
        // written.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public WebGlStoreGetAllPurchasesResponse recv_getWebGlAllPurchases()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // Ending the message before throwing keeps later calls on this client reading from a
          // clean message boundary.
          iprot_.ReadMessageEnd();
          throw x;
        }
        getWebGlAllPurchases_result result = new getWebGlAllPurchases_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // If the reply held a field 0 that was not a struct, that field was skipped and this check
        // fails.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "getWebGlAllPurchases failed: unknown result");
      }

      /// <summary>
      /// Sends the market item-list request and waits for its response; this call does not overlap
      /// with any other call on the same client.
      /// </summary>
      public WebGlStoreMarketGetItemListResponse getWebGlMarketItemList(WebGlStoreMarketGetItemListRequest request)
      {
        send_getWebGlMarketItemList(request);
        return recv_getWebGlMarketItemList();
      }

      public void send_getWebGlMarketItemList(WebGlStoreMarketGetItemListRequest request)
      {
        // The method name is matched by the server, so renaming this string without renaming the
        // server method breaks the call.
        oprot_.WriteMessageBegin(new TMessage("getWebGlMarketItemList", TMessageType.Call, seqid_));
        getWebGlMarketItemList_args args = new getWebGlMarketItemList_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Nothing is sent until this flush, even though the args struct has already been written
        // to the protocol.
        oprot_.Transport.Flush();
      }

      public WebGlStoreMarketGetItemListResponse recv_getWebGlMarketItemList()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // Ending the message here keeps the input protocol positioned for the next reply once
          // the exception has been thrown.
          iprot_.ReadMessageEnd();
          throw x;
        }
        // The response struct is created only here, after the message has been confirmed not to be
        // an exception.
        getWebGlMarketItemList_result result = new getWebGlMarketItemList_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        // The text names the method, so a caller can tell which call returned an empty result.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "getWebGlMarketItemList failed: unknown result");
      }

      /// <summary>
      /// Confirms to the server that purchases were received, using the same blocking
      /// send-then-receive sequence.
      /// </summary>
      public WebGlStoreConfirmPurchasesReceivingResponse confirmPurchasesReceiving(WebGlStoreConfirmPurchasesReceivingRequest request)
      {
        send_confirmPurchasesReceiving(request);
        return recv_confirmPurchasesReceiving();
      }

      public void send_confirmPurchasesReceiving(WebGlStoreConfirmPurchasesReceivingRequest request)
      {
        // The Call type tells the receiver that a reply will follow, and
        // recv_confirmPurchasesReceiving waits for that reply.
        oprot_.WriteMessageBegin(new TMessage("confirmPurchasesReceiving", TMessageType.Call, seqid_));
        confirmPurchasesReceiving_args args = new confirmPurchasesReceiving_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flush must come after WriteMessageEnd so the complete envelope is sent as one message.
        oprot_.Transport.Flush();
      }

      public WebGlStoreConfirmPurchasesReceivingResponse recv_confirmPurchasesReceiving()
      {
        // The reply header is read first; its Type field decides between exception handling and
        // normal result decoding.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        confirmPurchasesReceiving_result result = new confirmPurchasesReceiving_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A server that replies with an empty struct produces MissingResult, not a default
        // response object.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "confirmPurchasesReceiving failed: unknown result");
      }

      /// <summary>
      /// Sends an Android validation request and returns the server's AndroidValidateResponse.
      /// </summary>
      public AndroidValidateResponse androidValidate(AndroidValidateRequest request)
      {
        send_androidValidate(request);
        return recv_androidValidate();
      }

      public void send_androidValidate(AndroidValidateRequest request)
      {
        // A new TMessage is built for each send; only seqid_ is shared between calls.
        oprot_.WriteMessageBegin(new TMessage("androidValidate", TMessageType.Call, seqid_));
        androidValidate_args args = new androidValidate_args();
        // The request object is placed into the args struct without being checked first; a null
        // request yields an args struct with no field 1.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // After this flush the request is on its way, and any transport error surfaces here rather
        // than in recv_androidValidate.
        oprot_.Transport.Flush();
      }

      public AndroidValidateResponse recv_androidValidate()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The exception has already been read in full, so ending the message is the last step
          // before it is rethrown.
          iprot_.ReadMessageEnd();
          throw x;
        }
        androidValidate_result result = new androidValidate_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Example: a reply whose result struct holds an AndroidValidateResponse in field 0 sets
        // success, and that object is returned.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "androidValidate failed: unknown result");
      }

      /// <summary>
      /// Sends an iOS validation request and blocks for its IosValidateResponse.
      /// </summary>
      public IosValidateResponse iosValidate(IosValidateRequest request)
      {
        send_iosValidate(request);
        return recv_iosValidate();
      }

      public void send_iosValidate(IosValidateRequest request)
      {
        // The name written here is the identifier the server uses to dispatch the call.
        oprot_.WriteMessageBegin(new TMessage("iosValidate", TMessageType.Call, seqid_));
        iosValidate_args args = new iosValidate_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The flush completes the send half; the method returns nothing, and the reply must be
        // read with recv_iosValidate.
        oprot_.Transport.Flush();
      }

      public IosValidateResponse recv_iosValidate()
      {
        // This reads whatever message comes next on the input, so it must pair with the most
        // recent send_iosValidate.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        // Decoding delegates to iosValidate_result.Read, which in turn calls
        // IosValidateResponse.Read for field 0.
        iosValidate_result result = new iosValidate_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        // A thrown MissingResult means the reply was a normal message without a usable response.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "iosValidate failed: unknown result");
      }

      /// <summary>
      /// Fetches every purchase for the user named in the request, returning
      /// StoreGetAllPurchasesResponse with its status and item list.
      /// </summary>
      public StoreGetAllPurchasesResponse storeGetAllPurchases(StoreGetAllPurchasesRequest request)
      {
        send_storeGetAllPurchases(request);
        return recv_storeGetAllPurchases();
      }

      public void send_storeGetAllPurchases(StoreGetAllPurchasesRequest request)
      {
        // A storeGetAllPurchases Call message is opened, carrying seqid_ in its header.
        oprot_.WriteMessageBegin(new TMessage("storeGetAllPurchases", TMessageType.Call, seqid_));
        storeGetAllPurchases_args args = new storeGetAllPurchases_args();
        // The StoreGetAllPurchasesRequest is written as a nested struct inside field 1, and it
        // writes its own UserUUID field.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public StoreGetAllPurchasesResponse recv_storeGetAllPurchases()
      {
        // The reply may be an exception or a regular message; only the regular case goes on to
        // decode purchase data.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        // Example: a reply with Status set and two items is read as field 0, whose struct then
        // reads its list of two StorePurchasedItem structs.
        storeGetAllPurchases_result result = new storeGetAllPurchases_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        // Raised when field 0 did not come back as a struct, so the response list was never
        // reached.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "storeGetAllPurchases failed: unknown result");
      }

      /// <summary>
      /// Logs a Google Play purchase on the server and returns the server's reply object.
      /// </summary>
      public LogGooglePlayPurchaseResponse logGooglePlayPurchase(LogGooglePlayPurchaseRequest request)
      {
        send_logGooglePlayPurchase(request);
        return recv_logGooglePlayPurchase();
      }

      public void send_logGooglePlayPurchase(LogGooglePlayPurchaseRequest request)
      {
        // The Call envelope for logGooglePlayPurchase is opened before any argument bytes are
        // written.
        oprot_.WriteMessageBegin(new TMessage("logGooglePlayPurchase", TMessageType.Call, seqid_));
        logGooglePlayPurchase_args args = new logGooglePlayPurchase_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The request must be flushed here; the blocking read that follows depends on it.
        oprot_.Transport.Flush();
      }

      public LogGooglePlayPurchaseResponse recv_logGooglePlayPurchase()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The order, read the exception and then end the message, consumes the whole failed
          // reply before control leaves.
          iprot_.ReadMessageEnd();
          throw x;
        }
        logGooglePlayPurchase_result result = new logGooglePlayPurchase_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is read only from field 0; any other field in the result struct has been
        // skipped.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "logGooglePlayPurchase failed: unknown result");
      }

      /// <summary>
      /// Logs an iOS purchase. The LogIOSPurchaseResponse returned carries a LogPurchaseResult when
      /// the server set one.
      /// </summary>
      public LogIOSPurchaseResponse logIOSPurchase(LogIOSPurchaseRequest request)
      {
        send_logIOSPurchase(request);
        return recv_logIOSPurchase();
      }

      public void send_logIOSPurchase(LogIOSPurchaseRequest request)
      {
        // The method name logIOSPurchase is written into the header so the server can route the
        // call.
        oprot_.WriteMessageBegin(new TMessage("logIOSPurchase", TMessageType.Call, seqid_));
        logIOSPurchase_args args = new logIOSPurchase_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing sends the whole message, args struct included, in one step.
        oprot_.Transport.Flush();
      }

      public LogIOSPurchaseResponse recv_logIOSPurchase()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // Closing the message first leaves no unread bytes of the exception reply behind for the
          // next call.
          iprot_.ReadMessageEnd();
          throw x;
        }
        logIOSPurchase_result result = new logIOSPurchase_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The returned response may itself have no Result set, which the caller can detect through
        // its __isset flag.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "logIOSPurchase failed: unknown result");
      }

      /// <summary>
      /// Logs a GameKit purchase through the same blocking request and reply sequence.
      /// </summary>
      public LogGameKitPurchaseResponse logGameKitPurchase(LogGameKitPurchaseRequest request)
      {
        send_logGameKitPurchase(request);
        return recv_logGameKitPurchase();
      }

      public void send_logGameKitPurchase(LogGameKitPurchaseRequest request)
      {
        // The Call message for logGameKitPurchase is opened here; the args struct follows inside
        // it.
        oprot_.WriteMessageBegin(new TMessage("logGameKitPurchase", TMessageType.Call, seqid_));
        logGameKitPurchase_args args = new logGameKitPurchase_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The output is flushed last, after the message end marker.
        oprot_.Transport.Flush();
      }

      public LogGameKitPurchaseResponse recv_logGameKitPurchase()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // After ReadMessageEnd the input is ready for another call, even though this call fails.
          iprot_.ReadMessageEnd();
          throw x;
        }
        logGameKitPurchase_result result = new logGameKitPurchase_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The response is returned only when field 0 decoded as a struct; otherwise the
        // MissingResult exception below is thrown.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "logGameKitPurchase failed: unknown result");
      }
    }

    [Serializable]
    public partial class getWebGlPurchaseUrl_args : TBase
    {
      private global::WebGlStoreGetPurchaseUrlRequest _request;

      /// <summary>
      /// Any assignment raises __isset.request, even an assignment of null. Write needs both the
      /// flag and a non-null value before it sends field 1.
      /// </summary>
      public global::WebGlStoreGetPurchaseUrlRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Only a struct-typed field 1 is decoded. The nested request reads itself from the
              // same stream, and anything else is skipped so the stream stays aligned.
              if (field.Type == TType.Struct) { Request = new global::WebGlStoreGetPurchaseUrlRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlPurchaseUrl_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An unset or null request produces an args struct that holds only the Stop marker.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlPurchaseUrl_result : TBase
    {
      private WebGlStoreGetPurchaseUrlResponse _success;

      /// <summary>
      /// recv_getWebGlPurchaseUrl reads this struct and returns Success only when __isset.success
      /// is true.
      /// </summary>
      public WebGlStoreGetPurchaseUrlResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // Field 0 holds the return value. A reply without it reaches Stop with success unset,
            // and recv_ turns that into MissingResult.
            case 0:
              if (field.Type == TType.Struct) { Success = new WebGlStoreGetPurchaseUrlResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlPurchaseUrl_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Write mirrors Read and sends field 0 only when a non-null response has been assigned.
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlWaitedPurchases_args : TBase
    {
      private WebGlStoreGetWaitedPurchasesRequest _request;

      /// <summary>
      /// send_getWebGlWaitedPurchases fills this property and then calls Write.
      /// </summary>
      public WebGlStoreGetWaitedPurchasesRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // The nested request object is created before its Read, so a previous Request is
              // replaced rather than updated.
              if (field.Type == TType.Struct) { Request = new WebGlStoreGetWaitedPurchasesRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlWaitedPurchases_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field 1 is written only for an assigned, non-null request.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlWaitedPurchases_result : TBase
    {
      private WebGlStoreGetWaitedPurchasesResponse _success;

      /// <summary>
      /// Setting Success marks it as present; recv_getWebGlWaitedPurchases uses only that flag to
      /// decide between returning and throwing.
      /// </summary>
      public WebGlStoreGetWaitedPurchasesResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Field 0 is expected to be a struct, and any other type leaves Success unset.
              if (field.Type == TType.Struct) { Success = new WebGlStoreGetWaitedPurchasesResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlWaitedPurchases_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlAllPurchases_args : TBase
    {
      private WebGlStoreGetAllPurchasesRequest _request;

      /// <summary>
      /// Wraps the all-purchases request as field 1 for send_getWebGlAllPurchases.
      /// </summary>
      public WebGlStoreGetAllPurchasesRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Unknown field IDs fall to the default branch and are skipped along with their
              // contents.
              if (field.Type == TType.Struct) { Request = new WebGlStoreGetAllPurchasesRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlAllPurchases_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The nested request writes its own fields between this field's begin and end markers.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlAllPurchases_result : TBase
    {
      private WebGlStoreGetAllPurchasesResponse _success;

      /// <summary>
      /// Filled by Read during recv_getWebGlAllPurchases; a missing field 0 leaves both the value
      /// and the flag unset.
      /// </summary>
      public WebGlStoreGetAllPurchasesResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A struct in field 0 is decoded by WebGlStoreGetAllPurchasesResponse.Read before
              // the loop reads the next field header.
              if (field.Type == TType.Struct) { Success = new WebGlStoreGetAllPurchasesResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlAllPurchases_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlMarketItemList_args : TBase
    {
      private WebGlStoreMarketGetItemListRequest _request;

      /// <summary>
      /// Wraps the market item-list request; the _args struct name is written as the struct header.
      /// </summary>
      public WebGlStoreMarketGetItemListRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A field 1 that is not a struct is skipped whole, so the next header read starts at
              // the right position.
              if (field.Type == TType.Struct) { Request = new WebGlStoreMarketGetItemListRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlMarketItemList_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The Stop marker after this block is always written, even when no field precedes it.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getWebGlMarketItemList_result : TBase
    {
      private WebGlStoreMarketGetItemListResponse _success;

      /// <summary>
      /// recv_getWebGlMarketItemList returns this value only when __isset.success is true.
      /// </summary>
      public WebGlStoreMarketGetItemListResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A new response object is allocated for each field 0 that is read, so a repeated
              // field 0 keeps only the last value.
              if (field.Type == TType.Struct) { Success = new WebGlStoreMarketGetItemListResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getWebGlMarketItemList_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class confirmPurchasesReceiving_args : TBase
    {
      private WebGlStoreConfirmPurchasesReceivingRequest _request;

      /// <summary>
      /// Holds the confirmation request for send_confirmPurchasesReceiving to write.
      /// </summary>
      public WebGlStoreConfirmPurchasesReceivingRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // The nested confirmation request consumes its own fields up to its Stop marker
              // before this loop continues.
              if (field.Type == TType.Struct) { Request = new WebGlStoreConfirmPurchasesReceivingRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("confirmPurchasesReceiving_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Leaving the request null makes the call send an empty argument struct.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class confirmPurchasesReceiving_result : TBase
    {
      private WebGlStoreConfirmPurchasesReceivingResponse _success;

      /// <summary>
      /// Success stays unflagged until Read finds a struct in field 0.
      /// </summary>
      public WebGlStoreConfirmPurchasesReceivingResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Any field other than ID 0 is skipped, so extra fields in the reply do not disturb
              // decoding.
              if (field.Type == TType.Struct) { Success = new WebGlStoreConfirmPurchasesReceivingResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("confirmPurchasesReceiving_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class androidValidate_args : TBase
    {
      private AndroidValidateRequest _request;

      /// <summary>
      /// Carries the Android validation request as field 1.
      /// </summary>
      public AndroidValidateRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Example: a field 1 that arrives as a string is skipped, leaving Request null and
              // __isset.request false.
              if (field.Type == TType.Struct) { Request = new AndroidValidateRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("androidValidate_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The flag and non-null tests together decide whether field 1 appears on the wire.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class androidValidate_result : TBase
    {
      private AndroidValidateResponse _success;

      /// <summary>
      /// recv_androidValidate reads this struct and returns Success when it is marked present.
      /// </summary>
      public AndroidValidateResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // The nested AndroidValidateResponse reads itself from the same protocol once it has
              // been created.
              if (field.Type == TType.Struct) { Success = new AndroidValidateResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("androidValidate_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class iosValidate_args : TBase
    {
      private IosValidateRequest _request;

      /// <summary>
      /// Carries the iOS validation request as field 1 for send_iosValidate.
      /// </summary>
      public IosValidateRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Read stops at the first Stop marker, so fields after it belong to the enclosing
              // message.
              if (field.Type == TType.Struct) { Request = new IosValidateRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("iosValidate_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An unset request leaves the args struct empty apart from its Stop marker.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class iosValidate_result : TBase
    {
      private IosValidateResponse _success;

      /// <summary>
      /// A reply is counted as successful only when this property was assigned during Read.
      /// </summary>
      public IosValidateResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A struct-typed field 0 becomes a fresh IosValidateResponse; any other type is
              // skipped.
              if (field.Type == TType.Struct) { Success = new IosValidateResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("iosValidate_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class storeGetAllPurchases_args : TBase
    {
      private StoreGetAllPurchasesRequest _request;

      /// <summary>
      /// Carries StoreGetAllPurchasesRequest, which holds UserUUID, as field 1.
      /// </summary>
      public StoreGetAllPurchasesRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // The nested request's Read handles its own UserUUID field, skipping it as well if
              // the type is wrong.
              if (field.Type == TType.Struct) { Request = new StoreGetAllPurchasesRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("storeGetAllPurchases_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Only an assigned, non-null request is written, and it then writes its own fields inside
        // field 1.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class storeGetAllPurchases_result : TBase
    {
      private StoreGetAllPurchasesResponse _success;

      /// <summary>
      /// recv_storeGetAllPurchases returns this value; its own Status and item list carry their own
      /// set flags.
      /// </summary>
      public StoreGetAllPurchasesResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Reading field 0 pulls in the whole purchases response, including every
              // StorePurchasedItem in its list.
              if (field.Type == TType.Struct) { Success = new StoreGetAllPurchasesResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("storeGetAllPurchases_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logGooglePlayPurchase_args : TBase
    {
      private LogGooglePlayPurchaseRequest _request;

      /// <summary>
      /// Wraps the Google Play log request as field 1.
      /// </summary>
      public LogGooglePlayPurchaseRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Skipping mistyped or unknown fields keeps decoding working when the sender
              // includes fields this struct does not know.
              if (field.Type == TType.Struct) { Request = new LogGooglePlayPurchaseRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logGooglePlayPurchase_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The begin and end markers around Request.Write frame the nested struct within this one.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logGooglePlayPurchase_result : TBase
    {
      private LogGooglePlayPurchaseResponse _success;

      /// <summary>
      /// recv_logGooglePlayPurchase checks the flag that this setter raises.
      /// </summary>
      public LogGooglePlayPurchaseResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Only field 0 is decoded; a reply that holds only other fields leaves Success
              // unset.
              if (field.Type == TType.Struct) { Success = new LogGooglePlayPurchaseResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logGooglePlayPurchase_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logIOSPurchase_args : TBase
    {
      private LogIOSPurchaseRequest _request;

      /// <summary>
      /// Wraps the iOS purchase-log request as field 1 for send_logIOSPurchase.
      /// </summary>
      public LogIOSPurchaseRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A struct-typed field 1 becomes a new LogIOSPurchaseRequest that reads its own
              // fields.
              if (field.Type == TType.Struct) { Request = new LogIOSPurchaseRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logIOSPurchase_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Assigning null to Request raises the flag, but the null test still keeps field 1 off the
        // wire.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logIOSPurchase_result : TBase
    {
      private LogIOSPurchaseResponse _success;

      /// <summary>
      /// Holds the LogIOSPurchaseResponse, whose own Read decodes its LogPurchaseResult field.
      /// </summary>
      public LogIOSPurchaseResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // The nested LogIOSPurchaseResponse reads until its own Stop marker, then this loop
              // resumes.
              if (field.Type == TType.Struct) { Success = new LogIOSPurchaseResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logIOSPurchase_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logGameKitPurchase_args : TBase
    {
      private LogGameKitPurchaseRequest _request;

      /// <summary>
      /// Wraps the GameKit purchase-log request as field 1.
      /// </summary>
      public LogGameKitPurchaseRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Reading field 1 replaces any earlier Request with a newly read one.
              if (field.Type == TType.Struct) { Request = new LogGameKitPurchaseRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logGameKitPurchase_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // As in the other args structs, an absent request yields only the Stop marker.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class logGameKitPurchase_result : TBase
    {
      private LogGameKitPurchaseResponse _success;

      /// <summary>
      /// recv_logGameKitPurchase returns Success only when this setter has run during Read.
      /// </summary>
      public LogGameKitPurchaseResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A field 0 of a non-struct type is skipped, which makes the call end in
              // MissingResult.
              if (field.Type == TType.Struct) { Success = new LogGameKitPurchaseResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("logGameKitPurchase_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The response is written as field 0 only when it is assigned and non-null.
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }
  }
}
