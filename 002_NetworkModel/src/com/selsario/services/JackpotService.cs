/*
 * Performs a remote GetJackpotInfo call over Thrift. Client writes a Call message holding a
 * GetJackpotInfo_args struct to the output protocol and flushes it. It then blocks reading one
 * reply from the input protocol: either a TApplicationException, which it rethrows, or a
 * GetJackpotInfo_result whose field 0 carries the JackpotServiceInfoResponse. If that field is
 * absent, the client throws MissingResult. send_ and recv_ can be called on their own, but only in
 * pairs and in order on the same protocols, because each recv_ reads the next message on the
 * stream.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  /// <summary>
  /// Jackpot service: raw TCP with the binary protocol, one call per connection.
  /// </summary>
  public partial class JackpotService {
    public class Client : IDisposable {
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Written as the sequence id of every call message this client sends.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      private bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// The body runs at most once, because _IsDisposed is set even when disposing is false. The
      /// identity check means a protocol passed to the single-argument constructor is disposed only
      /// once, not twice.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          if (disposing) {
            if (iprot_ != null) iprot_.Dispose();
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        _IsDisposed = true;
      }

      public JackpotServiceInfoResponse GetJackpotInfo(string accessToken)
      {
        send_GetJackpotInfo(accessToken);
        return recv_GetJackpotInfo();
      }

      public void send_GetJackpotInfo(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("GetJackpotInfo", TMessageType.Call, seqid_));
        GetJackpotInfo_args args = new GetJackpotInfo_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // On a buffered transport the request stays in the buffer until it is flushed, so without
        // this the recv_ read that follows could wait for a reply to a request the server never
        // received.
        oprot_.Transport.Flush();
      }

      public JackpotServiceInfoResponse recv_GetJackpotInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // A server-side failure arrives as an Exception-type message. It is decoded and its
        // message is closed before being rethrown, so the stream stays aligned for the next call.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetJackpotInfo_result result = new GetJackpotInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A reply whose field 0 was absent or had the wrong type leaves __isset.success false, and
        // the call ends in MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetJackpotInfo failed: unknown result");
      }
    }

    [Serializable]
    public partial class GetJackpotInfo_args : TBase
    {
      private string _accessToken;

      public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool accessToken; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // If field 1 arrives with any type other than string, it is skipped and AccessToken
              // stays null and unset. Unknown ids are skipped the same way, so extra fields do not
              // break decoding.
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("GetJackpotInfo_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both checks are needed: assigning null through AccessToken still raises the flag, yet a
        // null string is left out, so that case writes only the stop marker.
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class GetJackpotInfo_result : TBase
    {
      private JackpotServiceInfoResponse _success;

      public JackpotServiceInfoResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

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
              // A fresh response object reads its own fields from the same stream. Its Read throws
              // if the nested struct lacks its required result field.
              if (field.Type == TType.Struct) { Success = new JackpotServiceInfoResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("GetJackpotInfo_result");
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
  }
}
