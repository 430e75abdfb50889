using System;
using System.Collections.Generic;
using System.Linq;
using Excel2Json;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>Tasks come before Heart, items from Heart on.</summary>
public enum EventState { Idle, Event, Recruit, Training, Dead, Out, Heart, Tear, RedF, GreenF, WhiteF, BrownF, BlueF }

/// <summary>The player's company: heroes, fame in five tiers, and the time each level was reached.</summary>
public class PowerGroupEntity
{
    public string groupName = "";
    public int groupLevel = 1;
    public List<ulong> fames = new List<ulong> { 0, 0, 0, 0, 0 };
    public List<NpcEntity> npcMap = new List<NpcEntity>();
    public List<NpcEntity> removedNpcData = new List<NpcEntity>();
    public List<int> recordTime = new List<int>();

    public int GetAddLevelValue(NpcEntity npc)
    {
        return groupLevel - 1;
    }

    /// <summary>Keeps name, level, fames and recordTime for the rank; the heroes are dropped.</summary>
    public void SaveSimple()
    {
        npcMap = new List<NpcEntity>();
        removedNpcData = new List<NpcEntity>();
    }

    /// <summary>The hero joins while the company is below its level's heroCount, and its card appears.</summary>
    public void AddHero(NpcEntity npc)
    {
        if (npcMap.Count >= Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<LevelAttributeConfig>(groupLevel).heroCount) return;
        npc.startTime = GameControler.Instance.gameTime;
        npc.groupEntity = this;
        npcMap.Add(npc);
        Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.AddHero, npc);
    }
}

[JsonObject(MemberSerialization.Fields)]
public class NpcEntity
{
    static readonly string[] surnames = { "李", "王", "张", "刘", "陈", "杨", "赵", "周", "吴", "林" };
    static readonly string[] givenNames = { "云", "风", "雪", "明", "华", "天", "月", "龙", "青", "羽" };
    static readonly Color[] colors = { Color.white, new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.3f), new Color(0.3f, 0.5f, 0.9f), new Color(0.9f, 0.8f, 0.3f), new Color(0.6f, 0.3f, 0.8f) };

    public ulong guid;
    public string name;
    public bool isman;
    public int hearid, hearColorid, mouseid, backColorid;
    public int hp, talent, _level;
    public int tagid, workTagid, raceTagid;
    public int fruitid;
    public EventEntity eventEntity;
    public PowerGroupEntity groupEntity;
    public int startTime, endTime;
    public int eventCount, passEventCount;
    public List<ulong> fames = new List<ulong> { 0, 0, 0, 0, 0 };
    public int maxEventLevel;
    public string maxEventName;

    /// <summary>A new hero: random looks, hp, talent and tags, and nothing to do.</summary>
    public static NpcEntity NewHero()
    {
        var npc = new NpcEntity
        {
            guid = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0),
            name = surnames[UnityEngine.Random.Range(0, surnames.Length)] + givenNames[UnityEngine.Random.Range(0, givenNames.Length)],
            isman = UnityEngine.Random.value < 0.5f,
            hearid = UnityEngine.Random.Range(1, 6),
            hearColorid = UnityEngine.Random.Range(1, 6),
            mouseid = UnityEngine.Random.Range(1, 6),
            backColorid = UnityEngine.Random.Range(1, 6),
            hp = UnityEngine.Random.Range(10, 31),
            talent = UnityEngine.Random.Range(0, 101),
            _level = UnityEngine.Random.Range(1, 4),
            tagid = TagConfigHelper.RandomTag(1, 0.5f),
            workTagid = TagConfigHelper.RandomTag(2, 0.5f),
            raceTagid = TagConfigHelper.RandomTag(3, 0.7f),
        };
        npc.eventEntity = new EventEntity(npc, EventState.Idle);
        return npc;
    }

    /// <summary>The own level, plus the company's bonus while the hero is in it.</summary>
    public int level { get { return _level + (groupEntity != null && groupEntity.npcMap.Contains(this) ? groupEntity.GetAddLevelValue(this) : 0); } }
    public string levelToString { get { return tagid == 36 ? "LV.???" : "LV." + level; } }
    public string talentToString { get { return "潜力" + talent; } }
    public int eventRate { get { return eventCount == 0 ? 0 : passEventCount * 100 / eventCount; } }
    public TagConfig tagconfig { get { return Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<TagConfig>(tagid); } }
    public TagConfig worktagconfig { get { return Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<TagConfig>(workTagid); } }
    public TagConfig racetagconfig { get { return Utility.Singleton<ConfigDataManager>.Instance.GetConfigData<TagConfig>(raceTagid); } }
    public Color backColor { get { return colors[backColorid % colors.Length]; } }
    public Color hearColor { get { return colors[hearColorid % colors.Length]; } }
}

