#pragma warning disable 1591

namespace WebAPI_0
{
  /// <summary>
  /// Asks for one level of market data for one contract. Both fields are IsRequired, so
  /// protobuf-net writes them even when they hold their defaults of 0 and NONE; a subscription at
  /// level NONE still carries field 2 on the wire.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"MarketDataSubscription")]
  public class MarketDataSubscription : global::ProtoBuf.IExtensible
  {

    private uint _contract_id;
    /// <summary>
    /// The number 1 is this value's identity on the wire. Renaming the property changes nothing
    /// that is sent, but changing the number breaks compatibility with the peer. The same holds for
    /// every ProtoMember number below.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"contract_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint contract_id
    {
      get { return _contract_id; }
      set { _contract_id = value; }
    }

    /// <summary>
    /// The Level type is nested here and is reused by MarketDataSubscriptionStatus, so adding or
    /// renumbering a member changes both messages.
    /// </summary>
    private MarketDataSubscription.Level _level;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public MarketDataSubscription.Level level
    {
      get { return _level; }
      set { _level = value; }
    }

    /// <summary>
    /// Holds fields read from the wire that match no ProtoMember in this class. GetExtensionObject
    /// creates this object lazily, and only when createIfMissing is true. The same pattern repeats
    /// in every class below.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// The ProtoEnum Value is the integer sent on the wire and must equal the C# value beside it;
    /// renumbering a member changes what the peer receives.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"Level")]
    public enum Level
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"NONE", Value=0)]
      NONE = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"TRADES", Value=1)]
      TRADES = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"TRADES_BBA", Value=2)]
      TRADES_BBA = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"TRADES_BBA_VOLUMES", Value=3)]
      TRADES_BBA_VOLUMES = 3,
            
      [global::ProtoBuf.ProtoEnum(Name=@"TRADES_BBA_DOM", Value=4)]
      TRADES_BBA_DOM = 4
    }

  
  }

  /// <summary>
  /// Reply for one contract's subscription: a required status code, a required level of the same
  /// type as the request's, and optional text.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"MarketDataSubscriptionStatus")]
  public class MarketDataSubscriptionStatus : global::ProtoBuf.IExtensible
  {

    private uint _contract_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"contract_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint contract_id
    {
      get { return _contract_id; }
      set { _contract_id = value; }
    }

    /// <summary>
    /// Required field; a new instance defaults to SUCCESS because that member is 0, and it is
    /// written even at that default.
    /// </summary>
    private MarketDataSubscriptionStatus.StatusCode _status_code;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"status_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public MarketDataSubscriptionStatus.StatusCode status_code
    {
      get { return _status_code; }
      set { _status_code = value; }
    }

    /// <summary>
    /// Field 3 reuses MarketDataSubscription.Level, so levels here use the same numbers as in the
    /// request.
    /// </summary>
    private MarketDataSubscription.Level _level;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public MarketDataSubscription.Level level
    {
      get { return _level; }
      set { _level = value; }
    }

    /// <summary>
    /// Optional string: a null value is not written, and reading a message that lacks field 4
    /// leaves this property null.
    /// </summary>
    private string _text_message;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text_message
    {
      get { return _text_message; }
      set { _text_message = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// The codes fall into two groups, 0 and 1, and a block starting at 101. Nothing is declared
    /// from 2 to 100.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"StatusCode")]
    public enum StatusCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUCCESS", Value=0)]
      SUCCESS = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"DISCONNECTED", Value=1)]
      DISCONNECTED = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FAILURE", Value=101)]
      FAILURE = 101,
            
      [global::ProtoBuf.ProtoEnum(Name=@"INVALID_PARAMS", Value=102)]
      INVALID_PARAMS = 102,
            
      [global::ProtoBuf.ProtoEnum(Name=@"ACCESS_DENIED", Value=103)]
      ACCESS_DENIED = 103
    }

  }

  /// <summary>
  /// Market updates for one contract: a repeated list of Quote entries, plus an optional snapshot
  /// flag, collapsing level and snapshot values.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RealTimeMarketData")]
  public class RealTimeMarketData : global::ProtoBuf.IExtensible
  {

    private uint _contract_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"contract_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint contract_id
    {
      get { return _contract_id; }
      set { _contract_id = value; }
    }

    /// <summary>
    /// Repeated field. The list is created once and exposed without a setter, so protobuf-net fills
    /// it by adding to this same instance while reading. An empty list writes nothing, so zero
    /// quotes and an absent field read back the same.
    /// </summary>
    private readonly global::System.Collections.Generic.List<Quote> _quote = new global::System.Collections.Generic.List<Quote>();
    [global::ProtoBuf.ProtoMember(2, Name=@"quote", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<Quote> quote
    {
      get { return _quote; }
    }

    /// <summary>
    /// Nullable, so that absence stays distinct from false. A null value is not written, and a
    /// message without field 3 reads back as null rather than false.
    /// </summary>
    private bool? _is_snapshot;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"is_snapshot", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool? is_snapshot
    {
      get { return _is_snapshot; }
      set { _is_snapshot = value; }
    }

    /// <summary>
    /// Nullable enum of a type declared elsewhere; when it is null, field 4 is omitted.
    /// </summary>
    private RealTimeCollapsing.Level? _collapsing_level;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"collapsing_level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public RealTimeCollapsing.Level? collapsing_level
    {
      get { return _collapsing_level; }
      set { _collapsing_level = value; }
    }

    /// <summary>
    /// Starts null and stays null after reading unless field 5 is present, so check it before
    /// dereferencing.
    /// </summary>
    private MarketSnapshotValues _snapshot_values = null;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"snapshot_values", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public MarketSnapshotValues snapshot_values
    {
      get { return _snapshot_values; }
      set { _snapshot_values = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  
  }

  /// <summary>
  /// One entry of RealTimeMarketData.quote: a required type and price, plus an optional time,
  /// volume and session indicators.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Quote")]
  public class Quote : global::ProtoBuf.IExtensible
  {

    private Quote.Type _type;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public Quote.Type type
    {
      get { return _type; }
      set { _type = value; }
    }

    /// <summary>
    /// ZigZag encoding keeps small negative numbers short. It maps 0 to 0, -1 to 1, 1 to 2 and -2
    /// to 3 before the varint step, so -1 takes one byte instead of the ten bytes a
    /// two's-complement varint needs.
    /// </summary>
    private long? _quote_utc_time;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"quote_utc_time", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public long? quote_utc_time
    {
      get { return _quote_utc_time; }
      set { _quote_utc_time = value; }
    }

    /// <summary>
    /// Required and ZigZag-encoded, so a price of 0 is still written and negative prices encode
    /// compactly. The value is a bare integer, and no scale is stored in this message.
    /// </summary>
    private int _price;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int price
    {
      get { return _price; }
      set { _price = value; }
    }

    /// <summary>
    /// Unsigned 64-bit value in plain varint encoding: values up to 127 fit in one byte, and null
    /// omits field 4.
    /// </summary>
    private ulong? _volume;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"volume", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ulong? volume
    {
      get { return _volume; }
      set { _volume = value; }
    }

    /// <summary>
    /// Repeated enum with no packing option, so each indicator is written as its own tagged field
    /// 5; an empty list writes nothing.
    /// </summary>
    private readonly global::System.Collections.Generic.List<Quote.SessionOhlcIndicator> _session_ohlc_indicator = new global::System.Collections.Generic.List<Quote.SessionOhlcIndicator>();
    [global::ProtoBuf.ProtoMember(5, Name=@"session_ohlc_indicator", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public global::System.Collections.Generic.List<Quote.SessionOhlcIndicator> session_ohlc_indicator
    {
      get { return _session_ohlc_indicator; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// Values start at 1 and no member is 0, so the default value of this enum type is not a
    /// declared name.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"SessionOhlcIndicator")]
    public enum SessionOhlcIndicator
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"OPEN", Value=1)]
      OPEN = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"HIGH", Value=2)]
      HIGH = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"LOW", Value=3)]
      LOW = 3,
            
      [global::ProtoBuf.ProtoEnum(Name=@"CLOSE", Value=4)]
      CLOSE = 4
    }

    /// <summary>
    /// TRADE is 0, so a Quote whose type was never set reports TRADE. Because the field is
    /// required, that 0 is still written.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"Type")]
    public enum Type
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"TRADE", Value=0)]
      TRADE = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"BESTBID", Value=1)]
      BESTBID = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"BESTASK", Value=2)]
      BESTASK = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"BID", Value=3)]
      BID = 3,
            
      [global::ProtoBuf.ProtoEnum(Name=@"ASK", Value=4)]
      ASK = 4,
            
      [global::ProtoBuf.ProtoEnum(Name=@"SETTLEMENT", Value=5)]
      SETTLEMENT = 5
    }

  
  }

  /// <summary>
  /// Optional price figures and a total volume. Every field is nullable and only non-null ones are
  /// written, so a reader cannot assume any of them is present.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"MarketSnapshotValues")]
  public class MarketSnapshotValues : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Prices here use ZigZag, like Quote.price, so negative values stay compact.
    /// </summary>
    private int? _open_price;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"open_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? open_price
    {
      get { return _open_price; }
      set { _open_price = value; }
    }

    private int? _high_price;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"high_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? high_price
    {
      get { return _high_price; }
      set { _high_price = value; }
    }

    private int? _low_price;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"low_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? low_price
    {
      get { return _low_price; }
      set { _low_price = value; }
    }

    private int? _close_price;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"close_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? close_price
    {
      get { return _close_price; }
      set { _close_price = value; }
    }

    private int? _yesterday_settlement;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"yesterday_settlement", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? yesterday_settlement
    {
      get { return _yesterday_settlement; }
      set { _yesterday_settlement = value; }
    }

    /// <summary>
    /// Unlike the prices, this is an unsigned 32-bit value in plain varint encoding, narrower than
    /// the ulong volume in Quote.
    /// </summary>
    private uint? _total_volume;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"total_volume", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint? total_volume
    {
      get { return _total_volume; }
      set { _total_volume = value; }
    }

    private int? _yesterday_close;
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"yesterday_close", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int? yesterday_close
    {
      get { return _yesterday_close; }
      set { _yesterday_close = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  
  }

  /// <summary>
  /// Asks to read user attributes by name, under a required request_id.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ReadUserAttributeRequest")]
  public class ReadUserAttributeRequest : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Required, so a request_id of 0 is still written; nothing in this class assigns ids or checks
    /// that they are unique.
    /// </summary>
    private uint _request_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint request_id
    {
      get { return _request_id; }
      set { _request_id = value; }
    }

    /// <summary>
    /// Repeated string field, written as one tagged entry per name; an empty list writes no field 2
    /// at all.
    /// </summary>
    private readonly global::System.Collections.Generic.List<string> _attribute_name = new global::System.Collections.Generic.List<string>();
    [global::ProtoBuf.ProtoMember(2, Name=@"attribute_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<string> attribute_name
    {
      get { return _attribute_name; }
    }

    /// <summary>
    /// Nullable flag: null omits field 3 and reads back as null, which keeps absence distinct from
    /// false.
    /// </summary>
    private bool? _is_regexp;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"is_regexp", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool? is_regexp
    {
      get { return _is_regexp; }
      set { _is_regexp = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  
  }

  /// <summary>
  /// Result of a read: the request_id, a required result code, any number of attributes, and
  /// optional text.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ReadUserAttributeResult")]
  public class ReadUserAttributeResult : global::ProtoBuf.IExtensible
  {

    private uint _request_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint request_id
    {
      get { return _request_id; }
      set { _request_id = value; }
    }

    private ReadUserAttributeResult.ResultCode _result_code;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"result_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ReadUserAttributeResult.ResultCode result_code
    {
      get { return _result_code; }
      set { _result_code = value; }
    }

    /// <summary>
    /// UserAttribute is declared elsewhere. Each element is written as its own length-delimited
    /// field 3.
    /// </summary>
    private readonly global::System.Collections.Generic.List<UserAttribute> _user_attribute = new global::System.Collections.Generic.List<UserAttribute>();
    [global::ProtoBuf.ProtoMember(3, Name=@"user_attribute", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<UserAttribute> user_attribute
    {
      get { return _user_attribute; }
    }

    private string _text_message;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text_message
    {
      get { return _text_message; }
      set { _text_message = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// Only SUCCESS at 0 and FAILURE at 101 exist. SUCCESS is also the default of a new instance,
    /// and since the field is required it is written even then.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"ResultCode")]
    public enum ResultCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUCCESS", Value=0)]
      SUCCESS = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FAILURE", Value=101)]
      FAILURE = 101
    }

  }

  /// <summary>
  /// Sends attributes to change under a required request_id, using the same UserAttribute list
  /// shape as the read result.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ModifyUserAttributeRequest")]
  public class ModifyUserAttributeRequest : global::ProtoBuf.IExtensible
  {

    private uint _request_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint request_id
    {
      get { return _request_id; }
      set { _request_id = value; }
    }

    private readonly global::System.Collections.Generic.List<UserAttribute> _user_attribute = new global::System.Collections.Generic.List<UserAttribute>();
    [global::ProtoBuf.ProtoMember(2, Name=@"user_attribute", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<UserAttribute> user_attribute
    {
      get { return _user_attribute; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  
  }

  /// <summary>
  /// Outcome of a modify request. Its ResultCode has the same numbers as ReadUserAttributeResult's
  /// but is a separate nested enum, so converting between the two needs a cast.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ModifyUserAttributeResult")]
  public class ModifyUserAttributeResult : global::ProtoBuf.IExtensible
  {

    private uint _request_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"request_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint request_id
    {
      get { return _request_id; }
      set { _request_id = value; }
    }

    private ModifyUserAttributeResult.ResultCode _result_code;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"result_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public ModifyUserAttributeResult.ResultCode result_code
    {
      get { return _result_code; }
      set { _result_code = value; }
    }

    /// <summary>
    /// text_message is field 3 here but field 4 in ReadUserAttributeResult; field numbers belong to
    /// each message separately.
    /// </summary>
    private string _text_message;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text_message
    {
      get { return _text_message; }
      set { _text_message = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    [global::ProtoBuf.ProtoContract(Name=@"ResultCode")]
    public enum ResultCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUCCESS", Value=0)]
      SUCCESS = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FAILURE", Value=101)]
      FAILURE = 101
    }

  }
}
#pragma warning restore 1591
