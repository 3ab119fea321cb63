// The operator's console of the game-server stand-in: each line read from the standard input is one decision that the
// real servers' operators take, written to the log with what came of it ("done" or why it was refused).
//   ban <login> <reason>                       the login's account is banned for good: its logins and pings answer BANNED
//   version <n>                                clients older than version n get VersionExpired at login
//   popup <login> <header>|<body>              a popup for the account's next login
//   gift <login> <id> <item>:<count>[,...] [comment]   a gift for its next login (crates box_iron, box_platinum, cars, parts)
//   solve <ticket> [forced] [addcar=<car>] [racecar=<car>] [delcar=<car>] [upgrade=<class>/<category>/<grade>]
//         [premium=<delta>] [common=<delta>] [lock=true|false] [message]      the ticket's solution
//   grant <login> money|gold <count> [comment], grant <login> car <car>, grant <login> career <status>
//                                              resources, or the story level the career is set to (e.g. Career1_2,
//                                              forward or back), for the player's next check
//   endweek                                    the championship and group tournament week ends: it becomes last week
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using NetworkModel.Support;

namespace GameServers;

public static class Operator
{
    public static void Read(TextReader input)
    {
        for (string line; (line = input.ReadLine()) != null;)
            if (line.Trim() != "") Command(line);
    }

    public static void Command(string line)
    {
        var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string Rest(int from) => string.Join(" ", w.Skip(from));
        string answer = "done";
        try
        {
            lock (Server.State)
                switch (w[0])
                {
                    case "ban": Accounts.Ban(w[1], Rest(2)); break;
                    case "version": Accounts.MinClientVersion = long.Parse(w[1]); break;
                    case "popup":
                        var text = Rest(2).Split('|');
                        Accounts.Popup(w[1], text[0].Trim(), text[1].Trim());
                        break;
                    case "gift": Accounts.Give(w[1], new Gift { GiftId = w[2], Items = w[3].Split(',').Select(Item).ToList(), Comment = Rest(4) }); break;
                    case "solve": Support.Solve(w[1], Solution(w.Skip(2))); break;
                    case "grant":
                        var uuid = Accounts.Uuid(w[1]);
                        if (w[2] == "car") Competitions.Grant(uuid, null, 0, w[3], null);
                        else if (w[2] == "career") Competitions.Grant(uuid, null, 0, null, null, (CareerStatus)Enum.Parse(typeof(CareerStatus), w[3], true));
                        else Competitions.Grant(uuid, w[2] == "money" ? ResourceType.SOFT : w[2] == "gold" ? ResourceType.HARD : throw new ArgumentException("no resource " + w[2]), int.Parse(w[3]), null, Rest(4));
                        break;
                    case "endweek": Week.Ended++; break;
                    default: throw new ArgumentException("unknown command");
                }
        }
        catch (Exception e) { answer = "refused: " + e.Message; }
        Server.Write("operator", w.Length > 0 ? w[0] : "-", Rest(1) + " -> " + answer);
    }

    static GiftItem Item(string item)
    {
        var parts = item.Split(':');
        return new GiftItem { Id = parts[0], Count = int.Parse(parts[1]) };
    }

    // Words of the form name=value are actions; the other words are the message shown with the solution.
    static Solution Solution(IEnumerable<string> words)
    {
        var solution = new Solution { Forced = false, Actions = new List<SolutionAction>() };
        var message = new List<string>();
        foreach (var word in words)
        {
            var part = word.Split(new[] { '=' }, 2);
            string value = part.Length > 1 ? part[1] : null;
            switch (part[0])
            {
                case "forced": solution.Forced = true; break;
                case "addcar": case "racecar": solution.Actions.Add(new SolutionAction { AddCar = new AddCarAction { Model = value, Race = part[0] == "racecar" } }); break;
                case "delcar": solution.Actions.Add(new SolutionAction { DelCar = value }); break;
                case "upgrade":
                    var u = value.Split('/').Select(int.Parse).ToArray();
                    solution.Actions.Add(new SolutionAction { Upgrade = new UpgradeAction { Cls = u[0], Category = u[1], Grade = u[2] } });
                    break;
                case "premium": solution.Actions.Add(new SolutionAction { PremiumDelta = int.Parse(value) }); break;
                case "common": solution.Actions.Add(new SolutionAction { CommonDelta = int.Parse(value) }); break;
                case "lock": solution.Actions.Add(new SolutionAction { ILocked = bool.Parse(value) }); break;
                default: message.Add(word); break;
            }
        }
        if (message.Count > 0) solution.Message = string.Join(" ", message);
        return solution;
    }
}