/// <summary>What a hero does: a task on a card for maxTime steps, decided once at its end.</summary>
[JsonObject(MemberSerialization.Fields)]
public class EventEntity
{
    static readonly Dictionary<EventState, string> names = new Dictionary<EventState, string>
    {
        { EventState.Idle, "空闲" }, { EventState.Recruit, "招募" }, { EventState.Training, "训练" }, { EventState.Dead, "阵亡" }, { EventState.Out, "离队" },
    };

    public NpcEntity owner;
    public EventState state;
    public int time;
    public int maxTime = 1;
    public bool isPass;
    public string eventName;
    public int eventLevel;
    public int eventRare;
    public int denger;
    public EventConfig config;
    public NpcEntity recruitHero;
    public bool rewardShown;

    public EventEntity() { }

    public EventEntity(NpcEntity owner, EventState state)
    {
        this.owner = owner;
        this.state = state;
        names.TryGetValue(state, out eventName);
    }

    /// <summary>0.5 at the event's level, 0.15 more or less for each level above or below it.</summary>
    public float endsuccessrate { get { return owner == null ? 0 : Mathf.Clamp01(0.5f + (owner.level - eventLevel) * 0.15f); } }

    /// <summary>
    /// One step of the clock. A task counts up to maxTime and is decided there; the step after, the
    /// hero is Idle again, and a dead hero leaves the company.
    /// </summary>
    public void Step()
    {
        PowerGroupEntity group = owner.groupEntity;
        if (state == EventState.Dead)
        {
            owner.endTime = GameControler.Instance.gameTime;
            group.removedNpcData.Add(owner);
            group.npcMap.Remove(owner);
            Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.DestoryHero, owner.guid);
            return;
        }
        if (state == EventState.Idle) return;
        if (time >= maxTime)
        {
            owner.eventEntity = new EventEntity(owner, EventState.Idle);
            return;
        }
        if (++time < maxTime) return;
        isPass = state == EventState.Training || UnityEngine.Random.value < endsuccessrate;
        if (state == EventState.Training)
        {
            owner._level++;
        }
        else if (state == EventState.Recruit && isPass)
        {
            group.AddHero(recruitHero);
        }
        else if (state == EventState.Event)
        {
            owner.eventCount++;
            if (isPass)
            {
                owner.passEventCount++;
                // As the card's particles show: the amount once in the event's tier, 20 times in the
                // tier below, 40 times in the next and so on.
                int amount = config.rareGetPrestige[eventRare];
                for (int tier = config.effectPrestige, i = 0; tier >= 0; tier--, i++)
                {
                    ulong add = (ulong)(amount * Mathf.Clamp(i * 20, 1, int.MaxValue));
                    group.fames[tier] += add;
                    owner.fames[tier] += add;
                }
                if (eventLevel > owner.maxEventLevel)
                {
                    owner.maxEventLevel = eventLevel;
                    owner.maxEventName = eventName;
                }
            }
            else
            {
                owner.hp = Math.Max(0, owner.hp - denger);
                if (owner.hp == 0) owner.eventEntity = new EventEntity(owner, EventState.Dead);
            }
        }
    }
}

/// <summary>The strip of cards: each step they age, the oldest fall off, and a new random one comes.</summary>
public class ScrollEventControler
{
    public class ScrollEventInfo
    {
        public EventEntity EventEntity;
        public int age;
    }

    public List<ScrollEventInfo> eventinfos = new List<ScrollEventInfo>();
    public int maxAge = 8;

    public void Step(PowerGroupEntity group)
    {
        foreach (var info in eventinfos) info.age++;
        eventinfos.RemoveAll(info => info.age >= maxAge);
        eventinfos.Add(new ScrollEventInfo { EventEntity = NewCard(group) });
    }

    /// <summary>An event near the company's level, a recruit, a training or an item.</summary>
    static EventEntity NewCard(PowerGroupEntity group)
    {
        float roll = UnityEngine.Random.value;
        if (roll < 0.55f)
        {
            var rows = Utility.Singleton<ConfigDataManager>.Instance.GetConfigList<EventConfig>().Where(row => Math.Abs(row.level - group.groupLevel) <= 2).ToList();
            var config = rows[UnityEngine.Random.Range(0, rows.Count)];
            return new EventEntity(null, EventState.Event)
            {
                config = config, eventName = config.name, eventLevel = config.level, maxTime = config.maxTime,
                denger = config.denger, eventRare = UnityEngine.Random.Range(0, 3),
            };
        }
        if (roll < 0.7f)
        {
            var hero = NpcEntity.NewHero();
            hero.groupEntity = group;
            return new EventEntity(null, EventState.Recruit) { recruitHero = hero, eventLevel = hero._level, maxTime = 3 };
        }
        if (roll < 0.8f) return new EventEntity(null, EventState.Training) { maxTime = 5 };
        return new EventEntity(null, (EventState)UnityEngine.Random.Range((int)EventState.Heart, (int)EventState.BlueF + 1));
    }
}
