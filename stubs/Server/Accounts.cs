// Stand-in for the game's login, jackpot and save servers (LoginService, JackpotService, SaveService): accounts by
// login with their password hash, the session of each login connection (PingV2 has no arguments), access tokens,
// each account's save, and a jackpot that grows with time and starts again each week. The operator (Operator.cs) bans
// accounts, sets the lowest client version accepted and queues a popup or a gift for an account's next login.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using Thrift.Protocol;

namespace GameServers;

public static class Accounts
{
    class Account
    {
        public string Uuid = Guid.NewGuid().ToString(), Nick, ConfirmedLogin;
        public byte[] Save;
        public BanInfo Ban;
        public InGamePopup Popup;
        public Gift Gift;
    }

    class Credentials
    {
        public string Hash;
        public Account Account;
    }

    static readonly Dictionary<string, Credentials> logins = new Dictionary<string, Credentials>();
    static readonly HashSet<string> reserved = new HashSet<string>();
    static readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
    public static long MinClientVersion;

    // The login a connection signed in with: each login connection is served on its own thread.
    [ThreadStatic] static string sessionLogin;

    public static readonly Service Login = new Service("login", t => new TBinaryProtocol(t))
        .On((LoginService.Login_args a) => new LoginService.Login_result { Success = SignIn(a.UserName, a.PasswordHash, a.ClientVersion) })
        .On((LoginService.Registration_args a) => new LoginService.Registration_result { Success = Register(a.UserName, a.PasswordHash, a.NickName, a.ClientVersion) })
        .On((LoginService.ReserveUserName_args a) => new LoginService.ReserveUserName_result
        {
            Success = Result(!logins.ContainsKey(a.UserName) && reserved.Add(a.UserName) ? LoginServiceResult.Success : LoginServiceResult.DublicateUserName)
        })
        .On((LoginService.ReleaseUserName_args a) => new LoginService.ReleaseUserName_result { Success = Result(reserved.Remove(a.UserName) ? LoginServiceResult.Success : LoginServiceResult.Fail) })
        .On((LoginService.ChangeUserNameOrPassword_args a) => new LoginService.ChangeUserNameOrPassword_result { Success = Change(a) })
        .On((LoginService.PingV2_args a) => new LoginService.PingV2_result { Success = Ping() });

    public static readonly Service Jackpot = new Service("jackpot", t => new TBinaryProtocol(t))
        .On((JackpotService.GetJackpotInfo_args a) => new JackpotService.GetJackpotInfo_result { Success = JackpotInfo(a.AccessToken) });

    public static readonly Service Save = new Service("save", t => new TBinaryProtocol(t))
        .On((SaveService.PullSaveData_args a) => new SaveService.PullSaveData_result
        {
            Success = tokens.TryGetValue(a.AccessToken, out var account)
                ? new PullSaveResponse { Result = SaveServiceResult.Success, SaveData = account.Save }
                : new PullSaveResponse { Result = SaveServiceResult.Fail }
        })
        .On((SaveService.PushSaveData_args a) => new SaveService.PushSaveData_result { Success = Push(a.AccessToken, a.SaveData) })
        .On((SaveService.GetMD5LastSave_args a) => new SaveService.GetMD5LastSave_result
        {
            Success = tokens.TryGetValue(a.AccessToken, out var account)
                ? new GetMD5Response { Result = SaveServiceResult.Success, MD5 = account.Save == null ? null : Convert.ToBase64String(MD5.Create().ComputeHash(account.Save)) }
                : new GetMD5Response { Result = SaveServiceResult.Fail }
        });

    static LoginServiceResponse Result(LoginServiceResult result) => new LoginServiceResponse(result, false);

    // A login whose account has since confirmed an email is told to use that email instead. A popup or gift queued
    // for the account goes with its next successful login.
    static LoginServiceResponse SignIn(string login, string hash, long version)
    {
        if (version < MinClientVersion) return Result(LoginServiceResult.VersionExpired);
        if (!logins.TryGetValue(login, out var entry) || entry.Hash != hash) return Result(LoginServiceResult.NotCorrectUserNameOrPassword);
        var account = entry.Account;
        if (account.ConfirmedLogin != null && account.ConfirmedLogin != login)
            return new LoginServiceResponse(LoginServiceResult.UseConfirmedLogin, true) { ConfirmedLogin = account.ConfirmedLogin };
        if (account.Ban != null) return new LoginServiceResponse(LoginServiceResult.BANNED, account.ConfirmedLogin != null) { BanInfo = account.Ban };
        sessionLogin = login;
        var token = Guid.NewGuid().ToString("N");
        tokens[token] = account;
        return new LoginServiceResponse(LoginServiceResult.Success, account.ConfirmedLogin != null)
        {
            AccessToken = token, UUID = account.Uuid, NickName = account.Nick, ServerTimeStamp = Server.JavaNow, InGamePopup = Take(ref account.Popup), Gift = Take(ref account.Gift)
        };
    }

    static T Take<T>(ref T queued) where T : class
    {
        var value = queued;
        queued = null;
        return value;
    }

