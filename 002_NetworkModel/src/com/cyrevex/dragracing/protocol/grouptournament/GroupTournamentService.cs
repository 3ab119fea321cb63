/*
 * Implements the client side of a blocking request/response service on Thrift. Each operation
 * writes a Call message that wraps the request in an `_args` struct, flushes the output transport,
 * and then reads the reply into a matching `_result` struct. The result holds either a success
 * value in field 0 or a `ServiceException` in field 1. The receive method returns the first,
 * throws the second, and throws a `TApplicationException` when the server replied with an
 * exception message or with neither field. All operations share one input and one output protocol,
 * so each send must be followed by its receive before the next call on the same client. Disposing
 * the client releases both protocols.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  /// <summary>
  /// Group tournament (leagues) server, reached over HTTP with the compact protocol.
  /// </summary>
  public partial class GroupTournamentService {
    /// <summary>
    /// Holds one input and one output protocol and runs one call at a time on them. It has no
    /// locking, so concurrent calls on one instance would interleave their messages on the same
    /// streams.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// Uses the same protocol object for writing requests and reading replies. `Dispose` sees
      /// that both fields hold the same reference and releases it only once.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Lets requests and replies go through different protocol objects. Both must be non-null
      /// before any call, because the send and receive methods dereference them without checks.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      /// <summary>
      /// Read side, used only by the `recv_` methods. Each of them consumes exactly one message
      /// from it.
      /// </summary>
      protected TProtocol iprot_;
      /// <summary>
      /// Write side, used only by the `send_` methods. Each of them writes one whole message and
      /// flushes its transport.
      /// </summary>
      protected TProtocol oprot_;
      /// <summary>
      /// Written into the header of every outgoing Call. Nothing in this class assigns it, so every
      /// message carries the same value, and replies are matched to calls only by their order.
      /// </summary>
      protected int seqid_;

      /// <summary>
      /// Exposes the underlying protocols, for example so a caller can reach their transports.
      /// Using them directly between a send and its receive would disturb the message stream.
      /// </summary>
      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      /// <summary>
      /// Guards `Dispose(bool)` so that repeated calls do nothing after the first.
      /// </summary>
      private bool _IsDisposed;

      /// <summary>
      /// Public entry point of the dispose pattern. It passes `true` so that both protocols are
      /// released.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// Releases the protocols only on the first call and only when `disposing` is true. A call
      /// with `false` marks the client as disposed without touching them.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          if (disposing) {
            // Each protocol disposes itself, and with it whatever transport it owns.
            if (iprot_ != null) iprot_.Dispose();
            // The reference comparison matters for clients built with the one-argument
            // constructor. There both fields hold the same protocol, and disposing it twice would
            // be avoided here.
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        // Set outside the `disposing` branch, so after `Dispose(false)` a later `Dispose(true)` no
        // longer releases the protocols.
        _IsDisposed = true;
      }

      /// <summary>
      /// Blocking round trip: the request is written and flushed, then the call waits for the
      /// reply. Transport errors, `TApplicationException` and `ServiceException` from the receive
      /// step all propagate to the caller unchanged.
      /// </summary>
      public GetStateResponse getState(GetStateRequest request)
      {
        send_getState(request);
        return recv_getState();
      }

      /// <summary>
      /// Can be used alone when the reply is read later with `recv_getState`. Until that receive,
      /// no other call may use this client.
      /// </summary>
      public void send_getState(GetStateRequest request)
      {
        // The server dispatches on the name in this header, so the string must match the operation
        // name the server knows. `TMessageType.Call` marks a message that expects a reply.
        oprot_.WriteMessageBegin(new TMessage("getState", TMessageType.Call, seqid_));
        getState_args args = new getState_args();
        // A null request still produces a valid message. `getState_args.Write` then omits field 1
        // and sends an empty struct.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Many transports buffer writes, so without this flush the request might never leave the
        // client. The following receive would then wait indefinitely.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Must run after `send_getState` on the same client, reading the next message on the input
      /// protocol.
      /// </summary>
      public GetStateResponse recv_getState()
      {
        // Only the message type from this header is checked. Its name and sequence id are not
        // compared with the call that was sent.
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception message means the server could not produce a normal result, for example an
        // unknown method. Its body is a `TApplicationException` rather than a result struct.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // Ends the message before throwing, so the input protocol is left at a message boundary.
          iprot_.ReadMessageEnd();
          throw x;
        }
        getState_result result = new getState_result();
        // Fills `Success` or `Se` through their setters, which also set the matching `__isset`
        // flags tested below.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The success value is checked first, so a reply carrying both fields returns the value
        // and ignores the exception.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // The service's declared error is thrown as the deserialized `ServiceException` object
          // itself.
          throw result.Se;
        }
        // Reached when the result struct held neither recognised field. This happens with an empty
        // struct, or when fields 0 and 1 came with a non-struct type and were skipped by `Read`.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "getState failed: unknown result");
      }

      /// <summary>
      /// Round trip for the leaderboard-player operation. It blocks until `recv_leaderboardPlayer`
      /// returns or throws.
      /// </summary>
      public GroupTournamentLeaderboardGetPlayerResponse leaderboardPlayer(GroupTournamentLeaderboardGetPlayerRequest request)
      {
        send_leaderboardPlayer(request);
        return recv_leaderboardPlayer();
      }

      public void send_leaderboardPlayer(GroupTournamentLeaderboardGetPlayerRequest request)
      {
        // The header name `leaderboardPlayer` selects this operation on the server. A null request
        // yields an args struct without field 1.
        oprot_.WriteMessageBegin(new TMessage("leaderboardPlayer", TMessageType.Call, seqid_));
        leaderboardPlayer_args args = new leaderboardPlayer_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // The flush hands the buffered request to the transport before the client starts waiting
        // for a reply.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Consumes one reply in the same order as the other receive methods: exception message, then
      /// success, then `ServiceException`, then a missing-result error.
      /// </summary>
      public GroupTournamentLeaderboardGetPlayerResponse recv_leaderboardPlayer()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        leaderboardPlayer_result result = new leaderboardPlayer_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Only a reply whose field 0 held a struct gets here, because `Read` sets `Success` only
        // in that case.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // The message names the operation, so a missing result can be told apart from those of
        // other calls.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "leaderboardPlayer failed: unknown result");
      }

      /// <summary>
      /// Round trip for the leaderboard operation, with the same ordering rule: no other call on
      /// this client until the reply is read.
      /// </summary>
      public GroupTournamentLeaderboardResponse leaderboard(GroupTournamentLeaderboardRequest request)
      {
        send_leaderboard(request);
        return recv_leaderboard();
      }

      public void send_leaderboard(GroupTournamentLeaderboardRequest request)
      {
        // Sent under the name `leaderboard`, distinct from `leaderboardPlayer`, so the two
        // requests reach different server handlers.
        oprot_.WriteMessageBegin(new TMessage("leaderboard", TMessageType.Call, seqid_));
        leaderboard_args args = new leaderboard_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the leaderboard reply. A server exception message is turned into a thrown
      /// `TApplicationException` after the message is closed.
      /// </summary>
      public GroupTournamentLeaderboardResponse recv_leaderboard()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        leaderboard_result result = new leaderboard_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success takes precedence over `Se` when both were read.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "leaderboard failed: unknown result");
      }

      /// <summary>
      /// Round trip for the lottery operation. The reply's `GroupTournamentLotteryResponse` is
      /// returned only when field 0 was present.
      /// </summary>
      public GroupTournamentLotteryResponse lottery(GroupTournamentLotteryRequest request)
      {
        send_lottery(request);
        return recv_lottery();
      }

      public void send_lottery(GroupTournamentLotteryRequest request)
      {
        // Header name `lottery`. The args struct wraps the request as field 1.
        oprot_.WriteMessageBegin(new TMessage("lottery", TMessageType.Call, seqid_));
        lottery_args args = new lottery_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads one lottery reply. Any trailing unknown fields in the result are skipped by
      /// `lottery_result.Read`.
      /// </summary>
      public GroupTournamentLotteryResponse recv_lottery()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        lottery_result result = new lottery_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        // A `ServiceException` is thrown only when no success value was read.
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "lottery failed: unknown result");
      }

      /// <summary>
      /// Round trip for `startNewStage`. Like the other operations it blocks the caller until the
      /// reply is read.
      /// </summary>
      public GroupTournamentStartNewStageResponse startNewStage(GroupTournamentStartNewStageRequest request)
      {
        send_startNewStage(request);
        return recv_startNewStage();
      }

      public void send_startNewStage(GroupTournamentStartNewStageRequest request)
      {
        // Header name `startNewStage`. The server's reply is expected to be a
        // `startNewStage_result` struct.
        oprot_.WriteMessageBegin(new TMessage("startNewStage", TMessageType.Call, seqid_));
        startNewStage_args args = new startNewStage_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the `startNewStage` reply, following the same order of checks as `recv_getState`.
      /// </summary>
      public GroupTournamentStartNewStageResponse recv_startNewStage()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        startNewStage_result result = new startNewStage_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Covers a reply that carried neither a success value nor a `ServiceException`.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "startNewStage failed: unknown result");
      }

      /// <summary>
      /// Round trip for `moveToNextGroup`. It returns the server's `MoveToNextGroupResponse` or
      /// throws.
      /// </summary>
      public MoveToNextGroupResponse moveToNextGroup(MoveToNextGroupRequest request)
      {
        send_moveToNextGroup(request);
        return recv_moveToNextGroup();
      }

      public void send_moveToNextGroup(MoveToNextGroupRequest request)
      {
        // Header name `moveToNextGroup`. The request is wrapped as field 1 of
        // `moveToNextGroup_args`.
        oprot_.WriteMessageBegin(new TMessage("moveToNextGroup", TMessageType.Call, seqid_));
        moveToNextGroup_args args = new moveToNextGroup_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Consumes exactly one reply message, so any earlier unread reply on this protocol would be
      /// mistaken for this one.
      /// </summary>
      public MoveToNextGroupResponse recv_moveToNextGroup()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        moveToNextGroup_result result = new moveToNextGroup_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        // The service error arrives in field 1 and is thrown to the caller as it was read.
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "moveToNextGroup failed: unknown result");
      }

      /// <summary>
      /// Round trip for `processRaceResult`. It blocks until the reply arrives.
      /// </summary>
      public ProcessRaceResultResponse processRaceResult(ProcessRaceResultRequest request)
      {
        send_processRaceResult(request);
        return recv_processRaceResult();
      }

      public void send_processRaceResult(ProcessRaceResultRequest request)
      {
        // Header name `processRaceResult`. It is followed by the args struct and the end of the
        // message.
        oprot_.WriteMessageBegin(new TMessage("processRaceResult", TMessageType.Call, seqid_));
        processRaceResult_args args = new processRaceResult_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the `processRaceResult` reply. The exception-message branch, the success branch and
      /// the error branches behave as in the other receive methods.
      /// </summary>
      public ProcessRaceResultResponse recv_processRaceResult()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        processRaceResult_result result = new processRaceResult_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Thrown when the result struct had no usable field 0 or field 1.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "processRaceResult failed: unknown result");
      }
    }

    [Serializable]
    public partial class getState_args : TBase
    {
      /// <summary>
      /// Backing store for field 1. It stays null until the setter or `Read` assigns it.
      /// </summary>
      private GetStateRequest _request;

      /// <summary>
      /// The setter marks the field as set even when it is given null. `Write` still omits it in
      /// that case because it also tests for null.
      /// </summary>
      public GetStateRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      /// <summary>
      /// Public per-field flags telling which fields were assigned. `Isset` is a struct, so copying
      /// `__isset` copies the flags rather than sharing them.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Reads fields until the Stop marker. A struct-typed field 1 becomes `Request`, and every
      /// other field is skipped, so unknown extra fields do not break decoding.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A field 1 of the wrong type is skipped rather than rejected, which leaves
              // `Request` unset.
              if (field.Type == TType.Struct) { Request = new GetStateRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            // `TProtocolUtil.Skip` consumes a whole value of the given type, so the stream stays
            // aligned for the next field header.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // Each field is closed before the next header is read, as the protocol expects.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes only the fields that are both non-null and flagged as set, then the Stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getState_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field id 1 and type Struct must match what `Read` on the other side expects. A different
        // id would be skipped there.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        // The Stop marker ends the loop in the peer's `Read`. Without it the reader would run into
        // the following bytes.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class getState_result : TBase
    {
      /// <summary>
      /// Field 0 carries the normal reply.
      /// </summary>
      private GetStateResponse _success;
      /// <summary>
      /// Field 1 carries the service's declared error. Normally only one of the two is present in a
      /// reply.
      /// </summary>
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// Setting `Success` raises `__isset.success`, which `recv_getState` tests before it tests
      /// `se`.
      /// </summary>
      public GetStateResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      /// <summary>
      /// Flags for both fields. `Read` sets them through the property setters, only for fields it
      /// actually decoded.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Decodes the reply body: id 0 into `Success`, id 1 into `Se`, and anything else is skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // Id 0 holds the success value in every result struct in this file, which keeps it
            // apart from the error ids starting at 1.
            case 0:
              if (field.Type == TType.Struct) { Success = new GetStateResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            // A fresh `ServiceException` is created and filled from the stream, so each reply
            // yields its own exception object.
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("getState_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A success value is written only when present. A server reporting an error leaves it
        // null, so field 0 is omitted.
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        // If both fields are set, both are written, in id order 0 then 1.
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class leaderboardPlayer_args : TBase
    {
      private GroupTournamentLeaderboardGetPlayerRequest _request;

      /// <summary>
      /// Assigning a request, even null, sets `__isset.request`. `Write` sends field 1 only for a
      /// non-null value.
      /// </summary>
      public GroupTournamentLeaderboardGetPlayerRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Accepts only a struct-typed field 1 as `GroupTournamentLeaderboardGetPlayerRequest`. Other
      /// fields are skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new GroupTournamentLeaderboardGetPlayerRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Emits field 1 when set and always ends with Stop, so an empty request still forms a
      /// complete struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("leaderboardPlayer_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class leaderboardPlayer_result : TBase
    {
      private GroupTournamentLeaderboardGetPlayerResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// `Success` holds a `GroupTournamentLeaderboardGetPlayerResponse`. Its setter feeds the flag
      /// that `recv_leaderboardPlayer` checks first.
      /// </summary>
      public GroupTournamentLeaderboardGetPlayerResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Same id scheme as `getState_result`: 0 for the response, 1 for `ServiceException`, and
      /// skipping for the rest.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new GroupTournamentLeaderboardGetPlayerResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes whichever of the two fields are set and non-null, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("leaderboardPlayer_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class leaderboard_args : TBase
    {
      private GroupTournamentLeaderboardRequest _request;

      /// <summary>
      /// The request type here is `GroupTournamentLeaderboardRequest`, not the player variant used
      /// by `leaderboardPlayer_args`.
      /// </summary>
      public GroupTournamentLeaderboardRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes field 1 into a new `GroupTournamentLeaderboardRequest`. A mismatched type leaves
      /// `Request` unset.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new GroupTournamentLeaderboardRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// The struct name passed to `WriteStructBegin` is informational for the protocol. Readers
      /// here match fields by id, not by name.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("leaderboard_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class leaderboard_result : TBase
    {
      private GroupTournamentLeaderboardResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// Holds the `GroupTournamentLeaderboardResponse` that `recv_leaderboard` returns.
      /// </summary>
      public GroupTournamentLeaderboardResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Id 0 is read as the leaderboard response and id 1 as `ServiceException`. Repeated ids
      /// would simply overwrite the earlier value.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new GroupTournamentLeaderboardResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Success is written before the exception, each only when its flag is set and its value is
      /// not null.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("leaderboard_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class lottery_args : TBase
    {
      private GroupTournamentLotteryRequest _request;

      /// <summary>
      /// Assigning sets the flag used by `Write`. A null assignment still leaves the field out of
      /// the message.
      /// </summary>
      public GroupTournamentLotteryRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Reads `GroupTournamentLotteryRequest` from field 1 and skips anything else.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new GroupTournamentLotteryRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Produces the lottery call body: field 1 if present, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("lottery_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class lottery_result : TBase
    {
      private GroupTournamentLotteryResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// `GroupTournamentLotteryResponse` read from field 0 ends up here.
      /// </summary>
      public GroupTournamentLotteryResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Fills `Success` from id 0 or `Se` from id 1. Any other id is consumed and discarded.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new GroupTournamentLotteryResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Serialises the lottery reply with the same success-then-error field order.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("lottery_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class startNewStage_args : TBase
    {
      private GroupTournamentStartNewStageRequest _request;

      /// <summary>
      /// Backs field 1 of the `startNewStage` call. The setter keeps `__isset.request` in step with
      /// assignments.
      /// </summary>
      public GroupTournamentStartNewStageRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes `GroupTournamentStartNewStageRequest` from field 1. Unknown or mistyped fields are
      /// skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new GroupTournamentStartNewStageRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 only when a non-null request was assigned, and always ends with Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("startNewStage_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class startNewStage_result : TBase
    {
      private GroupTournamentStartNewStageResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// `GroupTournamentStartNewStageResponse` is returned by `recv_startNewStage` when this is
      /// set.
      /// </summary>
      public GroupTournamentStartNewStageResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Id 0 becomes the stage response and id 1 the `ServiceException`.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new GroupTournamentStartNewStageResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Emits the set fields in id order, followed by Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("startNewStage_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class moveToNextGroup_args : TBase
    {
      private MoveToNextGroupRequest _request;

      /// <summary>
      /// Holds the `MoveToNextGroupRequest` sent as field 1.
      /// </summary>
      public MoveToNextGroupRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Reads field 1 as `MoveToNextGroupRequest` when its type is Struct, and skips it otherwise.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new MoveToNextGroupRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// An unset or null request produces only the Stop marker inside the struct.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("moveToNextGroup_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class moveToNextGroup_result : TBase
    {
      private MoveToNextGroupResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// Carries the `MoveToNextGroupResponse` for a successful reply.
      /// </summary>
      public MoveToNextGroupResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Decodes id 0 or id 1, whichever the server sent. Both may be present, and
      /// `recv_moveToNextGroup` then prefers id 0.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new MoveToNextGroupResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes `success` and then `se`, each guarded by its flag and a null check.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("moveToNextGroup_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class processRaceResult_args : TBase
    {
      private ProcessRaceResultRequest _request;

      /// <summary>
      /// Field 1 of the `processRaceResult` call, holding a `ProcessRaceResultRequest`.
      /// </summary>
      public ProcessRaceResultRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Reads the race-result request from field 1. The loop ends only at the Stop marker written
      /// by the peer's `Write`.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ProcessRaceResultRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the race-result request when set, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("processRaceResult_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class processRaceResult_result : TBase
    {
      private ProcessRaceResultResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      /// <summary>
      /// Set from field 0 of the reply and returned by `recv_processRaceResult`.
      /// </summary>
      public ProcessRaceResultResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Id 0 is read as `ProcessRaceResultResponse` and id 1 as `ServiceException`. Mistyped or
      /// unknown fields are skipped so the stream stays aligned.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ProcessRaceResultResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Serialises the race-result reply: success first, then the error, each only when set and
      /// non-null, and Stop last.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("processRaceResult_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        if (Se != null && __isset.se) {
          field.Name = "se"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Se.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }
  }
}
