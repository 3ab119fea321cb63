using System;
using System.Collections.Generic;
using System.Linq;
using NetworkModel;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;

public class ThriftTests
{
    static Profile MakeProfile()
    {
        var upgrades = new Upgrades { Engine = new List<UpgradeCard> { new UpgradeCard(1, 3) }, Nitro = new List<UpgradeCard>(), TurboCharged = true };
        var car = new Car("car_a", 4, upgrades, new List<DragTime> { new DragTime(new List<double> { 10.25, -1, 9.5e-3 }) }, 321.75);
        car.CustomPaint = new Paint(1, 0.5, 0.25, 0, 2);
        var career = new CareerData { Fame = 1500.5, TipsShowed = new List<string> { "tip1", "ü-tip" } };
        career.AchievementData = new AchievementData { Counters = new Dictionary<string, double> { { "wins", 3 }, { "nitro", 0.5 } } };
        var p = new Profile(new ProfileVersion(9, "save-1", false), new Account { TotalRaceCount = 70000, ILocked = true },
            new List<Car> { car }, "car_a", new Inventory { Gas = 7.5, AdditionalGasSlots = 1 }, new Options { SoundEnabled = true, MusicEnabled = false },
            new Dictionary<string, LevelStats> { { "L1", new LevelStats("L1", true) { WinCount = 2, Time = 11.125, LastDate = long.MaxValue } } },
            career, "2026-12-13", new Dictionary<string, TournamentStats> { { "t1", new TournamentStats { Wins = 1, TournamentsPlayed = 5 } } },
            new ProgressEvents { Tutorial = new List<int> { 1, -2, int.MinValue }, Sessions = 12, KristiCarOwned = true, Blackmarket = new NetworkModel.BlackMarketInfo(123456789012, 2, -5, 1) },
            new List<BoosterInfo> { new BoosterInfo(2, 3, 0.5, 77, 60) }, new Dictionary<string, string> { { "k", "v\n\"q\"" } }, "device-1", 2);
        p.Blueprints = new List<Blueprint> { new Blueprint("car_b", 5, 0) };
        p.UnlockedCars = new List<string> { "car_a", "car_b" };
        return p;
    }

    static TProtocol Protocol(string name, TTransport t)
    {
        switch (name)
        {
            case "binary": return new TBinaryProtocol(t);
            case "compact": return new TCompactProtocol(t);
            default: return new TJSONProtocol(t);
        }
    }