    static LoginServiceResponse Register(string login, string hash, string nick, long version)
    {
        if (version < MinClientVersion) return Result(LoginServiceResult.VersionExpired);
        if (logins.ContainsKey(login) || reserved.Contains(login)) return Result(LoginServiceResult.DublicateUserName);
        logins[login] = new Credentials { Hash = hash, Account = new Account { Nick = nick } };
        return SignIn(login, hash, version);
    }

    static LoginServiceResponse Change(LoginService.ChangeUserNameOrPassword_args a)
    {
        if (sessionLogin == null || !tokens.TryGetValue(a.AccessToken, out var account) || logins[sessionLogin].Hash != a.LastPasswordHash)
            return Result(LoginServiceResult.NotCorrectUserNameOrPassword);
        if (a.NewUserName != sessionLogin && logins.ContainsKey(a.NewUserName)) return Result(LoginServiceResult.DublicateUserName);
        logins.Remove(sessionLogin);
        logins[sessionLogin = a.NewUserName] = new Credentials { Hash = a.NewPasswordHash, Account = account };
        if (!string.IsNullOrEmpty(a.NickName)) account.Nick = a.NickName;
        return new LoginServiceResponse(LoginServiceResult.Success, account.ConfirmedLogin != null) { AccessToken = a.AccessToken, UUID = account.Uuid, NickName = account.Nick };
    }

    // The first ping after the session's account confirmed an email moves the session to that email; a banned
    // account's ping answers BANNED.
    static PingResponse Ping()
    {
        if (sessionLogin == null) throw new InvalidOperationException("ping before a login");
        var account = logins[sessionLogin].Account;
        if (account.Ban != null) return new PingResponse(PingResult.BANNED) { BanInfo = account.Ban };
        if (account.ConfirmedLogin == null || account.ConfirmedLogin == sessionLogin) return new PingResponse(PingResult.SUCCESS);
        sessionLogin = account.ConfirmedLogin;
        return new PingResponse(PingResult.USE_CONFIRM_LOGIN) { ConfirmedLogin = account.ConfirmedLogin, ConfirmedNickName = account.Nick };
    }

    // The mail with the confirmation link can't be sent here, so the email counts as confirmed at once: it becomes
    // a second login of the temporary login's account, which the account then uses.
    public static SendLoginToConfirmResult Confirm(string tempLogin, string login, string hash, string nick)
    {
        if (logins.ContainsKey(login)) return SendLoginToConfirmResult.ALREADY_REGISTERED;
        if (!logins.TryGetValue(tempLogin, out var temp)) return SendLoginToConfirmResult.ERROR;
        logins[login] = new Credentials { Hash = hash, Account = temp.Account };
        temp.Account.ConfirmedLogin = login;
        temp.Account.Nick = nick;
        return SendLoginToConfirmResult.SUCCESS;
    }

    public static bool Exists(string login) => logins.ContainsKey(login);

    public static string Uuid(string login) => Of(login).Uuid;

    static Account Of(string login) => logins.TryGetValue(login, out var entry) ? entry.Account : throw new ArgumentException("no login " + login);

    // A ban with no end (BanTerm -1), dated now.
    public static void Ban(string login, string reason) => Of(login).Ban = new BanInfo { BanDescription = reason, BanDate = Server.JavaNow, BanTerm = -1 };

    // Shown on Android, the one platform the game reports.
    public static void Popup(string login, string header, string body) => Of(login).Popup = new InGamePopup { Header = header, Body = body, Android = true };

    public static void Give(string login, Gift gift) => Of(login).Gift = gift;

    static SaveServiceResult Push(string token, byte[] save)
    {
        if (!tokens.TryGetValue(token, out var account)) return SaveServiceResult.Fail;
        account.Save = save;
        return SaveServiceResult.Success;
    }

    // The jackpot grows by PerDay from Base through each week, then starts again.
    const double Base = 1000000, PerDay = 240000;

    static JackpotServiceInfoResponse JackpotInfo(string token)
    {
        if (token == null || !tokens.ContainsKey(token)) return new JackpotServiceInfoResponse(JackpotServiceResult.Fail);
        double day = (DateTime.UtcNow - Week.Start(Week.Now)).TotalDays;
        return new JackpotServiceInfoResponse(JackpotServiceResult.Success)
        {
            JackpotStartValue = Base + PerDay * day, JackpotPerday = PerDay, JackpotEndValue = Base + PerDay * 7
        };
    }
}

// The weeks that the jackpot, the championship and the group tournament run by, counted from a Monday. Each week the
// operator ends early counts as one more week gone: the current week takes a new number and its dates stay the clock's.
public static class Week
{
    static readonly DateTime Monday = new DateTime(1970, 1, 5, 0, 0, 0, DateTimeKind.Utc);
    public static int Ended;
    public static int Now => (int)((DateTime.UtcNow - Monday).TotalDays / 7) + Ended;
    public static DateTime Start(int week) => Monday.AddDays(7 * (week - Ended));
    public static int Day => (int)(DateTime.UtcNow - Start(Now)).TotalDays;
}
