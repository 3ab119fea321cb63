/*
 * Describes one store product as seven numbered Thrift fields: a product ID string, a double
 * Price, four text fields and a long MarketPriceMicros. Each property setter raises its matching
 * __isset flag, and Read assigns through those setters, so every field seen on the wire ends up
 * flagged. Write and ToString walk the same seven fields in ID order. Reference fields are emitted
 * only when flagged and not null, and the double and long only when flagged.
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
  /// A product of the WebGL store with its price details; text fields arrive escaped.
  /// </summary>
  [Serializable]
  public partial class WebGlStoreMarketItem : TBase
  {
    private string _productId;
    /// <summary>
    /// Price and MarketPriceMicros are independent fields; nothing here derives one from the other
    /// or checks that they agree.
    /// </summary>
    private double _price;
    private string _marketCurrencyCode;
    private string _marketDescription;
    private string _marketPriceAndCurrency;
    private long _marketPriceMicros;
    private string _marketTitle;

    public string ProductId { get { return _productId; } set { __isset.productId = true; this._productId = value; } }
    public double Price { get { return _price; } set { __isset.price = true; this._price = value; } }
    public string MarketCurrencyCode { get { return _marketCurrencyCode; } set { __isset.marketCurrencyCode = true; this._marketCurrencyCode = value; } }
    public string MarketDescription { get { return _marketDescription; } set { __isset.marketDescription = true; this._marketDescription = value; } }
    public string MarketPriceAndCurrency { get { return _marketPriceAndCurrency; } set { __isset.marketPriceAndCurrency = true; this._marketPriceAndCurrency = value; } }
    public long MarketPriceMicros { get { return _marketPriceMicros; } set { __isset.marketPriceMicros = true; this._marketPriceMicros = value; } }
    public string MarketTitle { get { return _marketTitle; } set { __isset.marketTitle = true; this._marketTitle = value; } }

    /// <summary>
    /// Flags stay false for fields never assigned, which is how an absent field is told apart from
    /// a value of 0 or 0.0.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool productId; public bool price; public bool marketCurrencyCode; public bool marketDescription; public bool marketPriceAndCurrency; public bool marketPriceMicros; public bool marketTitle; }

    public WebGlStoreMarketItem() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields may arrive in any order because each is matched by ID. ID 6 before ID 1 still lands
      // correctly, and an ID above 7 is skipped.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { ProductId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Price is only taken from a Double field. An integer sent under ID 2 is skipped,
            // leaving Price and its flag as they were.
            if (field.Type == TType.Double) { Price = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { MarketCurrencyCode = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.String) { MarketDescription = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.String) { MarketPriceAndCurrency = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            // MarketPriceMicros needs an I64 on the wire; an I32 under ID 6 is skipped rather than
            // widened.
            if (field.Type == TType.I64) { MarketPriceMicros = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.String) { MarketTitle = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd follows every case, including skips, so the protocol stays aligned for the
        // next ReadFieldBegin.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("WebGlStoreMarketItem");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A ProductId set to null is not written although its flag is true, so the reader sees field
      // 1 as absent.
      if (ProductId != null && __isset.productId) {
        field.Name = "productId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(ProductId); oprot.WriteFieldEnd();
      }
      // Price has no null check because it is a double; once assigned, even 0.0 is sent.
      if (__isset.price) {
        field.Name = "price"; field.Type = TType.Double; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(Price); oprot.WriteFieldEnd();
      }
      if (MarketCurrencyCode != null && __isset.marketCurrencyCode) {
        field.Name = "marketCurrencyCode"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(MarketCurrencyCode); oprot.WriteFieldEnd();
      }
      if (MarketDescription != null && __isset.marketDescription) {
        field.Name = "marketDescription"; field.Type = TType.String; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteString(MarketDescription); oprot.WriteFieldEnd();
      }
      if (MarketPriceAndCurrency != null && __isset.marketPriceAndCurrency) {
        field.Name = "marketPriceAndCurrency"; field.Type = TType.String; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteString(MarketPriceAndCurrency); oprot.WriteFieldEnd();
      }
      // In the same way, a flagged MarketPriceMicros of 0 is still written as field 6.
      if (__isset.marketPriceMicros) {
        field.Name = "marketPriceMicros"; field.Type = TType.I64; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI64(MarketPriceMicros); oprot.WriteFieldEnd();
      }
      if (MarketTitle != null && __isset.marketTitle) {
        field.Name = "marketTitle"; field.Type = TType.String; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteString(MarketTitle); oprot.WriteFieldEnd();
      }
      // The Stop marker ends the struct. A reader loops until it finds this marker and would
      // otherwise run into the bytes that follow.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("WebGlStoreMarketItem(");
      bool __first = true;
      if (ProductId != null && __isset.productId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ProductId: "); __sb.Append(ProductId); }
      // Price is appended with the current culture's number format, so 1.5 may print as 1,5 in
      // some locales.
      if (__isset.price) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Price: "); __sb.Append(Price); }
      if (MarketCurrencyCode != null && __isset.marketCurrencyCode) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketCurrencyCode: "); __sb.Append(MarketCurrencyCode); }
      if (MarketDescription != null && __isset.marketDescription) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketDescription: "); __sb.Append(MarketDescription); }
      if (MarketPriceAndCurrency != null && __isset.marketPriceAndCurrency) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketPriceAndCurrency: "); __sb.Append(MarketPriceAndCurrency); }
      if (__isset.marketPriceMicros) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketPriceMicros: "); __sb.Append(MarketPriceMicros); }
      // For a product with only ProductId "a" and Price 2 set, the result is
      // WebGlStoreMarketItem(ProductId: a, Price: 2).
      if (MarketTitle != null && __isset.marketTitle) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketTitle: "); __sb.Append(MarketTitle); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
