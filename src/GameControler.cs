using Excel2Json;
using UnityEngine;
using Utility;

/// <summary>The clock of a run: a step each speed/speedX seconds of play, or on a background click.</summary>
public class GameControler : SingletonMonoBehaviour<GameControler>
{
    public float t;
    public int speed = 1;
    public int speedX = 1;
    public bool isStop;
    public int gameTime;
    public PowerGroupEntity playerGourp;
    public ScrollEventControler scrollEventControler;

    void Update()
    {
        if (playerGourp == null) return;
        if (!isStop)
        {
            t += Time.deltaTime;
            Singleton<TimerManager>.Instance.Tick(Timer.TimerType.GameTimeUpdate, Time.deltaTime);
            if (t >= (float)speed / speedX)
            {
                t = 0;
                TimeRun();
            }
        }
        MainPanel.Instance.UpdateFunction();
    }

    /// <summary>
    /// Ten minutes pass, every hero's event and the cards step, the company levels up while its
    /// fame reaches levelup, and the run is saved.
    /// </summary>
    public void TimeRun()
    {
        gameTime += 10;
        foreach (var npc in playerGourp.npcMap.ToArray()) npc.eventEntity.Step();
        scrollEventControler.Step(playerGourp);
        var config = Singleton<ConfigDataManager>.Instance.GetConfigData<LevelAttributeConfig>(playerGourp.groupLevel);
        while (config.levelup > 0 && playerGourp.fames[config.effectPrestige] >= (ulong)config.levelup)
        {
            playerGourp.groupLevel++;
            playerGourp.recordTime.Add(gameTime);
            config = Singleton<ConfigDataManager>.Instance.GetConfigData<LevelAttributeConfig>(playerGourp.groupLevel);
        }
        Singleton<AccountFileInfo>.Instance.settingInfo.datainfo = new DataInfo { playerGroupData = playerGourp, gameTime = gameTime, scrollEventControler = scrollEventControler };
        Singleton<AccountFileInfo>.Instance.Save();
        MainPanel.Instance.TimeRun();
    }

    /// <summary>Continues the saved run, or with none starts a new one at day 1 06:00 with three heroes.</summary>
    public void StartGameInfo(SettingInfo settingInfo)
    {
        var data = settingInfo.datainfo;
        t = 0;
        isStop = false;
        if (data == null)
        {
            gameTime = 360;
            playerGourp = new PowerGroupEntity();
            scrollEventControler = new ScrollEventControler();
            for (int i = 0; i < 3; i++) playerGourp.AddHero(NpcEntity.NewHero());
        }
        else
        {
            gameTime = data.gameTime;
            playerGourp = data.playerGroupData;
            scrollEventControler = data.scrollEventControler;
        }
        MainPanel.Instance.InitPanel();
    }

    /// <summary>A fresh account with no save, history or guides, and a new run.</summary>
    public void ResetGameinfo()
    {
        Singleton<AccountFileInfo>.Instance.settingInfo = new SettingInfo();
        Singleton<AccountFileInfo>.Instance.Save();
        StartGameInfo(Singleton<AccountFileInfo>.Instance.settingInfo);
    }
}
