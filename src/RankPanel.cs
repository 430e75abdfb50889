/*
 * The rank panel rebuilds its list on every open from the saved history groups, plus the current
 * player group once it has at least nine record times. Groups are sorted ascending by
 * recordTime[8]. Row objects are reused by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class RankPanel : MonoBehaviour
{
    public UIGrid grid;
    public GameObject rankObj;

    private List<RankUIObj> objs = new List<RankUIObj>();

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // A copy, so adding the player group and sorting leave the saved history list untouched.
        List<PowerGroupEntity> groups = new List<PowerGroupEntity>(AccountFileInfo.Instance.settingInfo.historyGroupEntity);
        if(AccountFileInfo.Instance.settingInfo.datainfo != null && AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData.recordTime.Count >= 9)
        {
            groups.Add(AccountFileInfo.Instance.settingInfo.datainfo.playerGroupData);
        }
        // Ascending order puts the smallest recordTime[8] at rank 1. Every history group needs at
        // least nine entries, or the index throws.
        groups.Sort((x, y) => {
            if (x.recordTime[8] > y.recordTime[8])
            {
                return 1;
            }else if(y.recordTime[8] == x.recordTime[8])
            {
                return 0;
            }
            else
            {
                return -1;
            }
        });

        for (int i = 0; i < groups.Count; i++)
        {
            
            RankUIObj obj = null;
            // Row objects are reused by index; rows beyond the list are hidden below.
            if(objs.Count > i)
            {
                obj = objs[i];
            }
            else
            {
                obj = Instantiate(rankObj, grid.transform).GetComponent<RankUIObj>();
                objs.Add(obj);
            }
            obj.gameObject.SetActive(true);
            obj.InitObj(i + 1, groups[i]);
        }
        // Rows left over from a longer earlier list are hidden, not destroyed.
        for (int i = groups.Count; i < objs.Count; i++)
        {
            objs[i].gameObject.SetActive(false);
        }
        grid.Reposition();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
