/*
 * These are the scene's small panels. The setting panel pauses and resumes the game clock through
 * GameControler.isStop. Guides chain through the GuideEnd event and record each finished id in the
 * account file. The scroll panel mirrors ScrollEventControler.eventinfos with pooled card objects
 * and slides them by age plus the fraction of the current clock step.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPanelDecorator : MonoBehaviour
{
    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}

public class SettingPanel : MonoBehaviour
{
    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // This stops the clock and TimeRun in GameControler.Update; MainPanel.UpdateFunction still
        // runs each frame.
        GameControler.Instance.isStop = true;
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        GameControler.Instance.isStop = false;
    }
}

/// <summary>
/// A guide shows at once, or once the guide it waits for has ended; its end event hides it and
/// marks it done in the account file.
/// </summary>
public class GuideBasic : MonoBehaviour
{
    public int id;
    public EventID endEvent;
    public int waitGuideId;

    public void InitGuide()
    {
        // Every guide listens for its end event, even one still waiting; EndGuide ignores the
        // event while the guide is hidden.
        Utility.Singleton<Utility.EventManager>.Instance.AddEventListener(endEvent, EndGuide);
        if (waitGuideId == 0)
            gameObject.SetActive(true);
        else
            Utility.Singleton<Utility.EventManager>.Instance.AddEventListener(EventID.GuideEnd, OnGuideEnd);
    }

    void OnGuideEnd(object[] args)
    {
        // It shows only when the guide it waits for ends and its own id is not already in the
        // account's done list.
        if ((int)args[0] == waitGuideId && !Utility.Singleton<AccountFileInfo>.Instance.settingInfo.guideList.Contains(id))
            gameObject.SetActive(true);
    }

    void EndGuide(object[] args)
    {
        // A hidden guide ignores its end event, so an id is not added twice and a waiting guide is
        // not ended early.
        if (!gameObject.activeSelf) return;
        gameObject.SetActive(false);
        Utility.Singleton<AccountFileInfo>.Instance.settingInfo.guideList.Add(id);
        Utility.Singleton<AccountFileInfo>.Instance.Save();
        // Dispatched after the save, and this is what shows the next guide in the chain.
        Utility.Singleton<Utility.EventManager>.Instance.DispatchEvent(EventID.GuideEnd, id);
    }
}

/// <summary>The strip of task, recruit and item cards: one card for each info, sliding by age.</summary>
public class SrollEventPanel : MonoBehaviour
{
    public List<ScrollEventObj> objs = new List<ScrollEventObj>();
    public GameObject scrollEventObj;
    public float cellWidth = 160;
    /// <summary>
    /// A pool of parked cards that are reused before any new template copy is made.
    /// </summary>
    List<ScrollEventObj> bufobjs = new List<ScrollEventObj>();

    public void InitPanel()
    {
        // Returns every card to the pool, then rebuilds from the current infos.
        foreach (var obj in objs.ToArray()) RemoveObj(obj.info);
        UpdateFunction();
    }

    public void UpdateFunction()
    {
        var infos = GameControler.Instance.scrollEventControler.eventinfos;
        foreach (var obj in objs.ToArray())
            if (!infos.Contains(obj.info)) RemoveObj(obj.info);
        foreach (var info in infos)
        {
            // Infos are matched by reference, one card per info.
            if (objs.Exists(o => o.info == info)) continue;
            ScrollEventObj obj;
            if (bufobjs.Count > 0)
            {
                obj = bufobjs[0];
                bufobjs.RemoveAt(0);
            }
            else
            {
                obj = Instantiate(scrollEventObj, transform).GetComponent<ScrollEventObj>();
            }
            // Pooled cards are parented here again before reuse.
            obj.transform.parent = transform;
            obj.InitObj(info);
            objs.Add(obj);
        }
        // The part of a step already elapsed. For example, with speed 1 and speedX 2 a step takes
        // 0.5 s, so t = 0.25 gives 0.5 and a card of age 3 sits at 3.5 × 160 = 560.
        float step = GameControler.Instance.t / ((float)GameControler.Instance.speed / GameControler.Instance.speedX);
        foreach (var obj in objs)
            if (!obj.isDrag) obj.transform.localPosition = new Vector3((obj.info.age + step) * cellWidth, 0);
    }

    public void RemoveObj(ScrollEventControler.ScrollEventInfo info)
    {
        var obj = objs.Find(o => o.info == info);
        objs.Remove(obj);
        bufobjs.Add(obj);
        // Parking far right takes the card off screen, and the host's screen listing skips objects
        // at x ≥ 5000.
        obj.transform.localPosition = Vector3.one * 10000;
    }
}