    // The profile (a car with an upgrade, maps, lists, nested structs) is written with its own Write and
    // read back with its own Read through each wire format the game uses; every field must come back.
    [Theory]
    [InlineData("binary")]
    [InlineData("compact")]
    [InlineData("json")]
    public void ProfileRoundTripsThroughEachProtocol(string protocol)
    {
        Profile p = MakeProfile();
        var buffer = new TMemoryBuffer();
        p.Write(Protocol(protocol, buffer));
        var back = new Profile();
        back.Read(Protocol(protocol, new TMemoryBuffer(buffer.GetBuffer())));

        Assert.Equal(9, back.Version.SaverVersion);
        Assert.Equal("save-1", back.Version.UniqSaveId);
        Assert.False(back.Version.UnsupportedOldBuildWarning);
        Assert.Equal(70000, back.Account.TotalRaceCount);
        Assert.True(back.Account.ILocked);
        Car car = Assert.Single(back.Cars);
        Assert.Equal("car_a", car.Model);
        Assert.Equal(4, car.PaintId);
        Assert.Equal(321.75, car.Rating);
        UpgradeCard card = Assert.Single(car.Upgrades.Engine);
        Assert.Equal(1, card.Category);
        Assert.Equal(3, card.Grade);
        Assert.Empty(car.Upgrades.Nitro);
        Assert.True(car.Upgrades.TurboCharged);
        Assert.Equal(new[] { 10.25, -1, 9.5e-3 }, Assert.Single(car.DragTimes).TypeTime);
        Assert.Equal(0.25, car.CustomPaint.G);
        Assert.Equal(2, car.CustomPaint.Coat);
        Assert.Equal("car_a", back.CurrentCar);
        Assert.Equal(7.5, back.Inventory.Gas);
        Assert.True(back.Options.SoundEnabled);
        Assert.False(back.Options.MusicEnabled);
        Assert.Equal(2, back.Stats["L1"].WinCount);
        Assert.Equal(11.125, back.Stats["L1"].Time);
        Assert.Equal(long.MaxValue, back.Stats["L1"].LastDate);
        Assert.Equal(1500.5, back.CareerData.Fame);
        Assert.Equal(new[] { "tip1", "ü-tip" }, back.CareerData.TipsShowed);
        Assert.Equal(0.5, back.CareerData.AchievementData.Counters["nitro"]);
        Assert.Equal(5, back.Tournaments["t1"].TournamentsPlayed);
        Assert.Equal(new[] { 1, -2, int.MinValue }, back.ProgressEvents.Tutorial);
        Assert.True(back.ProgressEvents.KristiCarOwned);
        Assert.Equal(123456789012, back.ProgressEvents.Blackmarket.IronDoneTime);
        Assert.Equal(-5, back.ProgressEvents.Blackmarket.PlatinumDoneTime);
        Assert.Equal(77, Assert.Single(back.Boosters).StartTime);
        Assert.Equal("v\n\"q\"", back.Info["k"]);
        Assert.Equal("device-1", back.DeviceId);
        Assert.Equal(2, back.LangSelected);
        Assert.Equal(5, Assert.Single(back.Blueprints).StreetParts);
        Assert.Equal(new[] { "car_a", "car_b" }, back.UnlockedCars);
        // Nothing was lost or added: writing the copy gives the same bytes.
        var again = new TMemoryBuffer();
        back.Write(Protocol(protocol, again));
        Assert.Equal(buffer.GetBuffer(), again.GetBuffer());
    }

    // A save written by a newer build carries fields this build does not know (here a list of structs and
    // a map after the known ones): the loader skips them and still reads the whole profile. A save missing a
    // required field fails with INVALID_DATA, which makes Settings start a new profile.
    [Fact]
    public void NewerSaveLoadsAndBrokenSaveIsRejected()
    {
        byte[] save = TMemoryBuffer.Serialize(MakeProfile());
        var extra = new TMemoryBuffer();
        var w = new TBinaryProtocol(extra);
        w.WriteFieldBegin(new TField("future", TType.List, 200));
        w.WriteListBegin(new TList(TType.Struct, 2));
        new UpgradeCard(7, 8).Write(w);
        new Blueprint("x", 1, 2).Write(w);
        w.WriteListEnd();
        w.WriteFieldBegin(new TField("future2", TType.Map, 201));
        w.WriteMapBegin(new TMap(TType.String, TType.Struct, 1));
        w.WriteString("k");
        new NetworkModel.BlackMarketInfo(1, 2, 3, 4).Write(w);
        w.WriteMapEnd();
        byte[] newer = save.Take(save.Length - 1).Concat(extra.GetBuffer()).Concat(new byte[] { 0 }).ToArray();

        Profile loaded = TMemoryBuffer.DeSerialize<Profile>(newer);
        Assert.Equal("device-1", loaded.DeviceId);
        Assert.Equal(new[] { "car_a", "car_b" }, loaded.UnlockedCars);

        var old = new TMemoryBuffer();
        var o = new TBinaryProtocol(old);
        o.WriteStructBegin(new TStruct("Profile"));
        o.WriteFieldBegin(new TField("version", TType.Struct, 1));
        new ProfileVersion(1, "old", false).Write(o);
        o.WriteFieldStop();
        var e = Assert.Throws<TProtocolException>(() => TMemoryBuffer.DeSerialize<Profile>(old.GetBuffer()));
        Assert.Equal(TProtocolException.INVALID_DATA, e.getType());
    }
}
