/*
 * One rank row shows the given rank number, the group name and its last record time formatted by
 * GlobleHelper; recordTime must be non-empty.
 */
using UnityEngine;
using Utility;

public class RankUIObj : MonoBehaviour
{
    public UILabel idLabel;
    public UILabel groupName;
    public UILabel timeLabel;

    private PowerGroupEntity group;

    public void InitObj(int id, PowerGroupEntity group)
    {
        this.group = group;
        idLabel.text = id.ToString();
        groupName.text = group.groupName;
        timeLabel.text = GlobleHelper.ToTimeString(group.recordTime[group.recordTime.Count - 1]);
    }
}
