/*
 * Declares the protobuf-net contracts for the session layer of a websocket gateway protocol.
 * ClientMsg wraps what the client sends (logon, logoff, information requests and market data
 * subscriptions), and ServerMsg wraps what comes back (logon results, logoff notices, information
 * reports, user messages, subscription statuses and market data). Each class binds its properties
 * to fixed field numbers. Those numbers alone identify fields in the binary encoding, so they must
 * match the peer's, while C# and contract names can change without affecting the wire. Nested
 * enums hold the numeric result and reason codes. Every class keeps an extension object, so fields
 * it does not declare survive a read followed by a rewrite.
 */
#pragma warning disable 1591

// Session and envelope messages of the gateway protocol, the part that EvriFen.cs says is
// declared in another file. Only the fields and values that the client uses are declared. The
// field numbers are this project's own; the client and the local stand-in gateway share them.
namespace WebAPI_0
{
  /// <summary>
  /// Envelope of every client message. One serialized ClientMsg is sent per binary websocket
  /// frame, with no length prefix.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ClientMsg")]
  public class ClientMsg : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// A null logon is left out of the encoding; once it is set, it goes out as field 1, a
    /// length-delimited Logon.
    /// </summary>
    private Logon _logon = null;
    /// <summary>
    /// ProtoMember(1) ties logon to field number 1. The Name only labels the field in generated
    /// schemas and never appears in the binary encoding.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"logon", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public Logon logon
    {
      get { return _logon; }
      set { _logon = value; }
    }

    /// <summary>
    /// Logoff has no fields, yet a non-null value is still written as tag 2 with length 0. Its
    /// presence alone therefore carries the request.
    /// </summary>
    private Logoff _logoff = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"logoff", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public Logoff logoff
    {
      get { return _logoff; }
      set { _logoff = value; }
    }

