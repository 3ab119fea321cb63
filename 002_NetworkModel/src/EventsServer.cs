/*
 * Static, game-wide event hooks for race finish, black market box opening, part installation,
 * tournament start and upgrade improvement, which any code can invoke or subscribe to.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventsServer
{
	public delegate void SimpleEvent();
    public delegate void EventWithParam1<T>(T p1);
    public delegate void EventWithParam2<T1, T2>(T1 p1, T2 p2);
    public delegate void EventWithParam3<T1, T2, T3>(T1 p1, T2 p2, T3 p3);

	/// <summary>
	/// Each hook starts as an empty lambda, so invoking one before anything subscribes does nothing
	/// instead of throwing a null reference.
	/// </summary>
	public static SimpleEvent onRaceFinish = () => {};
	public static EventWithParam1<BlackMarketPack> onOpenBlackMarketBox = (p1) => {};
	public static EventWithParam1<List<NetworkModel.UpgradeCard>> onInstallParts = (p1) => {};
	public static SimpleEvent onStartTournament = () => {};
	public static EventWithParam3<InfoCarData.CarClass, UpgradeData2.UpgradeCategory, UpgradeData2.UpgradeGrade> onUpgradePartImproved = (p1, p2, p3) => {};

	public static void CheckIntegrity()
	{
	}
}
