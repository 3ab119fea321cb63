/*
 * Client stub and wire structs for three remote calls, PushSaveData, PullSaveData and
 * GetMD5LastSave, each taking an access token. A public call runs its send_ half and then its
 * recv_ half. The send_ half wraps the arguments in an _args struct, writes a Call header with the
 * method name and seqid_, serializes the struct and flushes the output transport. The recv_ half
 * reads the reply header and either rethrows a server TApplicationException or reads the matching
 * _result struct. Each send must be followed by its own recv, because a recv reads whatever reply
 * comes next on the input protocol. Every property setter in the nested structs flags its field in
 * an __isset struct, and Write sends only flagged, non-null fields.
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
  /// Cloud save service: raw TCP with the binary protocol, one call per connection.
  /// </summary>
  public partial class SaveService {
    /// <summary>
    /// Keeps the input and output protocols for its whole life and disposes them. Each public call
    /// writes one request and then reads one reply on the same protocol pair, so calls interleaved
    /// from several threads would mix their messages.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// Uses one protocol for both directions. Dispose then releases it once, because the output
      /// protocol is skipped when it is the same object as the input one.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Input and output are kept as separate objects so a reply can be read on a different
      /// protocol than the one the request was written on. Both become owned by this client.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Sent as the sequence id of every Call header. Nothing in this class changes it, so every
      /// request carries 0.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      /// <summary>
      /// Lets Dispose(bool) release the protocols at most once, even when Dispose is called
      /// repeatedly.
      /// </summary>
      private bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// With disposing false only the flag is set and the protocols are left alone. The reference
      /// check on oprot_ keeps a protocol shared through the one-argument constructor from being
      /// disposed twice.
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

      /// <summary>
      /// Writes the push request and then reads the server's reply. It returns the
      /// SaveServiceResult code sent back, and throws TApplicationException when the server
      /// reported an error or sent no result.
      /// </summary>
      public SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
      {
        send_PushSaveData(saveData, accessToken);
        return recv_PushSaveData();
      }

      /// <summary>
      /// Write skips null fields, so a null saveData or accessToken is left out of the request
      /// rather than sent empty.
      /// </summary>
      public void send_PushSaveData(byte[] saveData, string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("PushSaveData", TMessageType.Call, seqid_));
        PushSaveData_args args = new PushSaveData_args();
        args.SaveData = saveData;
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Without the flush the request could stay in the transport's buffer while the following
        // recv waits for a reply.
        oprot_.Transport.Flush();
      }

      public SaveServiceResult recv_PushSaveData()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // A server-side failure arrives as an Exception message instead of a Reply. Its body and
        // ReadMessageEnd are consumed before the throw, so the protocol stays at a message
        // boundary.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PushSaveData_result result = new PushSaveData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The flag is set only when field 0 arrived as an i32. A reply without it is turned into a
        // MissingResult error instead of returning the enum default 0, which would read as
        // Success.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PushSaveData failed: unknown result");
      }

      /// <summary>
      /// Same round trip for fetching the stored save. The returned PullSaveResponse is a fresh
      /// object filled from the reply.
      /// </summary>
      public PullSaveResponse PullSaveData(string accessToken)
      {
        send_PullSaveData(accessToken);
        return recv_PullSaveData();
      }

      public void send_PullSaveData(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("PullSaveData", TMessageType.Call, seqid_));
        PullSaveData_args args = new PullSaveData_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public PullSaveResponse recv_PullSaveData()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PullSaveData_result result = new PullSaveData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Here the result is a struct, flagged only when field 0 arrived with the struct wire
        // type.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PullSaveData failed: unknown result");
      }

      /// <summary>
      /// Round trip for the GetMD5Response of the last save, identified only by the accessToken
      /// argument.
      /// </summary>
      public GetMD5Response GetMD5LastSave(string accessToken)
      {
        send_GetMD5LastSave(accessToken);
        return recv_GetMD5LastSave();
      }

      public void send_GetMD5LastSave(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("GetMD5LastSave", TMessageType.Call, seqid_));
        GetMD5LastSave_args args = new GetMD5LastSave_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public GetMD5Response recv_GetMD5LastSave()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetMD5LastSave_result result = new GetMD5LastSave_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetMD5LastSave failed: unknown result");
      }
    }

    [Serializable]
    public partial class PushSaveData_args : TBase
    {
      /// <summary>
      /// Sent as field 1 using the string wire type with its binary form.
      /// </summary>
      private byte[] _saveData;
      private string _accessToken;

      public byte[] SaveData { get { return _saveData; } set { __isset.saveData = true; this._saveData = value; } }
      public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }

      /// <summary>
      /// Read assigns through the properties, so it sets these flags too, and a struct that is read
      /// and then written sends the same fields back.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool saveData; public bool accessToken; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        // Loops until the Stop marker and matches fields by numeric id, not by name. An unknown id
        // or an unexpected wire type is skipped, so a message with extra or mistyped fields still
        // parses and leaves that property unset.
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // Both fields use the string wire type: SaveData is read as raw bytes, AccessToken
              // is decoded as text.
              if (field.Type == TType.String) { SaveData = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PushSaveData_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Setting SaveData to null still flags the field, but the null check keeps it from being
        // written.
        if (SaveData != null && __isset.saveData) {
          field.Name = "saveData"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteBinary(SaveData); oprot.WriteFieldEnd();
        }
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        // Read relies on this Stop marker to leave its field loop.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PushSaveData_result : TBase
    {
      /// <summary>
      /// The push result travels in field 0, the id Thrift uses for a call's return value.
      /// </summary>
      private SaveServiceResult _success;

      public SaveServiceResult Success { get { return _success; } set { __isset.success = true; this._success = value; } }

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
              // The i32 is cast straight to the enum, so a number outside 0 to 2, for example 7,
              // becomes an unnamed SaveServiceResult value and not an error.
              if (field.Type == TType.I32) { Success = (SaveServiceResult)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PushSaveData_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An enum has no null, so only the flag decides whether success is written. An unassigned
        // result writes an empty struct.
        if (__isset.success) {
          field.Name = "success"; field.Type = TType.I32; field.ID = 0;
          oprot.WriteFieldBegin(field); oprot.WriteI32((int)Success); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PullSaveData_args : TBase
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
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PullSaveData_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field 1 is written only when AccessToken was assigned a non-null value.
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PullSaveData_result : TBase
    {
      private PullSaveResponse _success;

      public PullSaveResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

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
              // The nested PullSaveResponse reads its own fields up to its own Stop marker before
              // this loop goes on.
              if (field.Type == TType.Struct) { Success = new PullSaveResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PullSaveData_result");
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
    public partial class GetMD5LastSave_args : TBase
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
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("GetMD5LastSave_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class GetMD5LastSave_result : TBase
    {
      private GetMD5Response _success;

      public GetMD5Response Success { get { return _success; } set { __isset.success = true; this._success = value; } }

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
              // A field 0 with any type other than struct is skipped, which leaves Success unset
              // and makes recv_GetMD5LastSave throw MissingResult.
              if (field.Type == TType.Struct) { Success = new GetMD5Response(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("GetMD5LastSave_result");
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
