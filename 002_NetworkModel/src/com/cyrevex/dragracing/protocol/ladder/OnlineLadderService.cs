/*
 * Defines a blocking client for four ladder calls, racePrepare, purchaseAttempts, raceStart and
 * raceEnd, plus an argument struct and a result struct for each. Every call writes a Call message
 * whose body is an _args struct wrapping the request, flushes the transport, then reads the reply
 * message and decodes an _result struct. The result carries either a success response in field 0
 * or a ServiceException in field 1. The client returns the first, throws the second, and raises a
 * missing-result error when neither arrived. Each send must be paired, in order, with its receive
 * on the same protocols.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.ladder
{
  /// <summary>
  /// Online ladder server, reached over HTTP with the compact protocol.
  /// </summary>
  public partial class OnlineLadderService {
    /// <summary>
    /// All calls share one protocol pair, so each send must be followed by its matching receive
    /// before another call starts on this instance.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// Single-protocol form: the same object reads and writes, and Dispose detects this so it
      /// does not close the object twice.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Two-protocol form: input and output may be different objects, and Dispose then closes
      /// both.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Sequence id written into every outgoing message header; the recv methods read the reply
      /// header without comparing its id.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      private bool _IsDisposed;

      /// <summary>
      /// Disposes both protocols; a second call does nothing because _IsDisposed is already set.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);
      }

      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          // When disposing is false, only the flag is set and the protocols are not touched.
          if (disposing) {
            if (iprot_ != null) iprot_.Dispose();
            // Skips oprot_ when it is the same object as iprot_, so the single-protocol
            // constructor does not dispose it twice.
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        _IsDisposed = true;
      }

      /// <summary>
      /// Blocking round trip: writes the request, then waits for the reply and decodes it; an
      /// exception from either half reaches the caller.
      /// </summary>
      public RacePrepareResponse racePrepare(RacePrepareRequest request)
      {
        send_racePrepare(request);
        return recv_racePrepare();
      }

      public void send_racePrepare(RacePrepareRequest request)
      {
        // The server dispatches on this name, so it must match the server's method name exactly.
        // The Call type means a reply is expected.
        oprot_.WriteMessageBegin(new TMessage("racePrepare", TMessageType.Call, seqid_));
        racePrepare_args args = new racePrepare_args();
        // Setting Request raises its flag, but a null request still leaves the args body empty on
        // the wire, because Write requires a non-null value.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flush sends whatever the transport has buffered; until then the server may not have the
        // call while recv waits for a reply.
        oprot_.Transport.Flush();
      }

      public RacePrepareResponse recv_racePrepare()
      {
        // The reply header is read first; a message of type Exception carries a
        // TApplicationException instead of a result struct.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          // The message end is consumed before throwing, so the protocol is positioned after this
          // reply.
          iprot_.ReadMessageEnd();
          throw x;
        }
        racePrepare_result result = new racePrepare_result();
        // The result fields are parsed before ReadMessageEnd, which keeps the protocol aligned on
        // the message.
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked before se, so if a reply flagged both, the response is returned and
        // the exception is ignored.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // The exception is thrown to the caller as the same object read from the wire.
          throw result.Se;
        }
        // Reached when the reply had neither field, for example a body with only a Stop marker, or
        // a success field of the wrong type that Read skipped.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "racePrepare failed: unknown result");
      }

      /// <summary>
      /// Follows the same send-then-receive pattern as racePrepare, using purchaseAttempts_args and
      /// purchaseAttempts_result.
      /// </summary>
      public PurchaseAttemptsResponse purchaseAttempts(PurchaseAttemptsRequest request)
      {
        send_purchaseAttempts(request);
        return recv_purchaseAttempts();
      }

      public void send_purchaseAttempts(PurchaseAttemptsRequest request)
      {
        // The server dispatches on the method name written here, so it must match exactly.
        oprot_.WriteMessageBegin(new TMessage("purchaseAttempts", TMessageType.Call, seqid_));
        purchaseAttempts_args args = new purchaseAttempts_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Decodes the purchaseAttempts reply by the same rules: exception message first, then
      /// success, then se, and otherwise a missing-result error.
      /// </summary>
      public PurchaseAttemptsResponse recv_purchaseAttempts()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        // A new result struct is used for each call, so flags from an earlier reply never carry
        // over.
        purchaseAttempts_result result = new purchaseAttempts_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "purchaseAttempts failed: unknown result");
      }

      /// <summary>
      /// Round trip for raceStart; argument and result handling mirror racePrepare.
      /// </summary>
      public RaceStartResponse raceStart(RaceStartRequest request)
      {
        send_raceStart(request);
        return recv_raceStart();
      }

      public void send_raceStart(RaceStartRequest request)
      {
        // The message header names raceStart, with type Call and the current seqid_.
        oprot_.WriteMessageBegin(new TMessage("raceStart", TMessageType.Call, seqid_));
        raceStart_args args = new raceStart_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the raceStart reply; Read raises the success flag only when field 0 arrives as a
      /// struct.
      /// </summary>
      public RaceStartResponse recv_raceStart()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        raceStart_result result = new raceStart_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "raceStart failed: unknown result");
      }

      /// <summary>
      /// Round trip for raceEnd, which shares the client's protocols with the other three calls.
      /// </summary>
      public RaceEndResponse raceEnd(RaceEndRequest request)
      {
        send_raceEnd(request);
        return recv_raceEnd();
      }

      public void send_raceEnd(RaceEndRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("raceEnd", TMessageType.Call, seqid_));
        raceEnd_args args = new raceEnd_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing after WriteMessageEnd sends the complete message together.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Decodes the raceEnd reply: exception message, then success, then se, and otherwise a
      /// missing-result error.
      /// </summary>
      public RaceEndResponse recv_raceEnd()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        raceEnd_result result = new raceEnd_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // Callers catch ServiceException to handle this error apart from transport or
          // application failures.
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "raceEnd failed: unknown result");
      }
    }

    [Serializable]
    public partial class racePrepare_args : TBase
    {
      /// <summary>
      /// Wire body of a racePrepare call: the request travels as field 1, the only field Read
      /// keeps.
      /// </summary>
      private RacePrepareRequest _request;

      public RacePrepareRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Reads a call body; field ids other than 1, and field 1 with a non-struct type, are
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
              if (field.Type == TType.Struct) { Request = new RacePrepareRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("racePrepare_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A null or unflagged request produces an args struct that holds only the Stop marker.
        if (Request != null && __isset.request) {
          field.Name = "request"; field.Type = TType.Struct; field.ID = 1;
          oprot.WriteFieldBegin(field); Request.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class racePrepare_result : TBase
    {
      /// <summary>
      /// Reply body for racePrepare: field 0 holds the response and field 1 the ServiceException,
      /// and recv_racePrepare reads only these flags.
      /// </summary>
      private RacePrepareResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public RacePrepareResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // Field id 0 is the success slot, kept apart from the exception field at id 1.
            case 0:
              if (field.Type == TType.Struct) { Success = new RacePrepareResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes a reply body; within the client, result structs are only ever read.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("racePrepare_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both fields are written when both are flagged and non-null, and the client then prefers
        // success.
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
    public partial class purchaseAttempts_args : TBase
    {
      /// <summary>
      /// Call body for purchaseAttempts, laid out like racePrepare_args with the request as field
      /// 1.
      /// </summary>
      private PurchaseAttemptsRequest _request;

      public PurchaseAttemptsRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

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
              if (field.Type == TType.Struct) { Request = new PurchaseAttemptsRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the call body; send_purchaseAttempts invokes it between message begin and message
      /// end.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("purchaseAttempts_args");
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
    public partial class purchaseAttempts_result : TBase
    {
      /// <summary>
      /// Reply body for purchaseAttempts, with success at id 0 and the ServiceException at id 1.
      /// </summary>
      private PurchaseAttemptsResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public PurchaseAttemptsResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A success field of the wrong wire type is skipped, which leads
              // recv_purchaseAttempts to the missing-result error if se is also absent.
              if (field.Type == TType.Struct) { Success = new PurchaseAttemptsResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("purchaseAttempts_result");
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
    public partial class raceStart_args : TBase
    {
      /// <summary>
      /// Call body for raceStart; only a struct-typed field 1 is read back into Request.
      /// </summary>
      private RaceStartRequest _request;

      public RaceStartRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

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
              if (field.Type == TType.Struct) { Request = new RaceStartRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("raceStart_args");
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
    public partial class raceStart_result : TBase
    {
      /// <summary>
      /// Reply body for raceStart, with the same success and se layout as the other results.
      /// </summary>
      private RaceStartResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public RaceStartResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Each read creates a new RaceStartResponse, so no state from an earlier reply
              // survives.
              if (field.Type == TType.Struct) { Success = new RaceStartResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("raceStart_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Write order is id 0, then id 1, though Read accepts the fields in any order.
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
    public partial class raceEnd_args : TBase
    {
      /// <summary>
      /// Call body for raceEnd; its Request property raises the flag that Write checks.
      /// </summary>
      private RaceEndRequest _request;

      public RaceEndRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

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
              // A non-struct field 1 is skipped, leaving Request null and its flag false.
              if (field.Type == TType.Struct) { Request = new RaceEndRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("raceEnd_args");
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
    public partial class raceEnd_result : TBase
    {
      /// <summary>
      /// Reply body for raceEnd, decoded by recv_raceEnd.
      /// </summary>
      private RaceEndResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public RaceEndResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // Field 0 becomes Success only when it arrives as a struct; anything else is skipped.
            case 0:
              if (field.Type == TType.Struct) { Success = new RaceEndResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("raceEnd_result");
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
        // The Stop marker closes the struct and ends the reader's field loop.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }
  }
}
