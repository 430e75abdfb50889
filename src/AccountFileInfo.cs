using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class DataInfo
{
    public PowerGroupEntity playerGroupData;
    public int gameTime;
    public ScrollEventControler scrollEventControler;
}

public class SettingInfo
{
    public DataInfo datainfo;
    public List<PowerGroupEntity> historyGroupEntity = new List<PowerGroupEntity>();
    public List<int> guideList = new List<int>();
}

/// <summary>The account file in persistentDataPath: the saved run, past runs and the guides done.</summary>
public class AccountFileInfo : Utility.Singleton<AccountFileInfo>
{
    public SettingInfo settingInfo;

    // A hero and its event point at each other, so shared references are kept.
    static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
    {
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "account.json"); } }

    public void Init(Action callback)
    {
        settingInfo = File.Exists(FilePath) ? JsonConvert.DeserializeObject<SettingInfo>(File.ReadAllText(FilePath), jsonSettings) : new SettingInfo();
        callback();
    }

    public void Save()
    {
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(settingInfo, jsonSettings));
    }
}
