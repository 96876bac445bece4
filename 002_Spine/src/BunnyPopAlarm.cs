using UnityEngine;
using System;
using PriveLio;
using PriveLio.Context;


public static class BunnyPopAlarm
{
	//하루 2번 12, 19시
	const int DAILY_ALARM_HOUR1 = 12;
    const int DAILY_ALARM_HOUR2 = 19;
    
    public static void RegisterAlarm()
    {
        //중복된 메세지 방지를 위해 먼저 전체 취소를 한다.
        AllUnRegister();

        RegisterRewardDailyAlarm();
        RegisterCostumePackAlarm();
    }

    public static void RegisterRewardDailyAlarm()
    {
//개인정보 보안 관련 (옵션으로 선택할수있는 기능 디폴트는 꺼져있는 상태로 하는것으로 및 유해 알림이 온다면 기능실행 중지)
        if (!DataContainer.Data.options.record.notice)
            return;
//개인정보 보안 관련 Fin
		//daily12
        string title = "Bunny Pop2!";
		string msg12 = "The Packed gift for you is ready!! Come and Get it!!";
		// Fires tomorrow at 12:00 local time. The second alarm fires tomorrow at 19:00.
		Alarm.Register ("Daily12", title, msg12, GetFireTickAfterDays (1, DAILY_ALARM_HOUR1));

        //daily19
		string msg19 = "Bunny Miss you so much~ Come and get your Daily Reward!";
		Alarm.Register ("Daily19", title, msg19, GetFireTickAfterDays (1, DAILY_ALARM_HOUR2));
    }

    public static void RegisterCostumePackAlarm()
    {
//개인정보 보안 관련 (옵션으로 선택할수있는 기능 디폴트는 꺼져있는 상태로 하는것으로 및 유해 알림이 온다면 기능실행 중지)
        if (!DataContainer.Data.options.record.notice)
            return;
//개인정보 보안 관련 Fin

        //스패셜 발견일이 있을 경우.
        string discoveredtime = DataContainer.Data.userdata.record.specialPackImpressionTime;
        // "NONE" means there is no impression yet. Any other value must parse as a date, or
        // DateTime.Parse throws.
        if( discoveredtime.Equals("NONE") ) return;

        string title = "Bunny Pop2!";
        DateTime remainDate = DateTime.Parse(discoveredtime).AddHours(3);

		Alarm.Register ("CostumePack", title, "⏰Special Sale⏰ End in 3 hours! Hurry!", remainDate);
    }

    private static DateTime GetFireTickAfterDays(int addDays, int addHours)
    {
        DateTime addedDate = DateTime.Today;
        addedDate = addedDate.AddDays(addDays).AddHours(addHours);

        // DateTime.Today is midnight, so the result lands on an exact hour. Example: (1, 19) gives
        // tomorrow at 19:00:00. Hours of 24 or more roll into later days.
        return new DateTime(addedDate.Year, addedDate.Month, addedDate.Day, addedDate.Hour, 0, 0);
    }

    public static void AllUnRegister()
    {
        Alarm.AllUnregister ();
    }
}
