using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Utility;
using Xunit;

// The game's singletons are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh scene from the host's builder, loaded through GameStartPanel.Awake, with its own account folder.</summary>
public abstract class GameTest
{
    protected GameStartPanel start;
    protected string folder = Directory.CreateTempSubdirectory().FullName;
    protected MainPanel main => start.mainPanel;
    protected GameControler game => GameControler.Instance;
    protected PowerGroupEntity group => GameControler.Instance.playerGourp;
    protected SettingInfo account => AccountFileInfo.Instance.settingInfo;

    protected GameTest()
    {
        Restart();
    }

    /// <summary>As if the program were started again on the same account folder.</summary>
    protected void Restart()
    {
        Frame.Clear();
        foreach (var type in new[] { typeof(EventManager), typeof(TimerManager), typeof(ConfigDataManager), typeof(AccountFileInfo), typeof(StaticUpdater) })
            typeof(Singleton<>).MakeGenericType(type).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Application.persistentDataPath = folder;
        UnityEngine.Random.InitState(7);
        start = SceneBuilder.Build();
        start.Awake();
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Frame.Step(0.1f);
    }

    /// <summary>Start, name the company, and let the name panel close.</summary>
    protected void NewRun(string name = "勇者之家")
    {
        start.Click_StartGame();
        main.input.value = name;
        main.Click_ChangeName();
    }

    /// <summary>The hero cards on screen.</summary>
    protected List<NPCUIobj> Cards()
    {
        var grid = main.grid.transform;
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i))
            .Where(t => t.gameObject.activeSelf && t.localPosition.x < 5000).Select(t => t.GetComponent<NPCUIobj>()).ToList();
    }

    /// <summary>The rows the rank shows.</summary>
    protected List<RankUIObj> Rows()
    {
        var grid = start.rankPanel.grid.transform;
        return Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<RankUIObj>()).ToList();
    }

    protected NPCUIobj CardOf(NpcEntity hero) => Cards().Single(card => card.owner == hero);

    /// <summary>Puts a card on the strip and drags it onto the hero's card, or with no hero onto empty space.</summary>
    protected void Drop(EventEntity entity, NpcEntity hero)
    {
        var info = new ScrollEventControler.ScrollEventInfo { EventEntity = entity };
        game.scrollEventControler.eventinfos.Add(info);
        main.UpdateFunction();
        main.scrollEventPanel.objs.Single(o => o.info == info).DragOnto(hero == null ? null : CardOf(hero).gameObject);
    }

    protected EventEntity Task(int level, int rare = 0, int maxTime = 2)
    {
        var config = ConfigDataManager.Instance.GetConfigData<Excel2Json.EventConfig>(3);
        return new EventEntity(null, EventState.Event) { config = config, eventName = config.name, eventLevel = level, eventRare = rare, maxTime = maxTime, denger = 5 };
    }

    /// <summary>Steps of the clock, as background clicks give them.</summary>
    protected void Steps(int count)
    {
        for (int i = 0; i < count; i++) game.TimeRun();
    }
}
