/*
 * Client stubs for a remote championship service. For each operation, Client writes a named Call
 * message holding an *_args struct, flushes the output transport, and then reads an *_result
 * struct back from the input protocol. Each *_result holds either a response in field 0 or a
 * ServiceException in field 1. The recv_ methods return the response, throw the ServiceException,
 * rethrow a TApplicationException sent as an Exception message, and otherwise throw MissingResult.
 * All args and result classes follow one pattern: setters raise __isset flags, Write emits only
 * flagged non-null fields and then Stop, and Read skips unknown or mistyped fields.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  /// <summary>
  /// Championship server, reached over HTTP with the compact protocol.
  /// </summary>
  public partial class ChampionshipService {
    /// <summary>
    /// A blocking client. Each public operation runs its send_ and then its recv_ on the two stored
    /// protocols. Every recv_ takes the next message from iprot_, so calls on one instance are
    /// expected to run one at a time.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// Uses one protocol for both directions; Dispose then finds iprot_ and oprot_ to be the same
      /// object and disposes it only once.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Takes separate input and output protocols; Dispose(true) later disposes both of them.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      /// <summary>
      /// Reply messages are read from iprot_ and requests are written to oprot_; only oprot_'s
      /// Transport is flushed by the client.
      /// </summary>
      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Sequence id stamped on each outgoing Call header; the recv_ methods read the reply header
      /// only for its message type.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      /// <summary>
      /// Makes Dispose idempotent: once set, later Dispose calls release nothing.
      /// </summary>
      private bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// The protocols are released only when disposing is true, but the instance is marked
      /// disposed in either case, so a Dispose(false) followed by Dispose(true) frees nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          if (disposing) {
            if (iprot_ != null) iprot_.Dispose();
            // Skipped when both references point to the same protocol, so the single-protocol
            // constructor never disposes one object twice.
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        _IsDisposed = true;
      }

      /// <summary>
      /// Round trip for "status": sends the ChampionshipStatusRequest, then blocks until
      /// recv_status has parsed the reply or thrown.
      /// </summary>
      public ChampionshipStatusResponse status(ChampionshipStatusRequest request)
      {
        send_status(request);
        return recv_status();
      }

      /// <summary>
      /// Can also be called on its own and paired with a later recv_status, as long as no other
      /// message is read from iprot_ in between.
      /// </summary>
      public void send_status(ChampionshipStatusRequest request)
      {
        // The message name selects the remote method, so it must match the service's name exactly;
        // the message type Call means a reply is expected.
        oprot_.WriteMessageBegin(new TMessage("status", TMessageType.Call, seqid_));
        status_args args = new status_args();
        // Setting Request raises its flag even for null, but status_args.Write skips a null
        // request, so the args struct then goes out with no fields.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Without this flush a buffering transport could keep the request, and recv_status would
        // wait for a reply that never comes.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Decides the outcome in a fixed order: an Exception-type message first, then the success
      /// field, then the se field, and MissingResult if neither is set.
      /// </summary>
      public ChampionshipStatusResponse recv_status()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception-type message holds a TApplicationException instead of a status_result. It
        // is read, and ReadMessageEnd is called before throwing, so the input stream is left at
        // the next message.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        // A fresh result object starts with both flags false, so only what this reply contains can
        // set them.
        status_result result = new status_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked first, so a reply that sets both fields returns the response and
        // ignores the ServiceException.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // The ServiceException read from field 1 is thrown as-is to whoever called status.
          throw result.Se;
        }
        // Reached when the reply sets neither field, for example a result struct holding only the
        // Stop marker.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "status failed: unknown result");
      }

      /// <summary>
      /// Round trip for "race": sends a ChampionshipRaceRequest and returns the
      /// ChampionshipRaceResponse, or throws whatever recv_race throws.
      /// </summary>
      public ChampionshipRaceResponse race(ChampionshipRaceRequest request)
      {
        send_race(request);
        return recv_race();
      }

      public void send_race(ChampionshipRaceRequest request)
      {
        // Same header layout as every other call: the operation name, TMessageType.Call, and the
        // current seqid_.
        oprot_.WriteMessageBegin(new TMessage("race", TMessageType.Call, seqid_));
        race_args args = new race_args();
        args.Request = request;
        // The request travels as field 1 of race_args, the only field that struct writes.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Follows the same decision order as recv_status: Exception message, then success in field
      /// 0, then ServiceException in field 1, else MissingResult.
      /// </summary>
      public ChampionshipRaceResponse recv_race()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        race_result result = new race_result();
        result.Read(iprot_);
        // ReadMessageEnd runs before the flag checks, so the message is fully consumed even when
        // this method goes on to throw.
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // Example: a reply whose race_result holds only a struct at ID 1 sets Se and leaves
          // success false, so this line throws that ServiceException.
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "race failed: unknown result");
      }

      /// <summary>
      /// Round trip for "bonus" with a ChampionshipBonusRequest; nothing is cached, so every call
      /// reaches the server.
      /// </summary>
      public ChampionshipBonusResponse bonus(ChampionshipBonusRequest request)
      {
        send_bonus(request);
        return recv_bonus();
      }

      public void send_bonus(ChampionshipBonusRequest request)
      {
        // The header is a Call rather than a Oneway, so the server answers and recv_bonus blocks
        // until that answer arrives.
        oprot_.WriteMessageBegin(new TMessage("bonus", TMessageType.Call, seqid_));
        bonus_args args = new bonus_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Success is flagged only after bonus_result.Read has built and filled a new
      /// ChampionshipBonusResponse, so a value returned here is never null.
      /// </summary>
      public ChampionshipBonusResponse recv_bonus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        bonus_result result = new bonus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A success struct that arrives with a wrong wire type is skipped by Read, which makes the
        // reply fall through to the se check and then to MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "bonus failed: unknown result");
      }

      /// <summary>
      /// The only operation without a request argument: it sends an empty bigPrize_args and returns
      /// a BigPrizeStatusResponse.
      /// </summary>
      public BigPrizeStatusResponse bigPrize()
      {
        send_bigPrize();
        return recv_bigPrize();
      }

      public void send_bigPrize()
      {
        oprot_.WriteMessageBegin(new TMessage("bigPrize", TMessageType.Call, seqid_));
        // bigPrize_args has no fields, but it is still written so that the Call message carries a
        // struct body, which here is just a Stop marker.
        bigPrize_args args = new bigPrize_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Handles the reply like the other recv_ methods; a ServiceException in field 1 is thrown
      /// as-is.
      /// </summary>
      public BigPrizeStatusResponse recv_bigPrize()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        bigPrize_result result = new bigPrize_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // The message text names the operation, which tells this MissingResult apart from those of
        // the other operations.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "bigPrize failed: unknown result");
      }

      /// <summary>
      /// Round trip for "activateDeviceCode": sends a DeviceCodeActivationRequest and returns a
      /// DeviceCodeActivationResponse.
      /// </summary>
      public DeviceCodeActivationResponse activateDeviceCode(DeviceCodeActivationRequest request)
      {
        send_activateDeviceCode(request);
        return recv_activateDeviceCode();
      }

      public void send_activateDeviceCode(DeviceCodeActivationRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("activateDeviceCode", TMessageType.Call, seqid_));
        activateDeviceCode_args args = new activateDeviceCode_args();
        // A null request is still assigned and flagged here, but activateDeviceCode_args.Write
        // leaves it out.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing ends the request; everything written since WriteMessageBegin goes out together.
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Field 0 of activateDeviceCode_result holds the response and field 1 the ServiceException;
      /// any other field the server adds is skipped while reading.
      /// </summary>
      public DeviceCodeActivationResponse recv_activateDeviceCode()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        activateDeviceCode_result result = new activateDeviceCode_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Raised only after the whole reply has been read and ended, so the client can still issue
        // its next call on the same stream.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "activateDeviceCode failed: unknown result");
      }

      /// <summary>
      /// Round trip for "lottery": sends a LotteryRequest and returns the LotteryResponse.
      /// </summary>
      public LotteryResponse lottery(LotteryRequest request)
      {
        send_lottery(request);
        return recv_lottery();
      }

      public void send_lottery(LotteryRequest request)
      {
        // Writing the header, the args struct and the message end must happen in this order before
        // the flush, or the message framing would not match what the reader expects.
        oprot_.WriteMessageBegin(new TMessage("lottery", TMessageType.Call, seqid_));
        lottery_args args = new lottery_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads exactly one reply message, so it must be paired with exactly one earlier
      /// send_lottery.
      /// </summary>
      public LotteryResponse recv_lottery()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // A TApplicationException here comes from the messaging layer, not from the lottery logic,
        // which uses the ServiceException in field 1.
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
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "lottery failed: unknown result");
      }

      /// <summary>
      /// The wire name is "checkExtraBonus", while the request and response types are named
      /// GetExtraBonusOnStart…; only the string in send_checkExtraBonus reaches the server.
      /// </summary>
      public GetExtraBonusOnStartResponse checkExtraBonus(GetExtraBonusOnStartRequest request)
      {
        send_checkExtraBonus(request);
        return recv_checkExtraBonus();
      }

      public void send_checkExtraBonus(GetExtraBonusOnStartRequest request)
      {
        // Changing this string breaks the call even if the C# method keeps its name, because the
        // name in the header selects the remote method.
        oprot_.WriteMessageBegin(new TMessage("checkExtraBonus", TMessageType.Call, seqid_));
        checkExtraBonus_args args = new checkExtraBonus_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the GetExtraBonusOnStartResponse from field 0; a ServiceException in field 1 is
      /// thrown; an empty result gives MissingResult.
      /// </summary>
      public GetExtraBonusOnStartResponse recv_checkExtraBonus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        checkExtraBonus_result result = new checkExtraBonus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "checkExtraBonus failed: unknown result");
      }

      /// <summary>
      /// Round trip for "startNewStage" with a ChampionshipStartNewStageRequest.
      /// </summary>
      public ChampionshipStartNewStageResponse startNewStage(ChampionshipStartNewStageRequest request)
      {
        send_startNewStage(request);
        return recv_startNewStage();
      }

      public void send_startNewStage(ChampionshipStartNewStageRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("startNewStage", TMessageType.Call, seqid_));
        startNewStage_args args = new startNewStage_args();
        // Wrapping the request in startNewStage_args puts it at field ID 1, which the server side
        // of the args reads back.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Same reply handling as the other operations; only a flagged field counts as present,
      /// whatever the private fields hold.
      /// </summary>
      public ChampionshipStartNewStageResponse recv_startNewStage()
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
        // The text "startNewStage failed: unknown result" comes with ExceptionType.MissingResult,
        // which callers can test instead of parsing the message.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "startNewStage failed: unknown result");
      }

      /// <summary>
      /// Round trip for "leaderboard": sends a ChampionshipLeaderboardRequest and returns a
      /// ChampionshipLeaderboardResponse.
      /// </summary>
      public ChampionshipLeaderboardResponse leaderboard(ChampionshipLeaderboardRequest request)
      {
        send_leaderboard(request);
        return recv_leaderboard();
      }

      public void send_leaderboard(ChampionshipLeaderboardRequest request)
      {
        // The sequence id written here is the same for every call made by this instance unless
        // seqid_ is changed elsewhere.
        oprot_.WriteMessageBegin(new TMessage("leaderboard", TMessageType.Call, seqid_));
        leaderboard_args args = new leaderboard_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the reply to the last send_leaderboard; if a different operation's reply were next
      /// on the stream, its fields would be parsed into leaderboard_result by ID alone.
      /// </summary>
      public ChampionshipLeaderboardResponse recv_leaderboard()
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
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Also reached when field 0 arrives with a non-struct type, because Read skips it without
        // setting the flag.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "leaderboard failed: unknown result");
      }

      /// <summary>
      /// Round trip for "leaderboardPlayer" with a ChampionshipLeaderboardGetPlayerRequest.
      /// </summary>
      public ChampionshipLeaderboardGetPlayerResponse leaderboardPlayer(ChampionshipLeaderboardGetPlayerRequest request)
      {
        send_leaderboardPlayer(request);
        return recv_leaderboardPlayer();
      }

      public void send_leaderboardPlayer(ChampionshipLeaderboardGetPlayerRequest request)
      {
        // The wire name "leaderboardPlayer" is shorter than the request type name; the two are
        // tied together only by this method.
        oprot_.WriteMessageBegin(new TMessage("leaderboardPlayer", TMessageType.Call, seqid_));
        leaderboardPlayer_args args = new leaderboardPlayer_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the ChampionshipLeaderboardGetPlayerResponse, or throws in the same order as every
      /// other recv_ method.
      /// </summary>
      public ChampionshipLeaderboardGetPlayerResponse recv_leaderboardPlayer()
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
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Both flags false means the result struct held neither field 0 nor field 1 as a struct.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "leaderboardPlayer failed: unknown result");
      }

      /// <summary>
      /// Round trip for "passwordRestore": sends a PasswordRestoreRequest and returns a
      /// PasswordRestoreResponse.
      /// </summary>
      public PasswordRestoreResponse passwordRestore(PasswordRestoreRequest request)
      {
        send_passwordRestore(request);
        return recv_passwordRestore();
      }

      public void send_passwordRestore(PasswordRestoreRequest request)
      {
        // Apart from its name and argument type, this send follows exactly the same steps as every
        // other send_ method, so framing stays uniform across operations.
        oprot_.WriteMessageBegin(new TMessage("passwordRestore", TMessageType.Call, seqid_));
        passwordRestore_args args = new passwordRestore_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the PasswordRestoreResponse or throws; a failure reported by the service arrives
      /// as the ServiceException in field 1.
      /// </summary>
      public PasswordRestoreResponse recv_passwordRestore()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        passwordRestore_result result = new passwordRestore_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Thrown after ReadMessageEnd, so the reply is fully consumed before the caller sees the
        // error.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "passwordRestore failed: unknown result");
      }

      /// <summary>
      /// The C# method and its sender send_sendLoginToConfirm share the "send" prefix; the wire
      /// name is "sendLoginToConfirm".
      /// </summary>
      public SendLoginToConfirmResponse sendLoginToConfirm(SendLoginToConfirmRequest request)
      {
        send_sendLoginToConfirm(request);
        return recv_sendLoginToConfirm();
      }

      public void send_sendLoginToConfirm(SendLoginToConfirmRequest request)
      {
        // The name in this header must stay "sendLoginToConfirm" for the server to dispatch it to
        // the right method.
        oprot_.WriteMessageBegin(new TMessage("sendLoginToConfirm", TMessageType.Call, seqid_));
        sendLoginToConfirm_args args = new sendLoginToConfirm_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Handles the reply like the other recv_ methods: Exception message, then success, then se,
      /// else MissingResult.
      /// </summary>
      public SendLoginToConfirmResponse recv_sendLoginToConfirm()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        sendLoginToConfirm_result result = new sendLoginToConfirm_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          // The response object was created and filled by sendLoginToConfirm_result.Read, so it is
          // the one decoded from this reply.
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "sendLoginToConfirm failed: unknown result");
      }

      /// <summary>
      /// Round trip for "championshipTicketsStatus" with a ChampionshipTicketsStatusRequest.
      /// </summary>
      public ChampionshipTicketsStatusResponse championshipTicketsStatus(ChampionshipTicketsStatusRequest request)
      {
        send_championshipTicketsStatus(request);
        return recv_championshipTicketsStatus();
      }

      public void send_championshipTicketsStatus(ChampionshipTicketsStatusRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("championshipTicketsStatus", TMessageType.Call, seqid_));
        championshipTicketsStatus_args args = new championshipTicketsStatus_args();
        // The args object is created fresh for each call, so nothing from a previous request is
        // written again.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the ChampionshipTicketsStatusResponse from field 0 or throws the ServiceException
      /// from field 1.
      /// </summary>
      public ChampionshipTicketsStatusResponse recv_championshipTicketsStatus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        championshipTicketsStatus_result result = new championshipTicketsStatus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Only reached after both flag checks fail, for instance when the server sent an empty
        // championshipTicketsStatus_result.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "championshipTicketsStatus failed: unknown result");
      }

      /// <summary>
      /// Round trip for "enterChampionship": sends an EnterChampionshipRequest and returns an
      /// EnterChampionshipResponse.
      /// </summary>
      public EnterChampionshipResponse enterChampionship(EnterChampionshipRequest request)
      {
        send_enterChampionship(request);
        return recv_enterChampionship();
      }

      public void send_enterChampionship(EnterChampionshipRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("enterChampionship", TMessageType.Call, seqid_));
        enterChampionship_args args = new enterChampionship_args();
        args.Request = request;
        // args.Write writes the request struct at field 1 followed by Stop, and WriteMessageEnd
        // closes the message around it.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// A TApplicationException sent by the server, for example for an unknown method name, is
      /// rethrown here after being read.
      /// </summary>
      public EnterChampionshipResponse recv_enterChampionship()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        enterChampionship_result result = new enterChampionship_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          // A reply that sets both success and se returns the response here and never reaches the
          // ServiceException.
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "enterChampionship failed: unknown result");
      }

      /// <summary>
      /// Round trip for "addTicketsToPlayer" with an AddTicketsToPlayerRequest.
      /// </summary>
      public AddTicketsToPlayerResponse addTicketsToPlayer(AddTicketsToPlayerRequest request)
      {
        send_addTicketsToPlayer(request);
        return recv_addTicketsToPlayer();
      }

      public void send_addTicketsToPlayer(AddTicketsToPlayerRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("addTicketsToPlayer", TMessageType.Call, seqid_));
        addTicketsToPlayer_args args = new addTicketsToPlayer_args();
        // The request is passed by reference into the args object and serialised from there during
        // this call.
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the AddTicketsToPlayerResponse from field 0 or throws in the shared order.
      /// </summary>
      public AddTicketsToPlayerResponse recv_addTicketsToPlayer()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        addTicketsToPlayer_result result = new addTicketsToPlayer_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          // The ServiceException is itself a Thrift struct read from field 1 and thrown unchanged.
          throw result.Se;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "addTicketsToPlayer failed: unknown result");
      }

      /// <summary>
      /// Round trip for "addResourceToPlayerCheck" with an AddResourceToPlayerCheckRequest.
      /// </summary>
      public AddResourceToPlayerCheckResponse addResourceToPlayerCheck(AddResourceToPlayerCheckRequest request)
      {
        send_addResourceToPlayerCheck(request);
        return recv_addResourceToPlayerCheck();
      }

      public void send_addResourceToPlayerCheck(AddResourceToPlayerCheckRequest request)
      {
        // As with every operation, the Call header is written before the args and finished before
        // the flush.
        oprot_.WriteMessageBegin(new TMessage("addResourceToPlayerCheck", TMessageType.Call, seqid_));
        addResourceToPlayerCheck_args args = new addResourceToPlayerCheck_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the AddResourceToPlayerCheckResponse from field 0, or throws.
      /// </summary>
      public AddResourceToPlayerCheckResponse recv_addResourceToPlayerCheck()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        addResourceToPlayerCheck_result result = new addResourceToPlayerCheck_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // The unknown-result error carries this operation's name, like its counterparts in the
        // other recv_ methods.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "addResourceToPlayerCheck failed: unknown result");
      }

      /// <summary>
      /// Round trip for "cheaterAlert": sends a CheaterAlertRequest and waits for a
      /// CheaterAlertResponse like every other Call.
      /// </summary>
      public CheaterAlertResponse cheaterAlert(CheaterAlertRequest request)
      {
        send_cheaterAlert(request);
        return recv_cheaterAlert();
      }

      public void send_cheaterAlert(CheaterAlertRequest request)
      {
        oprot_.WriteMessageBegin(new TMessage("cheaterAlert", TMessageType.Call, seqid_));
        cheaterAlert_args args = new cheaterAlert_args();
        args.Request = request;
        // Only field 1 is written; cheaterAlert_args has no other fields.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the reply for cheaterAlert; the outcome rules match the other recv_ methods.
      /// </summary>
      public CheaterAlertResponse recv_cheaterAlert()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        cheaterAlert_result result = new cheaterAlert_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Reached when neither field of cheaterAlert_result was read as a struct.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "cheaterAlert failed: unknown result");
      }

      /// <summary>
      /// Round trip for "sendBalanceInfo": sends a BalanceInfoRequest and returns a
      /// BalanceInfoResponse.
      /// </summary>
      public BalanceInfoResponse sendBalanceInfo(BalanceInfoRequest request)
      {
        send_sendBalanceInfo(request);
        return recv_sendBalanceInfo();
      }

      public void send_sendBalanceInfo(BalanceInfoRequest request)
      {
        // The wire name here is the C# method name, sendBalanceInfo, not the request type name.
        oprot_.WriteMessageBegin(new TMessage("sendBalanceInfo", TMessageType.Call, seqid_));
        sendBalanceInfo_args args = new sendBalanceInfo_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// The last operation of the client; it decodes sendBalanceInfo_result and applies the same
      /// order of checks.
      /// </summary>
      public BalanceInfoResponse recv_sendBalanceInfo()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        sendBalanceInfo_result result = new sendBalanceInfo_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.se) {
          throw result.Se;
        }
        // Ends the decision chain shared by all recv_ methods.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "sendBalanceInfo failed: unknown result");
      }
    }

    [Serializable]
    public partial class status_args : TBase
    {
      /// <summary>
      /// The single argument of status, carried as a struct at field ID 1.
      /// </summary>
      private ChampionshipStatusRequest _request;

      public ChampionshipStatusRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      /// <summary>
      /// Only the Request setter, which Read also uses, raises this flag; a freshly created object
      /// has it false.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args on the receiving side: a struct at ID 1 becomes Request, any other ID or
      /// wire type is skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A new ChampionshipStatusRequest is created per read, so a repeated field 1
              // replaces the earlier one.
              if (field.Type == TType.Struct) { Request = new ChampionshipStatusRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // ReadFieldEnd follows every field, whether read or skipped, to keep the protocol's
          // field bookkeeping paired with ReadFieldBegin.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 only when Request is both flagged and non-null, then Stop; an unset request
      /// gives a struct with no fields.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("status_args");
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
    public partial class status_result : TBase
    {
      /// <summary>
      /// Holds the normal reply of status, field 0; _se holds the ServiceException from field 1.
      /// </summary>
      private ChampionshipStatusResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipStatusResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      /// <summary>
      /// recv_status reads these flags, not the nullness of the fields, to decide whether to return
      /// or throw.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Example: a reply with a struct at ID 0 sets Success and its flag; one with a struct at ID
      /// 1 sets Se; an I64 at ID 0 is skipped and leaves success false.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipStatusResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 1:
              if (field.Type == TType.Struct) { Se = new com.cyrevex.dragracing.protocol.common.ServiceException(); Se.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          // Called after every field, so the loop reads exactly one field header per iteration
          // until Stop.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Encodes the result on the sending side; if both fields are set both are written, and
      /// recv_status then uses only success.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("status_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The null test matters because the setter flags even a null value; without it Write would
        // call Write on null.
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
    public partial class race_args : TBase
    {
      /// <summary>
      /// Sole argument of race, a ChampionshipRaceRequest at field ID 1.
      /// </summary>
      private ChampionshipRaceRequest _request;

      public ChampionshipRaceRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      /// <summary>
      /// Setting Request to null still raises this flag; Write checks the value as well.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// A field 1 that is not a struct, or a field with another ID, is skipped and leaves Request
      /// and its flag unchanged.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipRaceRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Field order is fixed: field 1 when present, then Stop, then the struct end.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("race_args");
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
    public partial class race_result : TBase
    {
      /// <summary>
      /// Field 0 of the race reply, the ChampionshipRaceResponse; _se is field 1.
      /// </summary>
      private ChampionshipRaceResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipRaceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Consumes the whole result struct up to Stop, filling Success or Se by ID and skipping the
      /// rest.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // The response object is created here, before its own Read, so Success is never null
              // once this branch has run.
              if (field.Type == TType.Struct) { Success = new ChampionshipRaceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes success at ID 0 and se at ID 1, each only when flagged and non-null, followed by
      /// Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("race_result");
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
    public partial class bonus_args : TBase
    {
      /// <summary>
      /// Sole argument of bonus, a ChampionshipBonusRequest at field ID 1.
      /// </summary>
      private ChampionshipBonusRequest _request;

      public ChampionshipBonusRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Unknown fields are skipped, so a sender that adds a field 2 still decodes here without
      /// error.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipBonusRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Name "bonus_args" is handed to WriteStructBegin; the compact protocol named in the class
      /// comment does not write struct names to the wire.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("bonus_args");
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
    public partial class bonus_result : TBase
    {
      /// <summary>
      /// Holds the bonus reply: success at ID 0, ServiceException at ID 1.
      /// </summary>
      private ChampionshipBonusResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipBonusResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// The loop ends only at a Stop field, so a truncated stream makes the protocol's read fail
      /// rather than return a partial result.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipBonusResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Mirror of Read: the same IDs and types, and the same Stop terminator.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("bonus_result");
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
    public partial class bigPrize_args : TBase
    {
      /// <summary>
      /// bigPrize_args has no fields: every field read is skipped until Stop.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // With no declared fields, even a well-formed extra field from a sender is consumed
            // and discarded here.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes an empty struct, the begin marker, Stop and the end marker, which is all the
      /// bigPrize call sends as its body.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("bigPrize_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class bigPrize_result : TBase
    {
      /// <summary>
      /// Field 0 of the bigPrize reply, a BigPrizeStatusResponse; _se is field 1.
      /// </summary>
      private BigPrizeStatusResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public BigPrizeStatusResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Decodes the bigPrize reply; a struct at ID 0 fills Success and a struct at ID 1 fills Se.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new BigPrizeStatusResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes whichever of success and se are flagged and non-null, in ID order, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("bigPrize_result");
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
    public partial class activateDeviceCode_args : TBase
    {
      /// <summary>
      /// Sole argument of activateDeviceCode, a DeviceCodeActivationRequest at field ID 1.
      /// </summary>
      private DeviceCodeActivationRequest _request;

      public DeviceCodeActivationRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// A field 1 with the wrong wire type is skipped, so Request stays unset and its flag false.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new DeviceCodeActivationRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Leaves out the request when it is unset or null, so the receiver then sees no field 1.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("activateDeviceCode_args");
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
    public partial class activateDeviceCode_result : TBase
    {
      /// <summary>
      /// Holds the activateDeviceCode reply: the response at ID 0, the ServiceException at ID 1.
      /// </summary>
      private DeviceCodeActivationResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public DeviceCodeActivationResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads fields until Stop; a duplicate ID 0 replaces the earlier Success with a newly read
      /// object.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new DeviceCodeActivationResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Server-side encoding of the reply; the client only reads it.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("activateDeviceCode_result");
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
      /// <summary>
      /// Sole argument of lottery, a LotteryRequest at field ID 1.
      /// </summary>
      private LotteryRequest _request;

      public LotteryRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Pairs ReadStructBegin and ReadStructEnd around the field loop, as the protocol requires
      /// for every struct.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new LotteryRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Field 1 is written only if flagged and non-null; Stop is always written.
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
      /// <summary>
      /// Holds the lottery reply: LotteryResponse at ID 0, ServiceException at ID 1.
      /// </summary>
      private LotteryResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public LotteryResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Example: a reply carrying only Stop leaves both flags false, and recv_lottery then throws
      /// MissingResult.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new LotteryResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes success before se; a reader matches fields by ID, so this order is not something
      /// the reader depends on.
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
    public partial class checkExtraBonus_args : TBase
    {
      /// <summary>
      /// Sole argument of checkExtraBonus, a GetExtraBonusOnStartRequest at field ID 1.
      /// </summary>
      private GetExtraBonusOnStartRequest _request;

      public GetExtraBonusOnStartRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; anything other than a struct at ID 1 is skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new GetExtraBonusOnStartRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// The struct name written here is "checkExtraBonus_args", following the wire name of the
      /// operation, not the request type name.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("checkExtraBonus_args");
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
    public partial class checkExtraBonus_result : TBase
    {
      /// <summary>
      /// Holds the checkExtraBonus reply: GetExtraBonusOnStartResponse at ID 0, ServiceException at
      /// ID 1.
      /// </summary>
      private GetExtraBonusOnStartResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public GetExtraBonusOnStartResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Fills Success or Se by ID; a struct that arrives with a mismatched ID and type is skipped
      /// rather than treated as an error.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new GetExtraBonusOnStartResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes the flagged, non-null fields and then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("checkExtraBonus_result");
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
      /// <summary>
      /// Sole argument of startNewStage, a ChampionshipStartNewStageRequest at field ID 1.
      /// </summary>
      private ChampionshipStartNewStageRequest _request;

      public ChampionshipStartNewStageRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// A new ChampionshipStartNewStageRequest is made for each field 1 read, and its own Read
      /// consumes the nested struct.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipStartNewStageRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// An unset request gives an args struct holding only Stop.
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
      /// <summary>
      /// Holds the startNewStage reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private ChampionshipStartNewStageResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipStartNewStageResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads the result struct up to Stop; IDs other than 0 and 1 are skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipStartNewStageResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Encodes the reply on the sending side in the same layout Read expects.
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
    public partial class leaderboard_args : TBase
    {
      /// <summary>
      /// Sole argument of leaderboard, a ChampionshipLeaderboardRequest at field ID 1.
      /// </summary>
      private ChampionshipLeaderboardRequest _request;

      public ChampionshipLeaderboardRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the leaderboard args; unknown fields are consumed and dropped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipLeaderboardRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 if present, then Stop.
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
      /// <summary>
      /// Holds the leaderboard reply: ChampionshipLeaderboardResponse at ID 0, ServiceException at
      /// ID 1.
      /// </summary>
      private ChampionshipLeaderboardResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipLeaderboardResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Each field is read into a newly created object, so the result never shares objects with
      /// earlier replies.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipLeaderboardResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Both fields are written if both are set; the reader then prefers success.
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
    public partial class leaderboardPlayer_args : TBase
    {
      /// <summary>
      /// Sole argument of leaderboardPlayer, a ChampionshipLeaderboardGetPlayerRequest at field ID
      /// 1.
      /// </summary>
      private ChampionshipLeaderboardGetPlayerRequest _request;

      public ChampionshipLeaderboardGetPlayerRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; a non-struct field 1 is skipped and leaves Request unset.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipLeaderboardGetPlayerRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the request at ID 1 when flagged and non-null, then Stop.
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
      /// <summary>
      /// Holds the leaderboardPlayer reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private ChampionshipLeaderboardGetPlayerResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipLeaderboardGetPlayerResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads until Stop, filling Success or Se and skipping everything else.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipLeaderboardGetPlayerResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes the same two fields Read understands, each guarded by its flag and a null test.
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
    public partial class passwordRestore_args : TBase
    {
      /// <summary>
      /// Sole argument of passwordRestore, a PasswordRestoreRequest at field ID 1.
      /// </summary>
      private PasswordRestoreRequest _request;

      public PasswordRestoreRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args by field ID only; the field name is not checked.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new PasswordRestoreRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// The TField is filled completely before WriteFieldBegin, and Request.Write writes the
      /// nested struct between the field markers.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("passwordRestore_args");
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
    public partial class passwordRestore_result : TBase
    {
      /// <summary>
      /// Holds the passwordRestore reply: PasswordRestoreResponse at ID 0, ServiceException at ID
      /// 1.
      /// </summary>
      private PasswordRestoreResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public PasswordRestoreResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Example: a struct at ID 1 sets Se and its flag, so recv_passwordRestore throws it.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new PasswordRestoreResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes success and se when present, then Stop and the struct end.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("passwordRestore_result");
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
    public partial class sendLoginToConfirm_args : TBase
    {
      /// <summary>
      /// Sole argument of sendLoginToConfirm, a SendLoginToConfirmRequest at field ID 1.
      /// </summary>
      private SendLoginToConfirmRequest _request;

      public SendLoginToConfirmRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; every field other than a struct at ID 1 is skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new SendLoginToConfirmRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Leaves out a null or unset request and always ends with Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("sendLoginToConfirm_args");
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
    public partial class sendLoginToConfirm_result : TBase
    {
      /// <summary>
      /// Holds the sendLoginToConfirm reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private SendLoginToConfirmResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public SendLoginToConfirmResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads the result struct; a field 0 with an unexpected type is skipped and leaves Success
      /// unset.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new SendLoginToConfirmResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Mirrors Read with the same IDs and types.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("sendLoginToConfirm_result");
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
    public partial class championshipTicketsStatus_args : TBase
    {
      /// <summary>
      /// Sole argument of championshipTicketsStatus, a ChampionshipTicketsStatusRequest at field ID
      /// 1.
      /// </summary>
      private ChampionshipTicketsStatusRequest _request;

      public ChampionshipTicketsStatusRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args up to Stop; unknown IDs are skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new ChampionshipTicketsStatusRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 when present, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("championshipTicketsStatus_args");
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
    public partial class championshipTicketsStatus_result : TBase
    {
      /// <summary>
      /// Holds the championshipTicketsStatus reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private ChampionshipTicketsStatusResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public ChampionshipTicketsStatusResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Fills Success or Se; each is a new object read from the nested struct.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new ChampionshipTicketsStatusResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes the present fields in ID order and ends with Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("championshipTicketsStatus_result");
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
    public partial class enterChampionship_args : TBase
    {
      /// <summary>
      /// Sole argument of enterChampionship, an EnterChampionshipRequest at field ID 1.
      /// </summary>
      private EnterChampionshipRequest _request;

      public EnterChampionshipRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; only a struct at ID 1 is kept.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new EnterChampionshipRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the request when flagged and non-null, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("enterChampionship_args");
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
    public partial class enterChampionship_result : TBase
    {
      /// <summary>
      /// Holds the enterChampionship reply: EnterChampionshipResponse at ID 0, ServiceException at
      /// ID 1.
      /// </summary>
      private EnterChampionshipResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public EnterChampionshipResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads until Stop; a repeated ID replaces the earlier value with a freshly read object.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new EnterChampionshipResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Encodes the reply with the same field IDs the client reads.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("enterChampionship_result");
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
    public partial class addTicketsToPlayer_args : TBase
    {
      /// <summary>
      /// Sole argument of addTicketsToPlayer, an AddTicketsToPlayerRequest at field ID 1.
      /// </summary>
      private AddTicketsToPlayerRequest _request;

      public AddTicketsToPlayerRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; fields it does not know are skipped, not rejected.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new AddTicketsToPlayerRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 when flagged and non-null, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("addTicketsToPlayer_args");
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
    public partial class addTicketsToPlayer_result : TBase
    {
      /// <summary>
      /// Holds the addTicketsToPlayer reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private AddTicketsToPlayerResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public AddTicketsToPlayerResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads the result struct; Success and Se are set only from struct-typed fields.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new AddTicketsToPlayerResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes flagged, non-null fields and then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("addTicketsToPlayer_result");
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
    public partial class addResourceToPlayerCheck_args : TBase
    {
      /// <summary>
      /// Sole argument of addResourceToPlayerCheck, an AddResourceToPlayerCheckRequest at field ID
      /// 1.
      /// </summary>
      private AddResourceToPlayerCheckRequest _request;

      public AddResourceToPlayerCheckRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; a wrongly typed field 1 is skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new AddResourceToPlayerCheckRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the request at ID 1 if present; the Stop marker follows in every case.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("addResourceToPlayerCheck_args");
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
    public partial class addResourceToPlayerCheck_result : TBase
    {
      /// <summary>
      /// Holds the addResourceToPlayerCheck reply: response at ID 0, ServiceException at ID 1.
      /// </summary>
      private AddResourceToPlayerCheckResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public AddResourceToPlayerCheckResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads until Stop, setting a field's flag only when a struct was actually read for it.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new AddResourceToPlayerCheckResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Mirrors Read: success at ID 0, se at ID 1, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("addResourceToPlayerCheck_result");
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
    public partial class cheaterAlert_args : TBase
    {
      /// <summary>
      /// Sole argument of cheaterAlert, a CheaterAlertRequest at field ID 1.
      /// </summary>
      private CheaterAlertRequest _request;

      public CheaterAlertRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args; other fields are skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new CheaterAlertRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes the request when flagged and non-null, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("cheaterAlert_args");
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
    public partial class cheaterAlert_result : TBase
    {
      /// <summary>
      /// Holds the cheaterAlert reply: CheaterAlertResponse at ID 0, ServiceException at ID 1.
      /// </summary>
      private CheaterAlertResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public CheaterAlertResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads the result; an empty struct leaves both flags false and leads recv_cheaterAlert to
      /// MissingResult.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new CheaterAlertResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes the present fields in ID order, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("cheaterAlert_result");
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
    public partial class sendBalanceInfo_args : TBase
    {
      /// <summary>
      /// Sole argument of sendBalanceInfo, a BalanceInfoRequest at field ID 1.
      /// </summary>
      private BalanceInfoRequest _request;

      public BalanceInfoRequest Request { get { return _request; } set { __isset.request = true; this._request = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool request; }
      /// <summary>
      /// Decodes the args up to Stop; unknown fields are skipped.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) { Request = new BalanceInfoRequest(); Request.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes field 1 if flagged and non-null, then Stop.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("sendBalanceInfo_args");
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
    public partial class sendBalanceInfo_result : TBase
    {
      /// <summary>
      /// Holds the sendBalanceInfo reply: BalanceInfoResponse at ID 0, ServiceException at ID 1.
      /// </summary>
      private BalanceInfoResponse _success;
      private com.cyrevex.dragracing.protocol.common.ServiceException _se;

      public BalanceInfoResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }
      public com.cyrevex.dragracing.protocol.common.ServiceException Se { get { return _se; } set { __isset.se = true; this._se = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; public bool se; }
      /// <summary>
      /// Reads the result struct; Success is checked before Se by recv_sendBalanceInfo, so a reply
      /// with both fields returns the response.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              if (field.Type == TType.Struct) { Success = new BalanceInfoResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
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
      /// Writes success and se when present, ending with Stop and the struct end like every other
      /// struct here.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("sendBalanceInfo_result");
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
