using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Excel2Json
{
    public class LevelAttributeConfig
    {
        public int ID;
        public string name;
        public int level;
        public int heroCount;
        public int levelup;
        public int effectPrestige;
        public string[] color;
    }

    public class TagConfig
    {
        public int ID;
        public string name;
        public int type;
        public string descStr;
        public string effectDesStr;
        public int[] effectvalues;
    }

    public class EventConfig
    {
        public int ID;
        public string name;
        public int level;
        public int maxTime;
        public int denger;
        public int effectPrestige;
        public int[] rareGetPrestige;
    }
}

/// <summary>Reads the text assets shipped in StreamingAssets, by file name without extension.</summary>
public class AssetBundleLoadManager : Utility.SingletonMonoBehaviour<AssetBundleLoadManager>
{
    public Dictionary<string, string> texts = new Dictionary<string, string>();

    public void InitAssetsManager(Action callback)
    {
        foreach (var file in Directory.GetFiles(Application.streamingAssetsPath, "*.json"))
            texts[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
        callback();
    }
}

/// <summary>Each text asset named after an Excel2Json class is a table of its rows, keyed by ID.</summary>
public class ConfigDataManager : Utility.Singleton<ConfigDataManager>
{
    Dictionary<Type, Dictionary<int, object>> tables = new Dictionary<Type, Dictionary<int, object>>();

    public void Init(Action callback)
    {
        foreach (var asset in Utility.SingletonMonoBehaviour<AssetBundleLoadManager>.Instance.texts)
        {
            var type = typeof(Excel2Json.TagConfig).Assembly.GetType("Excel2Json." + asset.Key);
            if (type != null)
                tables[type] = JArray.Parse(asset.Value).ToDictionary(row => (int)row["ID"], row => row.ToObject(type));
        }
        callback();
    }

    public T GetConfigData<T>(int id) { return (T)tables[typeof(T)][id]; }

    public List<T> GetConfigList<T>() { return tables[typeof(T)].Values.Cast<T>().ToList(); }
}

public static class TagConfigHelper
{
    /// <summary>Tag ids by type: 1 tag, 2 work tag, 3 race tag.</summary>
    public static Dictionary<int, List<int>> tagIds = new Dictionary<int, List<int>>();

    public static void InitHelper()
    {
        tagIds = Utility.Singleton<ConfigDataManager>.Instance.GetConfigList<Excel2Json.TagConfig>()
            .GroupBy(tag => tag.type).ToDictionary(group => group.Key, group => group.Select(tag => tag.ID).ToList());
    }

    /// <summary>A random tag id of the type, or 0 (none) with the given chance.</summary>
    public static int RandomTag(int type, float noneChance)
    {
        return UnityEngine.Random.value < noneChance ? 0 : tagIds[type][UnityEngine.Random.Range(0, tagIds[type].Count)];
    }
}

public static class GlobleHelper
{
    /// <summary>gameTime counts minutes from day 1 00:00: 360 is "第1天 06:00".</summary>
    public static string ToTimeString(int time)
    {
        return "第" + (time / 1440 + 1) + "天 " + (time % 1440 / 60).ToString("00") + ":" + (time % 60).ToString("00");
    }

    public static string ToTimeSimString(int time)
    {
        return (time / 1440 + 1) + "天" + (time % 1440 / 60) + "时";
    }

    /// <summary>The star rule of ChooseNpcObj.InitObj, as sprites.</summary>
    public static void SetStar(NpcEntity owner, List<UISprite> stars)
    {
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].gameObject.SetActive(owner.talent >= i * 10);
            stars[i].spriteName = owner.talent >= 100 + i * 10 ? "icon_xingji3" : owner.talent >= 50 + i * 10 ? "icon_xingji2" : "icon_xingji";
        }
    }

    /// <summary>The row with the highest level not above the given one; the first row below all.</summary>
    public static Excel2Json.LevelAttributeConfig GetLevelAttributeConfigWithLevel(int level)
    {
        var rows = Utility.Singleton<ConfigDataManager>.Instance.GetConfigList<Excel2Json.LevelAttributeConfig>();
        return rows.Where(row => row.level <= level).OrderBy(row => row.level).LastOrDefault() ?? rows[0];
    }
}
