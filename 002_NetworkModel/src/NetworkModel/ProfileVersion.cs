/*
 * Defines a Thrift struct describing a saved profile's format and identity, using the same read
 * and write pattern as the profile struct. Read requires IDs 1–3 and throws INVALID_DATA if any of
 * them is missing. IDs 4–6 are optional and travel only when flagged and non-null. BuildVersion
 * starts as "0" with its flag raised, so it is written by default.
 */
using Thrift;
using System;
using System.Text;
using System.Xml.Serialization;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel
{
  [Serializable]
  public class ProfileVersion : TBase
  {
    /// <summary>
    /// Backing fields for the optional members (IDs 4–6); their setters raise the matching __isset
    /// flag.
    /// </summary>
    private byte[] _onlineUid;
    private string _strId;
    private string _buildVersion;

    /// <summary>
    /// SaverVersion, UniqSaveId and UnsupportedOldBuildWarning are required (IDs 1–3) and carry no
    /// presence flag.
    /// </summary>
    public int SaverVersion { get; set; }

    public string UniqSaveId { get; set; }

    public bool UnsupportedOldBuildWarning { get; set; }

    public byte[] OnlineUid
    {
      get
      {
        return _onlineUid;
      }
      set
      {
        __isset.onlineUid = true;
        this._onlineUid = value;
      }
    }

    public string StrId
    {
      get
      {
        return _strId;
      }
      set
      {
        __isset.strId = true;
        this._strId = value;
      }
    }

    public string BuildVersion
    {
      get
      {
        return _buildVersion;
      }
      set
      {
        __isset.buildVersion = true;
        this._buildVersion = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool onlineUid;
      public bool strId;
      public bool buildVersion;
    }

    /// <summary>
    /// Presets BuildVersion to "0" with its flag raised, so Write emits field 6 even when the
    /// caller never assigns it. A Read without field 6 keeps that default.
    /// </summary>
    public ProfileVersion() {
      this._buildVersion = "0";
      this.__isset.buildVersion = true;
    }

    /// <summary>
    /// Chains to the parameterless constructor so the BuildVersion default applies before the
    /// required members are assigned.
    /// </summary>
    public ProfileVersion(int saverVersion, string uniqSaveId, bool unsupportedOldBuildWarning) : this() {
      this.SaverVersion = saverVersion;
      this.UniqSaveId = uniqSaveId;
      this.UnsupportedOldBuildWarning = unsupportedOldBuildWarning;
    }

    /// <summary>
    /// Unknown IDs and type mismatches are skipped. A missing or mistyped required field causes
    /// INVALID_DATA, which is thrown after the struct end has been read.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_saverVersion = false;
      bool isset_uniqSaveId = false;
      bool isset_unsupportedOldBuildWarning = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) {
              SaverVersion = iprot.ReadI32();
              isset_saverVersion = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              UniqSaveId = iprot.ReadString();
              isset_uniqSaveId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              UnsupportedOldBuildWarning = iprot.ReadBool();
              isset_unsupportedOldBuildWarning = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) {
              // OnlineUid is binary data carried under the String wire type, so it is read with
              // ReadBinary into a byte array.
              OnlineUid = iprot.ReadBinary();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.String) {
              StrId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.String) {
              BuildVersion = iprot.ReadString();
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
      if (!isset_saverVersion)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_uniqSaveId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_unsupportedOldBuildWarning)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Emits IDs 1–3 unconditionally, then IDs 4–6 when flagged and non-null, then the Stop marker
    /// that Read waits for.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProfileVersion");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "saverVersion";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(SaverVersion);
      oprot.WriteFieldEnd();
      field.Name = "uniqSaveId";
      field.Type = TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(UniqSaveId);
      oprot.WriteFieldEnd();
      field.Name = "unsupportedOldBuildWarning";
      field.Type = TType.Bool;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(UnsupportedOldBuildWarning);
      oprot.WriteFieldEnd();
      if (OnlineUid != null && __isset.onlineUid) {
        field.Name = "onlineUid";
        field.Type = TType.String;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(OnlineUid);
        oprot.WriteFieldEnd();
      }
      if (StrId != null && __isset.strId) {
        field.Name = "strId";
        field.Type = TType.String;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(StrId);
        oprot.WriteFieldEnd();
      }
      // Because of the constructor default, this field is written unless BuildVersion has been set
      // to null or its flag has been cleared.
      if (BuildVersion != null && __isset.buildVersion) {
        field.Name = "buildVersion";
        field.Type = TType.String;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(BuildVersion);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProfileVersion(");
      __sb.Append(", SaverVersion: ");
      __sb.Append(SaverVersion);
      __sb.Append(", UniqSaveId: ");
      __sb.Append(UniqSaveId);
      __sb.Append(", UnsupportedOldBuildWarning: ");
      __sb.Append(UnsupportedOldBuildWarning);
      if (OnlineUid != null && __isset.onlineUid) {
        __sb.Append(", OnlineUid: ");
        // A byte array is appended as an object, so the text shows its type name rather than its
        // bytes.
        __sb.Append(OnlineUid);
      }
      if (StrId != null && __isset.strId) {
        __sb.Append(", StrId: ");
        __sb.Append(StrId);
      }
      if (BuildVersion != null && __isset.buildVersion) {
        __sb.Append(", BuildVersion: ");
        __sb.Append(BuildVersion);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