    /// <summary>
    /// The repeated fields have no setter. The list is created once here and protobuf-net adds
    /// decoded elements to it, so a new message starts with an empty list and callers fill it with
    /// Add rather than by assignment. Each element is written as its own field 3 entry.
    /// </summary>
    private readonly global::System.Collections.Generic.List<InformationRequest> _information_request = new global::System.Collections.Generic.List<InformationRequest>();
    [global::ProtoBuf.ProtoMember(3, Name=@"information_request", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<InformationRequest> information_request
    {
      get { return _information_request; }
    }

    /// <summary>
    /// Follows the same pattern as information_request, under field 4; an empty list writes nothing
    /// at all.
    /// </summary>
    private readonly global::System.Collections.Generic.List<MarketDataSubscription> _market_data_subscription = new global::System.Collections.Generic.List<MarketDataSubscription>();
    [global::ProtoBuf.ProtoMember(4, Name=@"market_data_subscription", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MarketDataSubscription> market_data_subscription
    {
      get { return _market_data_subscription; }
    }

    /// <summary>
    /// Holds fields read from the wire that no property maps. Extensible.GetExtensionObject creates
    /// this store on first need when createIfMissing is true, and protobuf-net writes its contents
    /// back out when the message is serialized again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Envelope of every server message. The repeated fields are never null, so their Count can
  /// be read without a check.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ServerMsg")]
  public class ServerMsg : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Field numbers are scoped to each message, so logon_result reusing 1 does not clash with
    /// ClientMsg.logon; only the numbers within ServerMsg must stay distinct.
    /// </summary>
    private LogonResult _logon_result = null;
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"logon_result", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public LogonResult logon_result
    {
      get { return _logon_result; }
      set { _logon_result = value; }
    }

    /// <summary>
    /// Stays null when the message carries no logoff notice, because an absent optional message
    /// field is never assigned while reading.
    /// </summary>
    private LoggedOff _logged_off = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"logged_off", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public LoggedOff logged_off
    {
      get { return _logged_off; }
      set { _logged_off = value; }
    }

    /// <summary>
    /// Replies are paired with their requests by InformationReport.id, not by their position in
    /// this list.
    /// </summary>
    private readonly global::System.Collections.Generic.List<InformationReport> _information_report = new global::System.Collections.Generic.List<InformationReport>();
    [global::ProtoBuf.ProtoMember(3, Name=@"information_report", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<InformationReport> information_report
    {
      get { return _information_report; }
    }

    private readonly global::System.Collections.Generic.List<UserMessage> _user_message = new global::System.Collections.Generic.List<UserMessage>();
    [global::ProtoBuf.ProtoMember(4, Name=@"user_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<UserMessage> user_message
    {
      get { return _user_message; }
    }

    private readonly global::System.Collections.Generic.List<MarketDataSubscriptionStatus> _market_data_subscription_status = new global::System.Collections.Generic.List<MarketDataSubscriptionStatus>();
    [global::ProtoBuf.ProtoMember(5, Name=@"market_data_subscription_status", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<MarketDataSubscriptionStatus> market_data_subscription_status
    {
      get { return _market_data_subscription_status; }
    }

    /// <summary>
    /// One ServerMsg may carry several entries in each repeated field, alongside logon_result or
    /// logged_off. These fields are independent, and any mix of them can arrive in the same
    /// message.
    /// </summary>
    private readonly global::System.Collections.Generic.List<RealTimeMarketData> _real_time_market_data = new global::System.Collections.Generic.List<RealTimeMarketData>();
    [global::ProtoBuf.ProtoMember(6, Name=@"real_time_market_data", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public global::System.Collections.Generic.List<RealTimeMarketData> real_time_market_data
    {
      get { return _real_time_market_data; }
    }

    /// <summary>
    /// Works as the store in ClientMsg does, so extra fields sent by the server are kept instead of
    /// being dropped on read.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// First message on a new connection. Optional strings left null are not written.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Logon")]
  public class Logon : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// IsRequired on user_name and password makes protobuf-net write them even when they hold their
    /// default value, unlike the optional strings that follow.
    /// </summary>
    private string _user_name;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"user_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string user_name
    {
      get { return _user_name; }
      set { _user_name = value; }
    }

    private string _password;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"password", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string password
    {
      get { return _password; }
      set { _password = value; }
    }

    private string _one_time_password;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"one_time_password", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string one_time_password
    {
      get { return _one_time_password; }
      set { _one_time_password = value; }
    }

    private string _private_label;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"private_label", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string private_label
    {
      get { return _private_label; }
      set { _private_label = value; }
    }

    private string _client_id;
    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"client_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string client_id
    {
      get { return _client_id; }
      set { _client_id = value; }
    }

    private string _client_version;
    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"client_version", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string client_version
    {
      get { return _client_version; }
      set { _client_version = value; }
    }

    private RealTimeCollapsing.Level? _collapsing_level;
    /// <summary>
    /// Being nullable, a null level is left out of the encoding. Setting NONE sends an explicit 0,
    /// which TwosComplement writes as a plain varint: the single byte 0 after the tag.
    /// </summary>
    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"collapsing_level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public RealTimeCollapsing.Level? collapsing_level
    {
      get { return _collapsing_level; }
      set { _collapsing_level = value; }
    }

    /// <summary>
    /// bool? gives three states. Null omits field 8, while true and false are both written, as
    /// varint 1 or 0.
    /// </summary>
    private bool? _drop_concurrent_session;
    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"drop_concurrent_session", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public bool? drop_concurrent_session
    {
      get { return _drop_concurrent_session; }
      set { _drop_concurrent_session = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Request to end the session. It has no fields.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"Logoff")]
  public class Logoff : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Even with no declared fields, any fields that arrive in a received Logoff are kept here.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Reply to Logon. session_token is set only on SUCCESS.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"LogonResult")]
  public class LogonResult : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Required and varint-encoded. Because SUCCESS is 0, the required flag is what puts a success
    /// code into the encoding instead of leaving it as the implied default.
    /// </summary>
    private LogonResult.ResultCode _result_code;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"result_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public LogonResult.ResultCode result_code
    {
      get { return _result_code; }
      set { _result_code = value; }
    }

    private string _session_token;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"session_token", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string session_token
    {
      get { return _session_token; }
      set { _session_token = value; }
    }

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

    /// <summary>
    /// SUCCESS is the only value below 101. The others begin at 101 and skip 102.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"ResultCode")]
    public enum ResultCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUCCESS", Value=0)]
      SUCCESS = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FAILURE", Value=101)]
      FAILURE = 101,
            
      [global::ProtoBuf.ProtoEnum(Name=@"NO_ONETIME_PASSWORD", Value=103)]
      NO_ONETIME_PASSWORD = 103,
            
      [global::ProtoBuf.ProtoEnum(Name=@"PASSWORD_EXPIRED", Value=104)]
      PASSWORD_EXPIRED = 104,
            
      [global::ProtoBuf.ProtoEnum(Name=@"CONCURRENT_SESSION", Value=105)]
      CONCURRENT_SESSION = 105,
            
      /// <summary>
      /// This is not the same number as LoggedOff.LogoffReason.REDIRECTED, which is 2. The two
      /// enums share the name but not the value, so codes from one must not be compared with the
      /// other.
      /// </summary>
      [global::ProtoBuf.ProtoEnum(Name=@"REDIRECTED", Value=106)]
      REDIRECTED = 106
    }

  }

  /// <summary>
  /// Sent by the server when the session ends, on request or by the server itself.
  /// redirect_url is set only for REDIRECTED.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"LoggedOff")]
  public class LoggedOff : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// LogoffReason has no 0 member, so default(LogoffReason) on a fresh LoggedOff is not a named
    /// reason until this field is set or read.
    /// </summary>
    private LoggedOff.LogoffReason _logoff_reason;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"logoff_reason", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public LoggedOff.LogoffReason logoff_reason
    {
      get { return _logoff_reason; }
      set { _logoff_reason = value; }
    }

    private string _text_message;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text_message
    {
      get { return _text_message; }
      set { _text_message = value; }
    }

    private string _redirect_url;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"redirect_url", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string redirect_url
    {
      get { return _redirect_url; }
      set { _redirect_url = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// The values run from 1 to 4 with no gap.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"LogoffReason")]
    public enum LogoffReason
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"BY_REQUEST", Value=1)]
      BY_REQUEST = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"REDIRECTED", Value=2)]
      REDIRECTED = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FORCED", Value=3)]
      FORCED = 3,
            
      [global::ProtoBuf.ProtoEnum(Name=@"REASSIGNED", Value=4)]
      REASSIGNED = 4
    }

  }

  /// <summary>
  /// The id is echoed back in InformationReport.id.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"InformationRequest")]
  public class InformationRequest : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// A uint written as a varint. Ids up to 127 take one byte, while 300 takes two (0xAC 0x02), so
    /// small counters keep requests short.
    /// </summary>
    private uint _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint id
    {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// The payload beside the id; while it is null, the request carries nothing but its id.
    /// </summary>
    private SymbolResolutionRequest _symbol_resolution_request = null;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"symbol_resolution_request", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public SymbolResolutionRequest symbol_resolution_request
    {
      get { return _symbol_resolution_request; }
      set { _symbol_resolution_request = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Asks for symbol to be resolved. The answer comes back as a SymbolResolutionReport inside the
  /// InformationReport that has the matching id.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"SymbolResolutionRequest")]
  public class SymbolResolutionRequest : global::ProtoBuf.IExtensible
  {

    private string _symbol;
    /// <summary>
    /// Required, so the symbol string is written on every request that is sent.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"symbol", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string symbol
    {
      get { return _symbol; }
      set { _symbol = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Reply to an InformationRequest with the same id. The failure codes start at 101, as in
  /// MarketDataSubscriptionStatus.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"InformationReport")]
  public class InformationReport : global::ProtoBuf.IExtensible
  {

    private uint _id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint id
    {
      get { return _id; }
      set { _id = value; }
    }

    /// <summary>
    /// Required, so SUCCESS (0) is written explicitly rather than being inferred from an absent
    /// field.
    /// </summary>
    private InformationReport.StatusCode _status_code;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"status_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public InformationReport.StatusCode status_code
    {
      get { return _status_code; }
      set { _status_code = value; }
    }

    private string _text_message;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text_message
    {
      get { return _text_message; }
      set { _text_message = value; }
    }

    /// <summary>
    /// Null when the report carries no resolution payload, so a reader has to check it as well as
    /// the status code.
    /// </summary>
    private SymbolResolutionReport _symbol_resolution_report = null;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"symbol_resolution_report", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public SymbolResolutionReport symbol_resolution_report
    {
      get { return _symbol_resolution_report; }
      set { _symbol_resolution_report = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// Codes 0 to 4 are the non-failure states, and 101 and 104 are the failures. No member holds
    /// 102 or 103.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"StatusCode")]
    public enum StatusCode
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUCCESS", Value=0)]
      SUCCESS = 0,
            
      [global::ProtoBuf.ProtoEnum(Name=@"SUBSCRIBED", Value=1)]
      SUBSCRIBED = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"DROPPED", Value=2)]
      DROPPED = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"UPDATE", Value=3)]
      UPDATE = 3,
            
      [global::ProtoBuf.ProtoEnum(Name=@"DISCONNECTED", Value=4)]
      DISCONNECTED = 4,
            
      [global::ProtoBuf.ProtoEnum(Name=@"FAILURE", Value=101)]
      FAILURE = 101,
            
      [global::ProtoBuf.ProtoEnum(Name=@"NOT_FOUND", Value=104)]
      NOT_FOUND = 104
    }

  }

  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"SymbolResolutionReport")]
  public class SymbolResolutionReport : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Optional: a failed resolution carries an empty report, which the client needs in order to
    /// log the failure.
    /// </summary>
    private ContractMetadata _contract_metadata = null;
    /// <summary>
    /// While null, this field is not written and the report encodes as zero bytes. The surrounding
    /// InformationReport still writes its field 4 with length 0, so the reader gets a non-null
    /// report whose contract_metadata is null.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"contract_metadata", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public ContractMetadata contract_metadata
    {
      get { return _contract_metadata; }
      set { _contract_metadata = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// correct_price_scale turns the integer prices of Quote.price into real prices:
  /// price * correct_price_scale.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"ContractMetadata")]
  public class ContractMetadata : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// A required uint varint, so a contract id of 0 is still written.
    /// </summary>
    private uint _contract_id;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"contract_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public uint contract_id
    {
      get { return _contract_id; }
      set { _contract_id = value; }
    }

    private string _contract_symbol;
    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"contract_symbol", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string contract_symbol
    {
      get { return _contract_symbol; }
      set { _contract_symbol = value; }
    }

    /// <summary>
    /// A double in the Default format is a fixed 8-byte value. For example, a Quote.price of 425025
    /// with correct_price_scale 0.01 gives 4250.25.
    /// </summary>
    private double _correct_price_scale;
    [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"correct_price_scale", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public double correct_price_scale
    {
      get { return _correct_price_scale; }
      set { _correct_price_scale = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }

  /// <summary>
  /// Free text from the server. source, subject and text may each be null.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UserMessage")]
  public class UserMessage : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// Required and varint-encoded; the values run from 1 to 3.
    /// </summary>
    private UserMessage.MessageType _message_type;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"message_type", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
    public UserMessage.MessageType message_type
    {
      get { return _message_type; }
      set { _message_type = value; }
    }

    private string _source;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"source", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string source
    {
      get { return _source; }
      set { _source = value; }
    }

    private string _subject;
    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"subject", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string subject
    {
      get { return _subject; }
      set { _subject = value; }
    }

    private string _text;
    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"text", DataFormat = global::ProtoBuf.DataFormat.Default)]
    public string text
    {
      get { return _text; }
      set { _text = value; }
    }

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// There is no 0 member, so an unset message_type holds a value outside the named members.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"MessageType")]
    public enum MessageType
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"CRITICAL_ERROR", Value=1)]
      CRITICAL_ERROR = 1,
            
      [global::ProtoBuf.ProtoEnum(Name=@"WARNING", Value=2)]
      WARNING = 2,
            
      [global::ProtoBuf.ProtoEnum(Name=@"INFO", Value=3)]
      INFO = 3
    }

  }

  /// <summary>
  /// Holds only the collapsing level enum. NONE asks for every single update.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"RealTimeCollapsing")]
  public class RealTimeCollapsing : global::ProtoBuf.IExtensible
  {

    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

    /// <summary>
    /// NONE is the only member, so Logon.collapsing_level can be only null or 0.
    /// </summary>
    [global::ProtoBuf.ProtoContract(Name=@"Level")]
    public enum Level
    {
            
      [global::ProtoBuf.ProtoEnum(Name=@"NONE", Value=0)]
      NONE = 0
    }

  }

  /// <summary>
  /// Element of the user attribute lists in EvriFen.cs. No field of it is read.
  /// </summary>
  [global::System.Serializable, global::ProtoBuf.ProtoContract(Name = @"UserAttribute")]
  public class UserAttribute : global::ProtoBuf.IExtensible
  {

    /// <summary>
    /// With no declared fields, whatever a received UserAttribute contains ends up in this store
    /// and is written back out if the element is serialized again.
    /// </summary>
    private global::ProtoBuf.IExtension extensionObject;
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }

  }
}
#pragma warning restore 1591
